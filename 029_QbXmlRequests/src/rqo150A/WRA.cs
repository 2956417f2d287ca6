/*
 * Keeps static registration data and fills it in the static constructor: connection settings go
 * into dch as name=value strings, a one-argument COUNT function is registered through lRW.M, and y
 * maps upper-case operation names to the classes that perform them. WRv renders COUNT's column
 * argument, and WRk forwards both its members to a private WRt.
 */
using System;

namespace rqo150A {
  internal class WRA {
    public static bool b = false;
    public static bool m = false;
    public static string[] f = new string[] {"COUNT"};
    public static string[] Y = new string[] {"CreateSimpleReportSchema.RSB"};
    public static ljF<string, System.Type> y = new ljF<string, System.Type>();
    public static ljF<string, System.Type> W = null;
    public static lWN dch = new lWN();

    /// <summary>
    /// Runs once, before any static member of WRA is first used, so dch, y and the COUNT
    /// registration are filled before they are read.
    /// </summary>
    static WRA() {
      dch.K("UseOAuth=Online");
      dch.K("HasEmbeddedOAuthToken=False");
      dch.K("AllowMultipleSchemas=true");
      dch.K("ReplicationTimeCheckColumn=TimeModified");
      dch.K("ReplicationSupportDeleted=true");
      dch.K("ReplicationGetDeletedBuffer=false");
      lcb.Lu((lUv) new WRx());
      // COUNT returns int, takes exactly one argument (minimum and maximum both 1), and uses the
      // qualified column name.
      lRW.M((lRR) new WRv("COUNT", "int", 1, 1, true));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPADD", typeof(WWN));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPCLOSECONNECTION", typeof(WWo));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPCREATEREPORTSCHEMA", typeof(WWi));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPDELETE", typeof(WRh));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPEXECUTEREPORT", typeof(WRl));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPEXECUTESTOREDPROCEDURE", typeof(WRW));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPGETDELETED", typeof(WRc));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPLISTMERGE", typeof(WRb));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPSEARCH", typeof(WRD));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPTESTCONNECTION", typeof(WRQ));
      y.E("MELMETRO.QUICKBOOKSADOOPS.DESKTOPUPDATE", typeof(WRF));
    }
  }

    internal sealed class WRv: lRR {
        private bool useQualifiedName;

        public WRv(string name, string returnType, int minParams, int maxParams, bool qualifyName): base(name, returnType, minParams, maxParams) {
            useQualifiedName = qualifyName;
        }

        /// <summary>
        /// Uses lle.o(column) when the flag is set, otherwise column.H in lower case; either way
        /// cm.SA turns the name into the returned text.
        /// </summary>
        public override string N(lUl cm, lbk column, string[] parameters, string[] headers) {
            if (useQualifiedName) {
                string pn = lle.o(column);
                return cm.SA(pn);
            } else {
                return cm.SA(column.H.ToLower());
            }
        }

        public override bool AV() {
            return true;
        }
        public override bool AX() {
            return useQualifiedName;
        }
    }


  internal class WRk: lRF {
    public override ljt<string> Az() {
      return provider.Az();
    }

    public override string ei(string property, llU v) {
      return provider.ei(property, v);
    }

    private WRt provider = new WRt();
  }
}
