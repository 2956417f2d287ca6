/*
 * A static registry for the provider. The static constructor fills A with settings keyed by CSj
 * values, and fills U with a map from operation name to the class that implements it; G is left
 * null. n builds a chain of adapters around a connection, each one wrapping the one built before
 * it, and returns the chain inside an eSZ with a new IWd.
 */
using System;
using evdefen.dataweb;
using evdefen.dataweb.webreader;
using evdefen.oauth;
using evdefen.providerframework;
using evdefen.providerframework.remospi;
using evdefen.util;


// Index class to pull together the provider settings and the operation classes
namespace rvp220H
{


    internal class PCl
    {
        public static Cdl<string, Type> U;
        public static Cdl<string, Type> G;

        public static CSb A = new CSb();

        static PCl()
        {
            U = new Cdl<string, Type>();
            G = null;

            A.I((CSj)161, "*");
            A.I((CSj)169, "Token");
            A.I((CSj)71, eYC.b(""));
            A.I((CSj)58, true);
            A.I((CSj)3, true);
            A.I((CSj)55, true);
            A.I((CSj)146, true);
            A.I((CSj)127, eXM.s);
            A.I((CSj)92, typeof(PCa));
            A.I((CSj)133, true);
            A.I((CSj)65, new string[] { "DataSource" });
            A.I((CSj)83, "BatchSize=50000");
            A.I((CSj)162, true);
            A.I((CSj)137, true);
            A.I((CSj)119, "yyyy-MM-dd'T'HH:mm:ss.fffffffzzz");
            A.I((CSj)41, new string[] { "CreateSchema.RSB" });

            // Several names share one class: ADD, DELETE and MERGE all map to PCj, ALTERTABLE and
            // DROPTABLE to PCM, and SYSTABLES and SYSTABLECOLUMNS to PCv.
            U.pZ("MELMETRO.CSVPROVIDEROPS.CSVOPTIONSWRAPPER", typeof(PCX));
            U.pZ("MELMETRO.CSVPROVIDEROPS.ADD", typeof(PCj));
            U.pZ("MELMETRO.CSVPROVIDEROPS.ALTERTABLE", typeof(PCM));
            U.pZ("MELMETRO.CSVPROVIDEROPS.CREATESCHEMA", typeof(PCP));
            U.pZ("MELMETRO.CSVPROVIDEROPS.DELETE", typeof(PCj));
            U.pZ("MELMETRO.CSVPROVIDEROPS.DROPTABLE", typeof(PCM));
            U.pZ("MELMETRO.CSVPROVIDEROPS.GET", typeof(PCn));
            U.pZ("MELMETRO.CSVPROVIDEROPS.MERGE", typeof(PCj));
            U.pZ("MELMETRO.CSVPROVIDEROPS.SYSTABLES", typeof(PCv));
            U.pZ("MELMETRO.CSVPROVIDEROPS.SYSTABLECOLUMNS", typeof(PCv));
            U.pZ("MELMETRO.CSVPROVIDEROPS.TESTCONNECTION", typeof(PCK));
            U.pZ("MELMETRO.CSVPROVIDEROPS.SYSTRANSACTION", typeof(MeldaNix));
            U.pZ("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(Ioo));
            U.pZ("MELMETRO.CSVPROVIDEROPS.LISTFILES", typeof(PCh));
            U.pZ("MELMETRO.CSVPROVIDEROPS.FILEOPERATIONS", typeof(PCF));
            U.pZ("MELMETRO.CSVV3OPS.CSVREAD", typeof(PCZ));
            U.pZ("MELMETRO.CSVV3OPS.LISTCOLUMNS", typeof(PCt));
            U.pZ("MELMETRO.CSVV3OPS.LISTTABLES", typeof(PCu));
        }

        /// <summary>
        /// Both branches build the same chain from the inside out: edn, PeZ, eCb, then ePY. Only
        /// when kind equals CSP.y is a CKr placed between eCb and ePY. Each wrapper receives the
        /// connection and the adapter built just before it, and the outermost one goes into eSZ.
        /// </summary>
        public static ShY n(Sgu connection, CSP kind)
        {
            if (kind == CSP.y)
            {
                edn innerAdapter = new edn(connection, null);
                PeZ pagedAdapter = new PeZ(connection, innerAdapter);
                eCb cachedAdapter = new eCb(connection, pagedAdapter);
                CKr WebAdapter = new CKr(connection, cachedAdapter);
                ePY outerAdapter = new ePY(connection, WebAdapter);
                return new eSZ(connection, outerAdapter, new IWd());
            }
            else
            {
                edn innerAdapter = new edn(connection, null);
                PeZ pagedAdapter = new PeZ(connection, innerAdapter);
                eCb cachedAdapter = new eCb(connection, pagedAdapter);
                ePY outerAdapter = new ePY(connection, cachedAdapter);
                return new eSZ(connection, outerAdapter, new IWd());
            }
        }
    }

}
