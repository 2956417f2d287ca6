/*
 * Registers two named settings sets through v. The "ews" set has Auth "User,Password", requires
 * User and Server, and uses ruf as data engine factory. The "msgraph" set requires Tenant and uses
 * rKf as query builder and rKn as data engine factory. XY chooses between them by the schema
 * property.
 */
using ceo200D;
using ceo200R;
using System;

namespace ceo200D
{
	internal class rKO : tff
	{
		public override void rZ()
		{
			teK ewsSettings = new teK();
			ewsSettings.R(rKm.n);
			ewsSettings.S(teO.Capabilities, tGl.T("-CriteriaWithSubQuery"));
			ewsSettings.S(teO.QueryFormat, new string[]
			{
				"yyyy-MM-dd'T'HH:mm:sszzz",
				"dd/MM/yyyy hh:mmaa",
				"yyyy-MM-ddZZZZ"
			});
			ewsSettings.S(teO.Auth, "User,Password");
			ewsSettings.S(teO.DataEngineFactory, typeof(ruf));
			ewsSettings.S(teO.RequiredProperties, new string[]
			{
				"User",
				"Server"
			});
			this.v("ews", ewsSettings);
			teK graphSettings = new teK();
			rKm.M(graphSettings);
			graphSettings.S(teO.QueryFormat, new string[]
			{
				"yyyy-MM-dd'T'HH:mm:ss.fffzzz"
			});
			graphSettings.S(teO.Capabilities, tGl.blx);
			graphSettings.S(teO.DefaultUrl, pe.bdt);
			graphSettings.S(teO.QueryBuilder, typeof(rKf));
			graphSettings.S(teO.RequiredProperties, new string[]
			{
				"Tenant"
			});
			graphSettings.S(teO.DataEngineFactory, typeof(rKn));
			this.v("msgraph", graphSettings);
		}
		protected internal override string XY()
		{
			// The schema property goes through rB("ews") and is lowercased, so a value such as
			// "MSGraph" yields "msgraph", matching a name registered in rZ.
			return this.al().HK("schema").rB("ews").ToLower();
		}
	}
}
