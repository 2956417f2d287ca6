/*
 * Holds process-wide static configuration. The static constructor leaves the flags false and the
 * name lists null, fills DefaultSettings with connector defaults, passes a new QueryFilterFactory
 * to ProviderRegistry.G, and maps three upper-case operation names to the types that implement
 * them in RegisteredTypes.
 */
namespace CertificateHelpers
{
    using System;

    internal class MarketoSetup
    {
        static MarketoSetup()
        {
            IsConfigured = false;
            IsRegistered = false;
            ReservedNames = null;
            ExcludedNames = null;
            // RegisteredTypes is created here before any entries are added; DefaultSettings comes
            // from its field initializer, which runs before this constructor body, so the s calls
            // below have an object to work on.
            RegisteredTypes = new StringMap<string, Type>();
            HandlerTypes = null;
            DefaultSettings.s("UseOAuth=*");
            DefaultSettings.s("AllowUpdateWithoutKey=true");
            DefaultSettings.s("AllowNonKeyColumnInWhereClause=true");
            DefaultSettings.s("AllowMultipleSchemas=true");
            DefaultSettings.s("IsBulkModeSupport=true");
            DefaultSettings.s("ReplicationTimeCheckColumn=UpdatedAt,ActivityDate");
            DefaultSettings.s("ReplicationSupportDeleted=false");
            ProviderRegistry.G(new QueryFilterFactory());
            // Keys are written in upper case, each mapped to the type that carries out that
            // operation.
            RegisteredTypes.H("MELMETRO.MARKETOADOOPS.MARKETO", typeof(OperationProvider));
            RegisteredTypes.H("MELMETRO.MARKETOADOOPS.GETACCESSTOKEN", typeof(MarketoAuthenticateOperation));
            RegisteredTypes.H("MELMETRO.MARKETOADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
        }

        public static bool IsConfigured;
        public static bool IsRegistered;
        public static string[] ReservedNames;
        public static string[] ExcludedNames;
        public static StringMap<string, Type> RegisteredTypes;
        public static StringMap<string, Type> HandlerTypes;
        public static SettingsCollection DefaultSettings = new SettingsCollection();
    }
}
