/*
 * Holds the provider's static registries and its request pipeline builder. The static constructor
 * fills OperationTypes, which maps upper-case operation names to the command types that run them,
 * and sets default ColumnProperties such as paging, OAuth and metadata discovery support.
 * BuildPipeline wraps a connection in a chain of stages, each built around the one before it.
 * SessionHolder pairs an open handle with its get operation so both can be dropped together.
 */
using System;

namespace XmlDataProvider {
	internal class SessionHolder : ResourceHolderBase {
		public ProviderHandle Handle = null;
		public XmlGetOperation Session = null;
		/// <summary>
		/// Closes the handle before clearing both references, so Handle must be set when this is
		/// called because it is dereferenced without a check.
		/// </summary>
		public void Release() {
			Handle.Close();
			Handle = null;
			Session = null;
		}
	}
	internal class ProviderRegistry {
		public static CountingMap<string, Type> OperationTypes;
		public static CountingMap<string, Type> AlternateTypes = null;
		public static PropertyBag ColumnProperties;
		/// <summary>
		/// Builds the chain from the inside out: BaseStage has no inner stage, and each later stage
		/// gets the previous one as its inner. The finished chain is then wrapped in a RootStage
		/// with default StageOptions.
		/// </summary>
		public static IPipelineStage BuildPipeline(ProviderConnection connection, ConnectionMode mode) {
			IPipelineStage output, baseStage, cacheStage, translationStage, validationStage;
			// Only the Validated mode inserts a ValidationStage between translation and output.
			// The mode is matched by reference, so any other ConnectionMode instance takes the
			// shorter chain.
			if (object.ReferenceEquals(mode, ConnectionMode.Validated)) {
				baseStage = new BaseStage(connection, null);
				cacheStage = new CacheStage(connection, baseStage);
				translationStage = new TranslationStage(connection, cacheStage);
				validationStage = new ValidationStage(connection, translationStage);
				output = new OutputStage(connection, validationStage);
			} else {
				baseStage = new BaseStage(connection, null);
				cacheStage = new CacheStage(connection, baseStage);
				translationStage = new TranslationStage(connection, cacheStage);
				output = new OutputStage(connection, translationStage);
			}
			IPipelineStage root = new RootStage(connection, output, new StageOptions());
			return root;
		}
		/// <summary>
		/// Runs once before the class is first used, so the maps and properties exist before any
		/// lookup.
		/// </summary>
		static ProviderRegistry() {
			OperationTypes = new CountingMap<string, Type>();
			ColumnProperties = new PropertyBag();
			FeatureFlags.Set(10, true);
			ColumnProperties.Set(PropertyKey.AllColumnsToken, "*");
			ColumnProperties.Set(PropertyKey.PageTokenName, "Token");
			ColumnProperties.Set(PropertyKey.SupportsPaging, true);
			ColumnProperties.Set(PropertyKey.DefaultValue, ValueConstants.DefaultValue);
			ColumnProperties.Set(PropertyKey.SupportsMetadataDiscovery, true);
			ColumnProperties.Set(PropertyKey.RedirectHeaders, new string[] { "Location" });
			ColumnProperties.Set(PropertyKey.SupportsOAuth, true);
			// The XPath=other:xpath entry pairs the XPath setting with the other:xpath output name
			// that SysTablesOperation writes.
			ColumnProperties.Set(PropertyKey.ParameterMappings, new string[] { "XPath=other:xpath" });
			// Keys are full operation names in upper case. DISCONNECT is bound to
			// XmlSchemaProcedure and GET to XmlIteratorCommand, so the key alone does not tell
			// which class runs.
			OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.TESTCONNECTION", typeof(TestConnectionOperation));
			OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.DISCONNECT", typeof(XmlSchemaProcedure));
			OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.SYSTABLES", typeof(SysTablesOperation));
			OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.SYSTABLECOLUMNS", typeof(SysTableColumnsOperation));
			OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.GET", typeof(XmlIteratorCommand));
			OperationTypes.Put("MELMETRO.XMLPROVIDEROPS.CREATESCHEMA", typeof(XmlSchemaGenerator));
			OperationTypes.Put("MELMETRO.OAUTHOPS.GETACCESSTOKEN", typeof(GetAccessTokenOperation));
			OperationTypes.Put("MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL", typeof(GetAuthorizationUrlOperation));
			OperationTypes.Put("MELMETRO.UTILADOOPS.PUSHPAGETOKEN", typeof(PushPageTokenOperation));
			OperationTypes.Put("MELMETRO.UTILADOOPS.SLEEP", typeof(SleepOperation));
			OperationTypes.Put("MELMETRO.UTILADOOPS.REFRESHOAUTH", typeof(RefreshOAuthOperation));
			OperationTypes.Put("MELMETRO.UTILADOOPS.CLOUDOAUTH", typeof(CloudOAuthOperation));
		}
	}
}
