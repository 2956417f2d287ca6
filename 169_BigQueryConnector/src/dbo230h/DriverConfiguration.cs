/*
 * Holds the driver's static configuration: a default settings object, a registry from operation
 * names to implementing types, and the factory for the per-connection handler chain. The static
 * constructor fills Settings through ApplyDefaults, registers each operation type, and resets the
 * Sbf.V list to a single Aggregation rewriter. All of this is in place before any static member is
 * first used. connectionSettings also calls ApplyDefaults to build fresh settings objects, which
 * it then adjusts per dialect.
 */
using System;

using dbo230h;



namespace dbo230h {
  internal class DriverConfiguration {
  
    #region Static Initializer

    #region Static providers
      /// <summary>
      /// Maps uppercase dotted operation names to the types that implement them; the static
      /// constructor fills it.
      /// </summary>
      public static hlD<string, System.Type> OperationTypes = new hlD<string, System.Type>();
      public static hlD<string, System.Type> Operations = null;
      public static SZi Settings = new SZi();


      /// <summary>
      /// Each handler is built around the previous one, with SlW as the innermost (its inner
      /// handler is null), so the returned object is the outermost. SKN is added on top only in
      /// unnest mode.
      /// </summary>
      public static GE CreateChain(YS connection, SZv context) { GE root = new SlW(connection, null);
        GE second = new SlK(connection, root);
        GE third = new hYZ(connection, second);
        GE fourth = new SSS(connection, third);
        GE fifth = new EWv(connection, fourth);
        GE result = IsUnnestArrays(connection) ? ((GE)new SKN(connection, fifth)) : fifth;
        return result;
      }
      
      /// <summary>
      /// Unnest mode is on when the UnnestArrays connection property matches "data" by aa.PV;
      /// StorageApiOption and connectionSettings use the same test.
      /// </summary>
      public static bool IsUnnestArrays(YS connection) {
        return aa.PV(connection.fD("UnnestArrays"), "data");
      }

      /// <summary>
      /// Writes the driver default for each numbered SZD key into config. Callers can then override
      /// single keys, as connectionSettings does for keys 76, 0, 132 and 135.
      /// </summary>
      public static void ApplyDefaults(SZi config) {
        config.E((SZD)55, typeof(dataTypeMapper));
        config.E((SZD)133, (object)true);
        config.E((SZD)175, "*");
        config.E((SZD)61, (object)true);
        config.E((SZD)58, (object)true);

        // Function names stored under key 125 as a string array.
        config.E((SZD)125, (object)new string[] {
          "AVG",
          "CORR",
          "COUNT",
          "COUNT_DISTINCT",
          "COVAR_POP",
          "COVAR_SAMP",
          "CURRENT_DATE",
          "FIRST",
          "GROUP_CONCAT",
          "LAST",
          "MAX",
          "MIN",
          "NEST",
          "NTH",
          "QUANTILES",
          "STDDEV",
          "STDDEV_POP",
          "STDDEV_SAMP",
          "SUM",
          "TOP",
          "VARIANCE",
          "VAR_POP",
          "VAR_SAMP"
        });

        config.E((SZD)118, (object)false);
        config.E((SZD)89, (object)new string[] {
          "TICKS",
          "TIMETICKS"
        });
        config.E((SZD)141, (object)true);
        config.E((SZD)5, (object)true);
        config.E((SZD)132, (object)true);
        // Ordered names of query rewrite steps. connectionSettings replaces this list for its
        // profiles, dropping ImplicitCommaJoin and adding ExpandAsterisk after FunctionSubstitute.
        config.E((SZD)76, (object)new string[] {
          "OperationExpression",
          "ImplicitCommaJoin",
          "FixUniqueAlias",
          "AnonymousAlias",
          "ReplaceByAliasInGroupBy",
          "ReplaceByAliasInOrderBy",
          "EmptyGroupBy",
          "FunctionSubstitute",
          "FormulaAlias",
          "ResolveTableAlias",
          "WrapSubExpr"
        });      

        config.E((SZD)0, (object)true);
        config.E((SZD)153, (object)true);
        config.E((SZD)151, (object)true);
        config.E((SZD)154, (object)true);
        config.E((SZD)155, (object)true);
        config.E((SZD)147, (object)true);
        config.E((SZD)124, (object)"DatasetId");
        config.E((SZD)137, (object)SEh.g);
        
        config.E((SZD)97, (object)new StorageApiOption());
        config.E((SZD)135, (object)"FullFunction");
        config.E((SZD)24, (object)"ProjectId");
        config.E((SZD)99, (object)typeof(Exf));
        // A single comma-separated string of function names, unlike the array under key 125.
        config.E((SZD)140, (object)"CONCAT, LEFT, LTRIM, REPLACE, RIGHT, RTRIM, SUBSTRING, ASCII, CHAR, SOUNDEX, SPACE");
        // Pattern of 1 to 128 letters, digits or underscores.
        config.E((SZD)64, (object)"[A-Za-z0-9_]{1,128}");
        config.E((SZD)70, (object)new string[2] {
          "DatasetId",
          "ProjectId"
        });
        config.E((SZD)44, (object)new string[1]
        {
          "CreateSchema.RSB"
        });
        config.E((SZD)49, (object)new EEj());
        // Keys 63 and 62 both get a backtick.
        config.E((SZD)63, "`");
        config.E((SZD)62, "`");
        config.E((SZD)23, (object)true);
        config.E((SZD)83, (object)10000);
        config.E((SZD)88, "BatchSize=100000");
        config.E((SZD)188, (object)2097152);
        config.E((SZD)52, (object)true);
        config.E((SZD)46, typeof(SKt));
        config.E((SZD)93, typeof(connectionSettings));
        config.E((SZD)31, new []
        {
          "PolicyTags=other:policytags"
        });
        config.E((SZD)176, (object)true);
        config.E((SZD)25, (object)false);
        config.E((SZD)121, (object)true);
      }

#endregion
    

    /// <summary>
    /// Runs once, before the class is first used. Clearing Sbf.V before adding leaves Aggregation
    /// as its only entry at that point, even if the list held rewriters before.
    /// </summary>
    static DriverConfiguration() {
      ApplyDefaults(Settings);

      OperationTypes.k("COREOPS.CREATESCHEMA", typeof(Zv));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.OAUTH", typeof(ExR));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.GOOGLEBIGQUERYADOCORE", typeof(Exu));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLES", typeof(EWC));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSTABLECOLUMNS", typeof(EWu));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDURES", typeof(EWa));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSPROCEDUREPARAMETERS", typeof(EWN));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSDATA", typeof(EWP));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCALL", typeof(EWx));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.CREATETABLE", typeof(ExP));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.ALTERTABLE", typeof(EEO));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.DROPTABLE", typeof(Exa));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSSCHEMAS", typeof(EWG));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.SYSCATALOGS", typeof(EWW));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSLIST", typeof(Exm));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.PARTITIONSVALUES", typeof(ExZ));
      OperationTypes.k("MELMETRO.GOOGLEBIGQUERYADOOPS.TESTCONNECTION", typeof(EWl));


      OperationTypes.k("MELMETRO.COREOPS.EXECOPERATION", typeof(SSv));

      Sbf.V.Clear();
      Sbf.V.Add(new Aggregation());
    }


    #endregion

  }
}
