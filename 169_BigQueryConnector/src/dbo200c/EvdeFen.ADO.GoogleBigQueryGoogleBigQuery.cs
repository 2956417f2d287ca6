/*
 * Holds static configuration. r assembles a chain of stages, q collects capability and dialect
 * settings keyed by NJk, and u maps upper-case dotted operation names to types. Both maps are
 * filled in the static constructor, which runs once before the class is first used.
 */
using System;
using System.Data.Odbc;

using EvdeFen.ADO;
using Microsoft.VisualBasic;

namespace dbo200c {
  internal class Tqg {
    public static fNL<string, System.Type> u = new fNL<string, System.Type>();

    public static fNL<string, System.Type> T = null;

    public static NJT q = new NJT();

    /// <summary>
    /// Each stage is given the previous one as its next, starting from NTZ with a null next. r
    /// returns TqY, which holds gw, which holds fTD, then NTc, then NTZ, and every stage shares
    /// sProps. Reordering these lines changes which stage wraps which.
    /// </summary>
    public static PA r(SJ sProps, NJr connectionParts) {
      PA aopGoogleBigQueryBase = new NTZ(sProps, null);
      PA aopSystemCache = new NTc(sProps, aopGoogleBigQueryBase);
      PA aopFlatten = new fTD(sProps, aopSystemCache);
      PA aopSystemTableFilter = new gw(sProps, aopFlatten);
      PA aopSysTables = new TqY(sProps, aopSystemTableFilter);
      PA _tailPlugin = aopSysTables;

      return _tailPlugin;
    }

    static Tqg() {
      // TqL supplies the connection extension type, and Tqo, further down, supplies the execution
      // policy.
      q.L(NJk.ConnectionExtensionType, typeof(TqL));
      q.L(NJk.SupportsPaging, true);
      q.L(NJk.ServerSideMode, "Always");
      q.L(NJk.SupportsGroupBy, true);
      q.L(NJk.SupportsOrderBy, true);
      q.L(NJk.SupportsJoins, true);
      // The array size 23 matches the names listed. Adding or removing a name without changing the
      // size breaks compilation.
      q.L(NJk.AggregateFunctions, new string[23] { "AVG", "CORR", "COUNT", "COUNT_DISTINCT", "COVAR_POP", "COVAR_SAMP", "CURRENT_DATE", "FIRST", "GROUP_CONCAT", "LAST", "MAX", "MIN", "NEST", "NTH", "QUANTILES", "STDDEV", "STDDEV_POP", "STDDEV_SAMP", "SUM", "TOP", "VARIANCE", "VAR_POP", "VAR_SAMP" });
      q.L(NJk.SupportsSubqueries, false);
      q.L(NJk.DateTimeFormats, new string[2] { "UNIX", "TIMETICKS" });
      q.L(NJk.SupportsLimit, true);
      q.L(NJk.SupportsBulkInsert, true);
      q.L(NJk.SupportsOffset, true);
      q.L(NJk.QueryRewriteOptions, new string[2] { "ImplicitCommaJoin", "FixUniqueAlias" });
      q.L(NJk.SupportedOperators, new string[1] { "CONTAINS" });
      q.L(NJk.SampleColumnNames, new string[3] { "COL1", "COL2", "COL3" });
      q.L(NJk.SupportsCatalogs, true);
      q.L(NJk.SupportsCreateTable, true);
      q.L(NJk.SupportsDropTable, true);
      q.L(NJk.SupportsAlterTable, true);
      q.L(NJk.SupportsCreateSchema, true);
      // DatasetId is the schema property and ProjectId the catalog property; together they form
      // ConnectionKeyProperties.
      q.L(NJk.SchemaPropertyName, "DatasetId");
      q.L(NJk.DialectFeatures, HI.bds);
      q.L(NJk.ExecutionPolicy, new Tqo());
      q.L(NJk.FunctionSupportLevel, "FullFunction");
      q.L(NJk.CatalogPropertyName, "ProjectId");
      q.L(NJk.QueryTranslatorType, typeof(TcH));
      q.L(NJk.StringFunctions, "CONCAT, LEFT, LTRIM, REPLACE, RIGHT, RTRIM, SUBSTRING, ASCII, CHAR, SOUNDEX, SPACE");
      // Identifiers are 1 to 128 letters, digits or underscores, and are quoted with backticks on
      // both sides by QuotePrefix and QuoteSuffix.
      q.L(NJk.IdentifierPattern, "[A-Za-z0-9_]{1,128}");
      q.L(NJk.ConnectionKeyProperties, new string[2] { "DatasetId", "ProjectId" });
      q.L(NJk.TypeMapper, new Tcu());
      q.L(NJk.QuoteSuffix, "`");
      q.L(NJk.QuotePrefix, "`");
      q.L(NJk.SupportsParameters, true);
      q.L(NJk.DefaultPageSize, 10000);
      q.L(NJk.BulkOptions, "BatchSize=100000");
      // 2097152 is 2 × 1024 × 1024.
      q.L(NJk.MaxRequestSize, 2097152);
      q.L(NJk.SupportsStoredProcedures, true);
      q.L(NJk.MetadataProviderType, typeof(TcL));
      u.L("COREOPS.CREATESCHEMA", typeof(YD));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.OAUTH", typeof(Tqf));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.GOOGLEBIGQUERYADOCORE", typeof(Tce));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLES", typeof(TqJ));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLECOLUMNS", typeof(Tqw));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDURES", typeof(Tqv));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDUREPARAMETERS", typeof(Tqu));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSDATA", typeof(TqI));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCALL", typeof(Tqx));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.CREATETABLE", typeof(TcA));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.DROPTABLE", typeof(Tcw));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSSCHEMAS", typeof(TqA));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCATALOGS", typeof(TqS));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSLIST", typeof(TqT));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSVALUES", typeof(Tqk));
      u.L("MELMETRO.GOOGLEBIGQUERYADOOPS.TESTCONNECTION", typeof(Tqe));
      u.L("MELMETRO.COREOPS.EXECOPERATION", typeof(LP));
    }
  }
}
