/*
 * Registers three named option sets on its Anm base and picks which one a connection uses. QA
 * builds "parallelpaging" and "serialpaging", both seeded from qLu.f, and "suiteqloptions", whose
 * SuiteQL-specific entries are written before qLu.f runs over the same set. QR chooses
 * "suiteqloptions" when the schema setting matches "SuiteQL". Otherwise QR goes by the thread
 * count from GetThreadCount, and more than one thread gives "parallelpaging". The static
 * constructor fills three name lists, of which l holds the function names that qLR accepts in
 * formulas.
 */
using System;

using evdefen.util;
using evdefen.util.trace;
using evdefen.util.os;
using evdefen.util.ado.sql;
using evdefen.util.io;
using evdefen.util.json;
using evdefen.util.service;

using evdefen.brisaro;
using evdefen.brisaro.core;
using evdefen.brisaro.constants;

using evdefen.sql.core;

using bd = dno230Y.ddo;
using iC = dno230Y.iCH;
using QU = evdefen.brisaro.services.explorer.QU;
using fv = evdefen.brisaro.core.fv;
using kh = dno230Y.cxx;

namespace dno230Y
{
   internal class qLJ : Anm
   {
      /// <summary>
      /// 111 function names, built in the static constructor; qLR throws FormulaException for any
      /// formula whose name wn.tq does not find here, and QA passes this list under AZJ.Ux for the
      /// SuiteQL options.
      /// </summary>
      public static string[] l;
      /// <summary>
      /// 19 operation names, filled in the static constructor.
      /// </summary>
      public static string[] d;
      /// <summary>
      /// Three OAuth operation names, each of which also appears in d.
      /// </summary>
      public static string[] u;
      /// <summary>
      /// Each set is stored under the name that QR returns, so the three keys written here and
      /// returned in QR must stay spelled the same.
      /// </summary>
      public override void QA()
         {
            AZm parallelOptions;
            AZm serialOptions;
            AZm suiteQlOptions;
            // The parallel set differs from the serial one only by its AZJ.wG entry; both get qJm
            // as their AZJ.WJ type.
            parallelOptions = new AZm();
            qLu.f(parallelOptions);
            parallelOptions.J(AZJ.wG, Awf.b);
            parallelOptions.J(AZJ.WJ, typeof(qJm));
            this.J("parallelpaging", parallelOptions);
            serialOptions = new AZm();
            qLu.f(serialOptions);
            serialOptions.J(AZJ.WJ, typeof(qJm));
            this.J("serialpaging", serialOptions);
            // For SuiteQL the AZJ.WJ type is qLc instead of qJm, and l is passed as the AZJ.Ux
            // list.
            suiteQlOptions = new AZm();
            suiteQlOptions.J(AZJ.WJ, typeof(qLc));
            suiteQlOptions.J(AZJ.hi, (object) (true));
            suiteQlOptions.J(AZJ.JO, (object) (true));
            suiteQlOptions.J(AZJ.Xk, "WithPrecedence");
            suiteQlOptions.J(AZJ.Ux, l);
            suiteQlOptions.J(AZJ.G_, null);
            suiteQlOptions.J(AZJ.a5x, "LastModifiedDate");
            suiteQlOptions.J(AZJ.hc, ARe.n("-OperationExpression,-SemiAntiJoinEXISTS,-TableExprWithQuery,RightJoin,ImplicitCommaJoin"));
            suiteQlOptions.J(AZJ.V1, new ARq());
            suiteQlOptions.J(AZJ.tZ, (object) (true));
            suiteQlOptions.J(AZJ.GA, "*");
            suiteQlOptions.J(AZJ.He, (object) (true));
            // qLu.f also writes AZJ.hc, AZJ.Ux, AZJ.G_ and AZJ.a5x, which are set above with other
            // values; unlike the two paging sets, f runs last here, so what those keys end up
            // holding depends on how J treats a key that is already present.
            qLu.f(suiteQlOptions);
            this.J("suiteqloptions", suiteQlOptions);
         }
      /// <summary>
      /// A SuiteQL schema is decided before threads are looked at, so GetThreadCount is not called
      /// for it.
      /// </summary>
      protected internal override string QR()
         {
            string result;
            string schema = this.Qm().oG("schema");
            int threads;
            if (wn.er(schema, "SuiteQL"))
               {
                  result = "suiteqloptions";
               }
            else
               {
                  // Example: a thread setting of 4 with an older version gives "parallelpaging";
                  // 1, 0 or an unparsable value gives "serialpaging".
                  threads = GetThreadCount(this.Qm());
                  if (threads > 1)
                     {
                        result = "parallelpaging";
                     }
                  else
                     {
                        result = "serialpaging";
                     }
               }
            return result;
         }
      /// <summary>
      /// Reads the thread count from qyP.aM and may force it to 1. A version for which wn.sT holds,
      /// or one beginning with "202", counts as recent; any other version leaves the parsed count
      /// as it is.
      /// </summary>
      private static int GetThreadCount(cq settings)
         {
            string version = settings.oG(qyP.aB);
            bool isRecentVersion = true;
            if (!(wn.sT(version) || version.StartsWith("202")))
               {
                  isRecentVersion = false;
               }
            int threads = 0;
            try
               {
                  // 0 is passed as the fallback and any exception is swallowed, so a bad setting
                  // yields 0 and thus serial paging.
                  threads = wn.s(settings.oG(qyP.aM), 0);
               }
            catch (Exception) { }
            // For a recent version whose password setting fails wn.sT, the count becomes 1
            // whatever was configured: a version starting with "202" plus a password gives one
            // thread even if qyP.aM holds 8.
            if (isRecentVersion && !wn.sT(settings.oG("password")))
               {
                  threads = 1;
               }
            int result;
            result = threads;
            return result;
         }
      /// <summary>
      /// The one local array variable is rebound to a fresh array before each list, so l, d and u
      /// never share storage.
      /// </summary>
      static qLJ()
         {
            string[] names = new string[111];
            names[0]= "ABS";
            names[1]= "ACOS";
            names[2]= "ADD_MONTHS";
            names[3]= "APPROX_COUNT_DISTINCT";
            names[4]= "ASCII";
            names[5]= "ASCIISTR";
            names[6]= "ASIN";
            names[7]= "ATAN";
            names[8]= "ATAN2";
            names[9]= "AVG";
            names[10]= "BFILENAME";
            names[11]= "BITAND";
            names[12]= "CASE";
            names[13]= "CEIL";
            names[14]= "CHARTOROWID";
            names[15]= "CHR";
            names[16]= "COALESCE";
            names[17]= "COMPOSE";
            names[18]= "CONCAT";
            names[19]= "CORR";
            names[20]= "CORR_K";
            names[21]= "CORR_S";
            names[22]= "COS";
            names[23]= "COSH";
            names[24]= "COUNT";
            names[25]= "COVAR_POP";
            names[26]= "COVAR_SAMP";
            names[27]= "CURRENT_DATE";
            names[28]= "CURRENT_TIMESTAMP";
            names[29]= "DECODE";
            names[30]= "DECOMPOSE";
            names[31]= "DENSE_RANK";
            names[32]= "EMPTY_BLOB";
            names[33]= "EMPTY_CLOB";
            names[34]= "EXP";
            names[35]= "EXPR";
            names[36]= "FLOOR";
            names[37]= "FROM_TZ";
            names[38]= "GREATEST";
            names[39]= "INITCAP";
            names[40]= "INSTR";
            names[41]= "ISNULL";
            names[42]= "LAST_DAY";
            names[43]= "LEAST";
            names[44]= "LENGTH";
            names[45]= "LENGTH2";
            names[46]= "LENGTH4";
            names[47]= "LENGTHB";
            names[48]= "LENGTHC";
            names[49]= "LN";
            names[50]= "LOCALTIMESTAMP";
            names[51]= "LOG";
            names[52]= "LOWER";
            names[53]= "LPAD";
            names[54]= "LTRIM";
            names[55]= "MAX";
            names[56]= "MEDIAN";
            names[57]= "MIN";
            names[58]= "MOD";
            names[59]= "MONTHS_BETWEEN";
            names[60]= "NANVL";
            names[61]= "NEW_TIME";
            names[62]= "NEXT_DAY";
            names[63]= "NLSSORT";
            names[64]= "NLS_INITCAP";
            names[65]= "NLS_LOWER";
            names[66]= "NLS_UPPER";
            names[67]= "NULLIF";
            names[68]= "NVL";
            names[69]= "NVL2";
            names[70]= "ORA_HASH";
            names[71]= "POWER";
            names[72]= "RANK";
            names[73]= "REGEXP_INSTR";
            names[74]= "REGEXP_REPLACE";
            names[75]= "REGEXP_SUBSTR";
            names[76]= "REMAINDER";
            names[77]= "REPLACE";
            names[78]= "ROUND";
            names[79]= "ROW_NUMBER";
            names[80]= "RPAD";
            names[81]= "RTRIM";
            names[82]= "SIGN";
            names[83]= "SIN";
            names[84]= "SINH";
            names[85]= "SOUNDEX";
            names[86]= "SQRT";
            names[87]= "SUBSTR";
            names[88]= "SUM";
            names[89]= "SYS_EXTRACT_UTC";
            names[90]= "TAN";
            names[91]= "TANH";
            names[92]= "TO_BINARY_DOUBLE";
            names[93]= "TO_BINARY_FLOAT";
            names[94]= "TO_CHAR";
            names[95]= "TO_CLOB";
            names[96]= "TO_DATE";
            names[97]= "TO_MULTI_BYTE";
            names[98]= "TO_NCHAR";
            names[99]= "TO_NCLOB";
            names[100]= "TO_NUMBER";
            names[101]= "TO_SINGLE_BYTE";
            names[102]= "TO_TIMESTAMP";
            names[103]= "TO_TIMESTAMP_TZ";
            names[104]= "TRANSLATE";
            names[105]= "TRUNC";
            names[106]= "TZ_OFFSET";
            names[107]= "UNISTR";
            names[108]= "UPPER";
            names[109]= "VSIZE";
            names[110]= "WIDTH_BUCKET";
            l = names;
            names = new string[19];
            names[0]= "Attach";
            names[1]= "AttachRelationship";
            names[2]= "CheckJobStatus";
            names[3]= "CreateRestletSchema";
            names[4]= "CreateSavedSearchSchema";
            names[5]= "CreateSchema";
            names[6]= "Detach";
            names[7]= "DetachRelationship";
            names[8]= "DownloadFile";
            names[9]= "GetExtraColumnInfo";
            names[10]= "GetExtraTableInfo";
            names[11]= "GetJobResults";
            names[12]= "GetOAuthAccessToken";
            names[13]= "GetOAuthAuthorizationURL";
            names[14]= "GetRoles";
            names[15]= "SubmitSoapRequest";
            names[16]= "UploadFile";
            names[17]= "RefreshOAuthAccessToken";
            names[18]= "InitializeVendorBill";
            d = names;
            names = new string[3];
            names[0]= "GetOAuthAuthorizationURL";
            names[1]= "RefreshOAuthAccessToken";
            names[2]= "GetOAuthAccessToken";
            u = names;
         }
   }
}
