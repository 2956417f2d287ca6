/*
 * Static setup for the provider: a table from operation keys to handler types, a settings object U
 * filled once by the static constructor, and a list of aggregate function names. A builds a chain
 * of TP objects for a connection, each one wrapping the one built before it.
 */
namespace fu230w
{
	using System;
    using System.Data.Common;
    using GovT23;

	internal class wnP
	{

		/// <summary>
		/// Operation key to handler type; the static constructor fills it, and it is read by other
		/// code.
		/// </summary>
		public static RKZ<string,Type> S = new RKZ<string,Type>();

		public static RKZ<string,Type> d = null;

		public static hZo U = new hZo();

		/// <summary>
		/// Aggregate names, registered in U by the static constructor.
		/// </summary>
		public static string[] u = new string[]{"AVG", "SUM", "MIN", "MAX", "COUNT", "MEDIAN", "MODE", "SUMSQ", "RANGE", "EARLIEST", "LATEST", "STDEV", "STDEVP", "VAR", "VARP", "EXPR"};

		public static TP A(Bi connection, hZX mode)
		{
				TP first = new hKK(connection, null);

				TP second = new hKT(connection, first);

				// The chain is hKK, then hKT, then RfU only when mode is the same object as hZX.e,
				// and finally hwB, which is returned as the outermost link.
				if (object.ReferenceEquals(mode, hZX.e))
				{
					TP third = new RfU(connection, second);

					return new hwB(connection, third);
				}

				TP result = new hwB(connection, second);

				return result;
		}

		/// <summary>
		/// Runs before any use of wnP, so U and S are filled before A is called or a key is looked
		/// up.
		/// </summary>
		static wnP()
		{
            U.P(hZZ.ltl, new string[] { "MM/dd/yyyy HH:mm:ss.fff a", "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "UNIX" });
            // The options go to hfq.N as one comma-separated string, with their leading minus
            // signs kept.
            U.P(hZZ.lwH, hfq.N("-Distinct,-Having,-ReplaceAliasInGroupBy,-ReplaceAliasInOrderBy,ReplaceOrLogicalOperatorWithInClause"));
            U.P(hZZ.VZ8, u);
            U.P(hZZ.lzM, "WithPrecedence");
            U.P(hZZ.ltu, false);
            U.P(hZZ.V8, true);
            U.P(hZZ.ltn, true);
            U.P(hZZ.lzJ, hYT.bqn);
            U.P(hZZ.xyz, typeof(wnR));
            U.P(hZZ.mwA, new string[] { "URL" });
            U.P(hZZ.lti, true);
            U.P(hZZ.jrk, hDf.C);
            U.P(hZZ.SbP, new string[] { "CreateSchema.RSB" });
            // The insert, update and delete keys all map to wnE; every other key has its own type.
            S.fn("MELMETRO.SPLUNKADOOPS.SELECT", typeof(wnS));
            S.fn("MELMETRO.SPLUNKADOOPS.INSERT", typeof(wnE));
            S.fn("MELMETRO.SPLUNKADOOPS.UPDATE", typeof(wnE));
            S.fn("MELMETRO.SPLUNKADOOPS.DELETE", typeof(wnE));
            S.fn("MELMETRO.SPLUNKADOOPS.TESTCONNECTION", typeof(wnq));
            S.fn("MELMETRO.SPLUNKADOOPS.CREATESCHEMAOP", typeof(wJv));
            S.fn("MELMETRO.SPLUNKADOOPS.SYSTABLECOLUMNS", typeof(wnU));
            S.fn("MELMETRO.SPLUNKADOOPS.SYSVIEWS", typeof(wnc));
            S.fn("MELMETRO.SPLUNKADOOPS.EXECUTESTOREDPROCEDURE", typeof(wJa));
            S.fn("MELMETRO.SPLUNKADOOPS.SAVEDSEARCH", typeof(wJZ));
        }
    }
}
