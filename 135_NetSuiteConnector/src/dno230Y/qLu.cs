/*
 * Holds shared configuration for the connector: S maps upper-case operation names to the types
 * that implement them, f writes the default option entries for an option set, and Y assembles the
 * layered reader used for a connection. qLJ calls f on each of its option sets, while f registers
 * qLJ as AZJ.OptionsProviderType and qLy under AZJ.k1, so the two classes refer to each other. dmn
 * is a set built once from f in the static constructor.
 */
using System;

using evdefen.util;
using evdefen.util.cache;
using evdefen.util.collections;
using evdefen.util.ado.sql;
using evdefen.util.io;
using evdefen.util.json;
using evdefen.util.service;
using evdefen.util.trace;

using evdefen.brisaro;
using evdefen.brisaro.core;
using evdefen.brisaro.constants;

using evdefen.sql.core;
using evdefen.sql.query;
using evdefen.sql.query.clause;

using bd = dno230Y.ddo;
using fv = evdefen.brisaro.core.fv;
using QU = evdefen.brisaro.services.explorer.QU;

namespace dno230Y
{
   internal class qLu
      {
         /// <summary>
         /// Filled once in the static constructor; each key is an upper-case dotted name mapped to
         /// a single type.
         /// </summary>
         public static hXJ<string, System.Type> S;
         /// <summary>
         /// Left null by the static constructor.
         /// </summary>
         public static hXJ<string, System.Type> L;
         /// <summary>
         /// Built before S is filled and holds only what f writes.
         /// </summary>
         public static AZm dmn;
         static qLu()
            {
               S = new hXJ<string, System.Type>();
               L = null;
               dmn = new AZm();
               f(dmn);
               S.H("MELMETRO.NETSUITEADOOPS.GETCONSOLIDATEDEXCHANGERATE", typeof(qmL));
               S.H("MELMETRO.NETSUITEADOOPS.CREATERESTLETSCHEMA", typeof(qmb));
               S.H("MELMETRO.NETSUITEADOOPS.CREATESAVEDSEARCHSCHEMA", typeof(qms));
               S.H("MELMETRO.NETSUITEADOOPS.DELETE", typeof(qmX));
               S.H("MELMETRO.NETSUITEADOOPS.ENUMERATIONVALUES", typeof(qmP));
               S.H("MELMETRO.NETSUITEADOOPS.EXECUTELOGOUT", typeof(qmc));
               S.H("MELMETRO.NETSUITEADOOPS.EXECUTEOPERATION", typeof(qmR));
               S.H("MELMETRO.NETSUITEADOOPS.EXECUTERESTLET", typeof(qmm));
               S.H("MELMETRO.NETSUITEADOOPS.EXECUTESAVEDSEARCH", typeof(qmJ));
               S.H("MELMETRO.NETSUITEADOOPS.GETBUDGETEXCHANGERATE", typeof(qmy));
               S.H("MELMETRO.NETSUITEADOOPS.GETCUSTOMFIELDINFORMATION", typeof(qmI));
               S.H("MELMETRO.NETSUITEADOOPS.GETCUSTOMRECORDINFORMATION", typeof(qmV));
               S.H("MELMETRO.NETSUITEADOOPS.GETCUSTOMSEGMENTINFORMATION", typeof(qmK));
               S.H("MELMETRO.NETSUITEADOOPS.GETCUSTOMTRANSACTIONINFORMATION", typeof(qmZ));
               S.H("MELMETRO.NETSUITEADOOPS.GETDELETED", typeof(qJe));
               S.H("MELMETRO.NETSUITEADOOPS.GETEXTRATABLEINFO", typeof(qJh));
               S.H("MELMETRO.NETSUITEADOOPS.GETEXTRACOLUMNINFO", typeof(qJA));
               S.H("MELMETRO.NETSUITEADOOPS.GETPOSTINGTRANSACTIONSUMMARY", typeof(qJf));
               S.H("MELMETRO.NETSUITEADOOPS.GETSAVEDSEARCHES", typeof(qJo));
               S.H("MELMETRO.NETSUITEADOOPS.GETTRANSACTIONS", typeof(qJD));
               S.H("MELMETRO.NETSUITEADOOPS.INSERT", typeof(qJG));
               S.H("MELMETRO.NETSUITEADOOPS.LISTCOLUMNS", typeof(qJn));
               S.H("MELMETRO.NETSUITEADOOPS.LISTTABLES", typeof(qJX));
               S.H("MELMETRO.NETSUITEADOOPS.SELECT", typeof(qJy));
               S.H("MELMETRO.NETSUITEADOOPS.UPDATE", typeof(quA));
               S.H("MELMETRO.NETSUITEADOOPS.SUITEQLQUERY", typeof(qLD));
               S.H("MELMETRO.NETSUITERESTOPS.LISTCUSTOMFIELDS", typeof(qLn));
               S.H("MELMETRO.NETSUITERESTOPS.LISTCUSTOMTABLES", typeof(qLb));
               S.H("MELMETRO.NETSUITERESTOPS.TESTCONNECTION", typeof(qLm));
               S.H("COREOPS.CREATESCHEMA", typeof(Zn));
            }
         /// <summary>
         /// Wraps readers from the inside out. AXh is the innermost source, then come AsZ, hcZ
         /// (only for mode AZP.L), Aqt and AeV, with qJc outermost and returned. Every layer gets
         /// the same settings, and the order of the constructor calls fixes the order of the
         /// layers.
         /// </summary>
         public static nf Y(cq settings, AZP mode) {
                  nf source = new AXh(settings, (AYO)null);
                  nf reader = new AsZ(settings, source);
                  // mode is compared by reference, so only the AZP.L instance itself adds the hcZ
                  // layer.
                  if (object.ReferenceEquals(mode, AZP.L))
                     {
                        reader = new hcZ(settings, reader);
                     }
                  reader = new Aqt(settings, reader);
                  reader = new AeV(settings, reader);
                  nf result = new qJc(settings, reader);
                  return result;
             }
         /// <summary>
         /// Every call builds new arrays for its array-valued entries, so option sets filled by
         /// separate calls never share those arrays.
         /// </summary>
         public static void f(AZm options) {
               options.J(AZJ.GA, "*");
               options.J(AZJ.Em, (object)true);
               options.J(AZJ.k1, typeof(qLy));
               options.J(AZJ.hc, ARe.n("-TableExprWithQuery"));
               // Two patterns go under AZJ.T3: one with a time part, fraction and offset, and one
               // with the date alone.
               options.J(AZJ.T3, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz", "yyyy-MM-dd" });
               options.J(AZJ.a5x, new string[] { "Filter", "QueryOptions", "InlineColumns", "InlineData", "DirectUrl", "SavedSearchId" });
               options.J(AZJ.da, "Password");
               options.J(AZJ.cv, (object)true);
               options.J(AZJ.G_, new string[] { "CreateSavedSearchSchema.RSB", "CreateRestletSchema.RSB", "CreateSchema.RSB" });
               options.J(AZJ.Ux, new string[] { "COUNT" });
               options.J(AZJ.tg, new string[] { "LastModifiedDate", "LastModified", "LineLastModifiedDate" });
               options.J(AZJ.Zf, (object)true);
               options.J(AZJ.Yw, (object)true);
               options.J(AZJ.hi, (object)true);
               options.J(AZJ.k9, (object)true);
               options.J(AZJ.EnableFeature, (object)true);
               options.J(AZJ.Wg, new string[] { "AccountId" });
               options.J(AZJ.wP, new string[] { "SupportGetDeleted=SupportGetDeleted" });
               options.J(AZJ.QU, (object)true);
               options.J(AZJ.judWvkQtCwTvV3vGV688xA, (object)new string[0]);
               // qLJ is registered here, and its own QA calls this method for each option set it
               // builds.
               options.J(AZJ.OptionsProviderType, typeof(qLJ));
         }
      }
}
