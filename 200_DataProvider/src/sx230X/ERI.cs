/*
 * Combines two ERh statements under an EpI operation value that g sets and P reads. The
 * constructor takes the left statement and n(ERh) the right one. Each appends every item its
 * statement's n() yields into the inherited bzx collection, so after both calls bzx holds the left
 * items and then the right items. SN, lK, lF, TT and SR all go to the left statement, so they
 * throw when it is null, and BZ walks left then right with one visitor. lG clones through Sy,
 * which deep-copies the condition list and both statements.
 */
using EvdeFen.ODBCm.amazonS3;
using sx230X;

namespace sx230X
{
	using sx1653;

	using sx3082;

	internal class ERI : ERh
	{
		private EpI operationType;

		private ERh leftStatement;

		private ERh rightStatement;

		public void g(EpI type)
		{
			this.operationType = type;
		}

		public EpI P()
		{
			EpI t = this.operationType;
			return t;
		}

		public void n(ERh statement)
		{
			rightStatement = statement;

			// A null statement, or one whose n() is null, adds nothing. Items are appended rather
			// than replaced, so calling n twice keeps both statements' items.
			bool empty = rightStatement == null || rightStatement.n() == null;
			if (!empty)
			{
				using (EvE<Epl> iterator = rightStatement.n().t())
				{
					while (iterator.MoveNext())
					{
						bzx.Add(iterator.Current);
					}
				}
			}
		}

		public ERI(ERh statement, IU schema) : base(schema)
		{
			whereCondition = new EIZ<ERT>();

			leftStatement = statement;

			bool empty = leftStatement == null || leftStatement.n() == null;
			if (!empty)
			{
				using (EvE<Epl> iterator = leftStatement.n().t())
				{
					while (iterator.MoveNext())
					{
						bzx.Add(iterator.Current);
					}
				}
			}
		}

		public ERh t()
		{
			ERh t = leftStatement;
			return t;
		}

		public ERh a()
		{
			ERh t = rightStatement;
			return t;
		}

		private EIZ<ERT> whereCondition;

		public override void BZ(EIx visitor)
		{
			bool e = leftStatement == null;
			if (!e)
			{
				leftStatement.BZ(visitor);
			}
			e = this.rightStatement == null;
			if (!e)
			{
				this.rightStatement.BZ(visitor);
			}
		}

		public override ERR SN(string name)
		{
			ERR t = leftStatement.SN(name);
			return t;
		}

		public override EIZ<Ega> TT()
		{
			EIZ<Ega> t = this.t().TT();
			return t;
		}

		public override EIZ<EvW> lK()
		{
			EIZ<EvW> t = leftStatement.lK();
			return t;
		}

		public override ERR lF()
		{
			ERR t = leftStatement.lF();
			return t;
		}

		public override void SR(EIZ<EvW> columns)
		{
			this.t().SR(columns);
		}

		public override void SO(EIZ<ERT> condition)
		{
			whereCondition = condition;
		}

		public override EIZ<ERT> TS()
		{
			EIZ<ERT> t;
			// A null condition, which SO can set, gives a new empty list on each call; that list
			// is not stored back.
			bool e = !(whereCondition == null);
			if (!e)
			{
				t = new EIZ<ERT>();
			}
			else
			{
				t = whereCondition;
			}
			return t;
		}

		public override object lG()
		{
			// The null arguments skip the constructor's item copying, and Sy then sets each field
			// from this object.
			ERI t = new ERI(null, null);
			t.Sy(this);
			object e = t;
			return e;
		}

		protected override void Sy(EII source)
		{
			base.Sy(source);
			ERI other = (ERI)source;
			whereCondition = other.whereCondition == null ? null : (EIZ<ERT>)other.whereCondition.lG();
			operationType = other.operationType;
			leftStatement = other.leftStatement == null ? null : (ERh)other.leftStatement.lG();
			this.rightStatement = other.rightStatement == null ? null : (ERh)other.rightStatement.lG();
		}
	}
}
