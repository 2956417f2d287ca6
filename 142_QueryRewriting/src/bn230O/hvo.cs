/*
 * Rewrites selects that mix aggregate calls with plain columns before handing the query to the
 * inner layer. The aggregate columns move into a subquery named EVDEFEN_FUNCTIONS, and the outer
 * select then reads their results from it by name.
 */
using System;
using System.Collections.Generic;


namespace bn230O
{
	internal class hVo : aY
	{
		public hVo(DC connection, kB inner) : base(connection, inner)
		{
			this.connection = connection;
			// aggregateFunctions is static, so each new instance replaces the list that every
			// rewriter sees.
			aggregateFunctions = (string[])(connection as cw).OO(SZX.Yj);
			string[] formats = (connection as cw).OO(SZX.J);
			options = SDU.E(formats);
		}

		public override Di cV(CGl query)
		{
			Di result;
			if (query != null && query.X() != null && new AggregateRewriter().gc(query.X()))
			{
				SVQ.E(query.X(), connection, options);
			}
			result = base.cV(query);
			return result;
		}

		#region "Transformation Data"
		private sealed class AggregateRewriter : jP
		{
			protected override bool gc(SiP statement)
			{
				if (statement is San)
				{
					San select = (San)statement;
					bool skip = !(select.oI() != null && select.oI().N() != 0);

					if (skip)
					{
						return false;
					}
					Sir<Siw> tempPartList = new Sir<Siw>();
					Sir<Siw> columns = select.oI();

					foreach (Siw column in columns)
					{
						if (!(column is Sra) || !Array.Exists(aggregateFunctions, element => element == column.X().ToLower())) continue;
						tempPartList.Add(column);
					}

					// A select is rewritten only when some but not all of its columns are
					// aggregates and lu() is empty. For example, SELECT name, COUNT(x) qualifies,
					// but SELECT COUNT(x) alone does not.
					skip = !(tempPartList.N() != 0 && tempPartList.N() != columns.N() && !(select.lu().N() > 0));

					if (skip)
					{
						return false;
					}
					San innerSelect = new San(((SiP)select).L());
					innerSelect.hh(select.oV());
					innerSelect.ha(tempPartList);
					innerSelect.hd(select.ox());

					Saj functionsTable = new Saj(innerSelect, "EVDEFEN_FUNCTIONS");

					select.i().Add(functionsTable);
					// Plain columns without a table are bound to oV(), the select's own table,
					// because the statement now has a second source.
					for (int i = 0; i < columns.N(); i++)
					{
						Siw column = columns.C(i);
						if (column is SrU)
						{
							columns.R(i, new SrU(((column.lP() == null) ? select.oV() : column.lP()), column.X()));
						}
					}
					// Each aggregate becomes a subquery column named by its G() value and is
					// appended at the end, so aggregates follow the plain columns in the output.
					foreach (Siw column in tempPartList)
					{
						columns.Remove(column);
						columns.Add(new SrU(functionsTable, column.G()));
					}
					return true;
				}
				return false;
			}
		}
		#endregion

		private readonly SDU options;
		private readonly DC connection;
		private static string[] aggregateFunctions;
	}
}
