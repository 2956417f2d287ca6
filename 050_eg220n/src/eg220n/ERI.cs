/*
 * Checks that every table alias used in join conditions names a known table source. vu(ERZ)
 * collects the sources of the outer side, then walks the chain of L() links: for each link it
 * collects the sources of the joined side, checks the link's ON condition with ERo against both
 * sets, and then merges the joined side into the outer set. vu(EIJ) and vu(EIq) check column
 * aliases against the hierarchy given to the constructor.
 */
using System;

namespace eg220n
{
	/// <summary>
	/// Verifies the table relationships with its joins.
	/// 
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal sealed class ERI : Enw
	{

		private readonly EIT<ERZ> hierarchy;

		public ERI(EIT<ERZ> hierarchy)
		{
			this.hierarchy = hierarchy;
		}

		public void vu(ERZ tableSource)
		{
			EIT<ERZ> outerTableSources = new EIT<ERZ>();

			Eql visitor = new Eql(outerTableSources, new Eqh());

			// Runs the subquery/join relation check before collecting, and again on each joined
			// side at the end of every loop pass.
			ERo.t(tableSource);

			try
			{
				tableSource.vn(visitor);
			}
			catch (Exception exception)
			{
				throw new cXD("SqlQueryChecker", cwn.aF(exception));
			}

			while (tableSource.VG())
			{
				Eoo sq = tableSource.L();

				EIT<ERZ> subTableSources = new EIT<ERZ>();

				Eql subVisitor = new Eql(subTableSources, new Eqh());

				try
				{
					sq.R().vn(subVisitor);
				}
				catch (Exception exception)
				{
					throw new cXD("SqlQueryChecker", cwn.aF(exception));
				}

				if (null != sq.s())
				{
					ERo psi = new ERo(outerTableSources, subTableSources);
					try
					{
						sq.s().vn(psi);
					}
					catch (Exception exception)
					{
						throw new cXD("SqlQueryChecker", cwn.aF(exception));
					}
				}

				tableSource = sq.R();

				ERo.t(tableSource);

				// Merging here lets the ON condition of a later link refer to tables from any
				// earlier link.
				outerTableSources.p(subTableSources);
			}
		}

		public void vu(EnZ joinEx)
		{
		}

		public void vu(EIJ table)
		{
			bool found;

			// A column without an alias qualifier passes unchecked.
			if (null == table.PC())
			{
				return;
			}

			found = p(table.PC().i(), this.hierarchy);

			if (!found)
			{
				throw EVb.j("SqlQueryChecker", "No table found with the alias '{0}'.", new object[] {table.PC().i()});
			}
		}

		public void vu(EIq on)
		{
			if (!(on is EIu))
			{
				return;
			}

			EIu be = (EIu)on;

			if (be.e() is EIJ)
			{
				vu((EIJ)be.e());
			}

			if (be.s() is EIJ)
			{
				vu((EIJ)be.s());
			}
		}

		/// <summary>
		/// Matches the alias against each source's i() and then its x() using cwn.iM; an empty set
		/// always gives false.
		/// </summary>
		public static bool p(string alias, EIT<ERZ> from)
		{
			bool result = false;
			EIS<ERZ> it = from.Q();

			while (it.MoveNext())
			{
				ERZ table = it.Current;

				if (cwn.iM(alias, table.i()))
				{
					result = true;
					break;
				}

				if (cwn.iM(alias, table.x()))
				{
					result = true;
					break;
				}
			}

			return result;
		}
	}

}
