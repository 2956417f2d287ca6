/*
 * Represents a query that combines a left and a right query under an EqV operation and carries its
 * own sort items. Table lookup, the column list, the join list and the first table all come from
 * the left query. The visitor walks the left query and then the right one. Setting either side
 * copies that side's parameters from c() into the inherited epj list. Because the constructor sets
 * the left side before Q can set the right, parameters end up in left-then-right order.
 */
using System;

namespace eg220n
{
	internal class ERV : ERR
	{
		public void g(EqV value)
		{
			operation = value;
		}

		public EqV c()
		{
			EqV result = operation;
			return result;
		}

		/// <summary>
		/// Parameters are appended, not replaced, so each call to Q adds the new right query's
		/// parameters after any already collected.
		/// </summary>
		public void Q(ERR right)
		{
			rightQuery = right;
			bool flag = rightQuery != null && ((EnZ)rightQuery).c() != null;
			if (flag)
			{
				EIS<EqJ> parameterEnumerator = ((EnZ)rightQuery).c().Q();
				try
				{
					while (parameterEnumerator.MoveNext())
					{
						EqJ item = parameterEnumerator.Current;
						epj.Add(item);
					}
				}
				finally
				{
					if (parameterEnumerator != null)
					{
						((IDisposable)parameterEnumerator).Dispose();
					}
				}
			}
		}

		public ERR L()
		{
			ERR result = leftQuery;
			return result;
		}

		public ERR w()
		{
			ERR result = rightQuery;
			return result;
		}

		public ERV(ERR left, cIP context) : base(context)
		{
			this.sortItems = new EIT<ERw>();
			leftQuery = left;
			bool flag = leftQuery != null && ((EnZ)leftQuery).c() != null;
			if (flag)
			{
				EIS<EqJ> parameterEnumerator = ((EnZ)leftQuery).c().Q();
				try
				{
					while (parameterEnumerator.MoveNext())
					{
						EqJ item = parameterEnumerator.Current;
						epj.Add(item);
					}
				}
				finally
				{
					if (parameterEnumerator != null)
					{
						((IDisposable)parameterEnumerator).Dispose();
					}
				}
			}
		}

		public override void vn(Enw visitor)
		{
			bool flag = leftQuery != null;
			if (flag)
			{
				leftQuery.vn(visitor);
			}
			bool flag2 = rightQuery != null;
			if (flag2)
			{
				rightQuery.vn(visitor);
			}
		}

		public override ERZ vl(string tableName)
		{
			// Requires a non-null left query, because it is dereferenced here with no check.
			ERZ result = leftQuery.vl(tableName);
			return result;
		}

		public override EIT<Eoo> PP()
		{
			EIT<Eoo> result = L().PP();
			return result;
		}

		public override EIT<EIJ> Xz()
		{
			EIT<EIJ> result = leftQuery.Xz();
			return result;
		}

		public override ERZ XG()
		{
			ERZ result = leftQuery.XG();
			return result;
		}

		public override void vy(EIT<EIJ> columns)
		{
			L().vy(columns);
		}

		public override void vF(EIT<ERw> items)
		{
			this.sortItems = items;
		}

		/// <summary>
		/// Returns a new empty list when no sort items are set. That list is not stored, so adding
		/// to it does not change this query.
		/// </summary>
		public override EIT<ERw> Pv()
		{
			EIT<ERw> result;
			if (this.sortItems == null)
			{
				result = new EIT<ERw>();
			}
			else
			{
				result = this.sortItems;
			}
			return result;
		}

		public override object XS()
		{
			// The shell gets a null left query and a null context, so its constructor copies no
			// parameters; vI then fills in the state from this instance.
			ERV erv = new ERV(null, null);
			erv.vI(this);
			return erv;
		}

		protected override void vI(EnZ enz)
		{
			base.vI(enz);
			ERV erv = (ERV)enz;
			// Sort items and both side queries are deep-copied through XS, while the operation
			// value is assigned directly.
			this.sortItems = ((erv.sortItems == null) ? null : ((EIT<ERw>)erv.sortItems.XS()));
			operation = erv.operation;
			leftQuery = ((erv.leftQuery == null) ? null : ((ERR)erv.leftQuery.XS()));
			rightQuery = ((erv.rightQuery == null) ? null : ((ERR)erv.rightQuery.XS()));
		}

		private EIT<ERw> sortItems;

		private EqV operation;

		private ERR leftQuery;

		private ERR rightQuery;
	}
}
