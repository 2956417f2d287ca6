/*
 * Checks join ON conditions inside subqueries, where an alias may name a table from either the
 * enclosing query or the subquery. The static t is the entry point: for a subquery source it
 * checks the source's select, and for a join source it wraps the join in a synthetic ERm select
 * with a single EqI item and checks that. run collects table sources with Eql and then visits the
 * select with ERI, which in turn calls t for nested sources. Any failure is rethrown as a cXD
 * tagged SqlTableRelationChecker.
 */
using System;

namespace eg220n
{
	/// <summary>
	/// Verifies the table relationships with its joins for Sub-Queries.
	/// 
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal sealed class ERo : Enw
	{

		private readonly EIT<ERZ> outTables;
		private readonly EIT<ERZ> innerTables;

		public ERo(EIT<ERZ> outTables, EIT<ERZ> innerTables)
		{
			this.outTables = outTables;
			this.innerTables = innerTables;
		}

		public void vu(ERZ mpg)
		{
		}

		public void vu(EnZ exp)
		{
		}

		public void vu(EIJ exp)
		{
		}

		/// <summary>
		/// Only EIu conditions with an EIJ on both sides are checked; an unqualified column on
		/// either side passes.
		/// </summary>
		public void vu(EIq on)
		{
			if (!(on is EIu))
			{
				return;
			}

			EIu be = (EIu)on;

			if (!(be.e() is EIJ))
			{
				return;
			}

			if (!(be.s() is EIJ))
			{
				return;
			}

			EIJ t1 = (EIJ)be.e();
			EIJ t2 = (EIJ)be.s();

			// The outer set is searched before the inner set, and a match in either is enough.
			bool found1 = null == t1.PC() || ERI.p(t1.PC().i(), this.outTables) || ERI.p(t1.PC().i(), this.innerTables);

			if (!found1)
			{
				throw EVb.j("SqlQueryChecker", "No table found with the alias '{0}'.", new object[] {t1.PC().i()});
			}

			bool found2 = null == t2.PC() || ERI.p(t2.PC().i(), this.outTables) || ERI.p(t2.PC().i(), this.innerTables);

			if (!found2)
			{
				throw EVb.j("SqlQueryChecker", "No table found with the alias '{0}'.", new object[] {t2.PC().i()});
			}
		}

		/// <summary>
		/// Verifies that JOIN table relationship contains metadata.
		/// </summary>
		/// <param name="tSource"> Table relationships. </param>
		/// <exception cref="cXD"> In case of integrity error. </exception>
		public static void t(ERZ tSource)
		{
			if (tSource.a())
			{
				ERR select = tSource.t();

				try
				{
					run(select);
				}
				catch (Exception exception)
				{
					throw new cXD("SqlTableRelationChecker", cwn.aF(exception));
				}
			}
			else if (tSource.Z())
			{
				ERZ join = tSource.j();

				try
				{
					EIT<EIJ> from = new EIT<EIJ>();
					from.Add(new EqI());

					ERm select = new ERm(from, null, null, new EIT<ERw>(), new EIT<EID>(), false, join, new EIT<EqJ>(), false, null, null, false, null);
					run(select);
				}
				catch (Exception exception)
				{
					throw new cXD("SqlTableRelationChecker", cwn.aF(exception));
				}
			}
		}

		private static void run(ERR preTable)
		{
			EIT<ERZ> tableSources = new EIT<ERZ>();

			// Perform implicit checks for all mpgs.
			Eql visitor = new Eql(tableSources, new EqS());

			// Must run before the ERI pass: the ERI checker reads tableSources, which this visitor
			// fills.
			preTable.vn(visitor);

			ERI mpgChecker = new ERI(tableSources);

			preTable.vn(mpgChecker);
		}
	}
}
