/*
 * Registers two named schema settings, ews and msgraph, and picks one from the connection's schema
 * setting. The ews set starts from DefaultSettings through L, while msgraph is rebuilt with
 * ApplyDefaults. Each then sets its own date formats, query optimizations and provider type.
 */
using System;


namespace belmelia 
{
	internal class ExchangeSchemaGenerator : HIz 
	{
		public override void ST() 
		{
			vvM ewsSettings = new vvM();
			
			ewsSettings.L(ExchangeProviderConfiguration.DefaultSettings);
			
			ewsSettings.i(vvW.QueryOptimizations, HYd.o("-CriteriaWithSubQuery"));
			
			ewsSettings.i(vvW.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:sszzz", "dd/MM/yyyy hh:mmaa", "yyyy-MM-ddZZZZ" });
			
			ewsSettings.i(vvW.SensitiveProperties, "User,Password");
			
			ewsSettings.i(vvW.AuthenticatorType, typeof(AUK));
			
			ewsSettings.i(vvW.ProviderType, typeof(AUN));
			
			ewsSettings.i(vvW.RequiredProperties, new string[] { "User", "Server" });
			
			aT("ews", ewsSettings);
			
			vvM graphSettings = new vvM();
			
			ExchangeProviderConfiguration.ApplyDefaults(graphSettings);
			
			graphSettings.i(vvW.DateTimeFormats, new string[] { "yyyy-MM-dd'T'HH:mm:ss.fffzzz" });
			
			graphSettings.i(vvW.QueryOptimizations, HYd.ceh);
			
			graphSettings.i(vvW.PagingStrategy, HvU.brt);
			
			graphSettings.i(vvW.ProviderType, typeof(AHx));
			
			graphSettings.i(vvW.RequiredProperties, new string[] { "Tenant" });
			
			aT("msgraph", graphSettings);
			
		}


		/// <summary>
		/// Lower-casing lets any casing of the schema setting match the lower-case names given to
		/// aT; rH.Do receives "ews" alongside the setting.
		/// </summary>
		protected internal override string Sa() {
			String schemaString = rH.Do(this.NO().aI("schema"), "ews").ToLower();
			
			return schemaString ;
		}

	}
}
