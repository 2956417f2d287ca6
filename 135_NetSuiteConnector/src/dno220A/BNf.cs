/*
 * Holds connector-wide tables and builders. dnp maps upper-case operation names to types, and S is
 * an option set prefilled with the shared defaults. i(lM, yHN) builds a chain of DX handlers, each
 * wrapping the one before with BRB outermost: six layers for mode yHN.v and five otherwise. i(yHq)
 * writes the defaults that BNT applies to each option set it registers, including BNT itself as
 * the yHW.aea type.
 */
namespace dno220A {
	internal class BNf {
		public static UEM<string, System.Type> dnp;
		public static UEM<string, System.Type> Y;
		public static yHq S;

		/// <summary>
		/// S is filled through i(yHq) before the dnp entries are added; Y stays null.
		/// </summary>
		static BNf() {
			dnp = new UEM<string, System.Type>();
			Y = null;

			S = new yHq();
			BNf.i(S);

			dnp.L("MELMETRO.NETSUITEADOOPS.GETCONSOLIDATEDEXCHANGERATE", typeof(BlE));
			dnp.L("MELMETRO.NETSUITEADOOPS.CREATERESTLETSCHEMA", typeof(BMZ));
			dnp.L("MELMETRO.NETSUITEADOOPS.CREATESAVEDSEARCHSCHEMA", typeof(BlS));
			dnp.L("MELMETRO.NETSUITEADOOPS.DELETE", typeof(Bly));
			dnp.L("MELMETRO.NETSUITEADOOPS.ENUMERATIONVALUES", typeof(BlU));
			dnp.L("MELMETRO.NETSUITEADOOPS.EXECUTELOGOUT", typeof(BlB));
			dnp.L("MELMETRO.NETSUITEADOOPS.EXECUTEOPERATION", typeof(BlK));
			dnp.L("MELMETRO.NETSUITEADOOPS.EXECUTERESTLET", typeof(BlT));
			dnp.L("MELMETRO.NETSUITEADOOPS.EXECUTESAVEDSEARCH", typeof(Blf));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETBUDGETEXCHANGERATE", typeof(BlD));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETCUSTOMFIELDINFORMATION", typeof(BlX));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETCUSTOMRECORDINFORMATION", typeof(BlM));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETCUSTOMSEGMENTINFORMATION", typeof(Bll));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETCUSTOMTRANSACTIONINFORMATION", typeof(BlR));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETDELETED", typeof(Blo));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETEXTRATABLEINFO", typeof(BlN));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETEXTRACOLUMNINFO", typeof(Bli));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETPOSTINGTRANSACTIONSUMMARY", typeof(Blq));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETSAVEDSEARCHES", typeof(BlW));
			dnp.L("MELMETRO.NETSUITEADOOPS.GETTRANSACTIONS", typeof(BlH));
			dnp.L("MELMETRO.NETSUITEADOOPS.INSERT", typeof(Blp));
			dnp.L("MELMETRO.NETSUITEADOOPS.LISTCOLUMNS", typeof(Blv));
			dnp.L("MELMETRO.NETSUITEADOOPS.LISTTABLES", typeof(BRy));
			dnp.L("MELMETRO.NETSUITEADOOPS.SELECT", typeof(BRD));
			dnp.L("MELMETRO.NETSUITEADOOPS.UPDATE", typeof(BRi));

			dnp.L("MELMETRO.NETSUITEADOOPS.SUITEQLQUERY", typeof(BiW));
			dnp.L("MELMETRO.NETSUITERESTOPS.LISTCUSTOMFIELDS", typeof(BiG));
			dnp.L("MELMETRO.NETSUITERESTOPS.LISTCUSTOMTABLES", typeof(Biv));
			dnp.L("MELMETRO.NETSUITERESTOPS.TESTCONNECTION", typeof(BNK));

			dnp.L("COREOPS.CREATESCHEMA", typeof(pK));
		}

		public static DX i(lM settings, yHN mode) {
			// The chain is built inside out: yEW gets null as its inner handler, each later
			// constructor receives the previous one, and only mode yHN.v adds the UMT layer
			// between yEC and ySy.
			if (mode == yHN.v) {
				DX first = new yEW(settings, null);
				DX second = new yEC(settings, first);
				DX third = new UMT(settings, second);
				DX fourth = new ySy(settings, third);
				DX fifth = new GJ(settings, fourth);
				DX outer = new BRB(settings, fifth);
				return outer;
			} else {
				DX first = new yEW(settings, null);
				DX second = new yEC(settings, first);
				DX fourth = new ySy(settings, second);
				DX fifth = new GJ(settings, fourth);
				DX outer = new BRB(settings, fifth);
				return outer;
			}
		}

		public static void i(yHq wrapper) {
			wrapper.r(yHW.hc, "*");
			wrapper.r(yHW.hM, true);
			wrapper.r(yHW.aiZ, typeof(BNa));
			wrapper.r(yHW.pr, true);
			wrapper.r(yHW.a, yli.P("-TableExprWithQuery"));
			// Two accepted datetime patterns: a full timestamp with milliseconds and offset, or a
			// bare date.
			wrapper.r(yHW.arr, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd" });
			wrapper.r(yHW.lQ, new string[] {
				"Filter",
				"QueryOptions",
				"InlineColumns",
				"InlineData",
				"DirectUrl",
				"SavedSearchId"
			});
			wrapper.r(yHW.aiB, "Password");
			wrapper.r(yHW.tp, true);
			wrapper.r(yHW.tq, new string[] { "CreateSavedSearchSchema.RSB", "CreateRestletSchema.RSB" });
			wrapper.r(yHW.ast, new string[] { "COUNT" });
			wrapper.r(yHW.aqQ, new string[] { "LastModifiedDate", "LastModified", "LineLastModifiedDate" });
			wrapper.r(yHW.aqe, true);
			wrapper.r(yHW.aqp, true);
			wrapper.r(yHW.hs, true);
			wrapper.r(yHW.hN, true);
			wrapper.r(yHW.pW, true);
			wrapper.r(yHW.asQ, new string[] { "AccountId" });
			wrapper.r(yHW.ain, new string[] { "SupportGetDeleted=SupportGetDeleted" });
			wrapper.r(yHW.b, true);
			wrapper.r(yHW.pu, new string[] { });
			// Points back to BNT, whose pm chooses among the option sets built with these
			// defaults.
			wrapper.r(yHW.aea, typeof(BNT));
		}
	}
}
