/*
 * Holds process-wide static configuration for a data provider: a string-to-type table of operation
 * classes, an unused-until-set fallback table, and an options store that the static constructor
 * fills once. Static field initializers run before the static constructor body, so OperationTypes
 * and Settings already exist when the constructor writes into them. BuildPipeline builds a new
 * provider chain on each call, with ProviderDecorator always outermost and DatabaseProvider
 * innermost.
 */
using System;

namespace DataProvider
{
    internal class ProviderBootstrap
    {
        public static TypedHashtable<string, Type> OperationTypes = new TypedHashtable<string, Type>(); 
        public static TypedHashtable<string, Type> FallbackTypes = null;
        public static OptionsSource Settings = new OptionsSource();
        /// <summary>
        /// Only when b is the very instance NN.d does the chain gain an ExecutionModel layer
        /// between the decorator and VW; any other value, null included, yields the shorter chain.
        /// </summary>
        public static Database BuildPipeline(NN b)
        {
            // The cast to object makes this a reference comparison, so any == operator defined on
            // NN is bypassed.
            return ((object)b == NN.d) ? new ProviderDecorator(new ExecutionModel(new VW(new DatabaseProvider()))) : new ProviderDecorator(new VW(new DatabaseProvider()));
        }
        static ProviderBootstrap()
        {
        ProviderBootstrap.Settings.v(ConfigKey.SupportsTransactions, false); 
        ProviderBootstrap.Settings.v(ConfigKey.SupportsJoins, true);
        ProviderBootstrap.Settings.v(ConfigKey.SupportsUpdates, false);
        ProviderBootstrap.Settings.v(ConfigKey.SupportsPaging, true);
        ProviderBootstrap.Settings.v(ConfigKey.SupportsOrderBy, true);
        // The list of accepted formats holds the same single pattern that is set as the default
        // format just below, so both settings agree.
        ProviderBootstrap.Settings.v(ConfigKey.DateTimeFormats, (object) new string[1]
        {
          "yyyy-MM-dd'T'HH:mm:ss.fff zzz"
        });
        ProviderBootstrap.Settings.v(ConfigKey.DateTimeFormat, (object) "yyyy-MM-dd'T'HH:mm:ss.fff zzz");
        ProviderBootstrap.Settings.v(ConfigKey.SupportsGroupBy, (object) true);
        ProviderBootstrap.Settings.v(ConfigKey.SchemaMode, (object) "FullSchema");
        ProviderBootstrap.Settings.v(ConfigKey.SupportsAggregates, (object) true);
        ProviderBootstrap.Settings.v(ConfigKey.SupportedFunctions, (object) new string[9]
        {"SUM", "AVG", "MIN", "MAX", "COUNT", "COUNT_DISTINCT", "DISTINCT", "DOCUMENT", "TEXT"
        });
        // TEXT also appears in SupportedFunctions, so it is both accepted in queries and marked as
        // evaluated on the server side.
        ProviderBootstrap.Settings.v(ConfigKey.ServerSideFunctions, (object) new string[1]
        {
          "TEXT"
        });
        ProviderBootstrap.Settings.v(ConfigKey.SupportsDistinct, (object) true);
        ProviderBootstrap.Settings.v(ConfigKey.JoinOptions, (object) QueryOptions.T(QueryOptions.k, "ImplicitInnerJoin"));
        ProviderBootstrap.Settings.v(ConfigKey.ParserOptions, (object) OY.awn);
        ProviderBootstrap.Settings.v(ConfigKey.SupportsCount, (object) true);
        ProviderBootstrap.Settings.v(ConfigKey.SyntaxChecker, (object) new UnsupportedSyntaxChecker());
        ProviderBootstrap.Settings.v(ConfigKey.SupportsUpdates, false);
        ProviderBootstrap.Settings.v(ConfigKey.CatalogName, "database");
        ProviderBootstrap.Settings.v(ConfigKey.ConnectionIdentityFormat, "{Server}:{Port}/{Database}");
        ProviderBootstrap.Settings.v(ConfigKey.StatementRewriter, (object) new TextSearchRewriter());
        // Registers ExecOperation under this uppercase dotted key, so OperationTypes can map that
        // key to a type.
        ProviderBootstrap.OperationTypes.Replace("MELMETRO.COREOPS.EXECOPERATION", typeof (ExecOperation));
        }
    }
}
