/*
 * Registers a dialect named soql whose settings are ConfigureDefaults plus key 142, and resolves
 * soql or default for each connection.
 */
using SalesforceConnector;

namespace SalesforceConnector
{
    internal class SoqlDialectProvider : ProviderBase
    {
        public override void ConfigureOptions()
        {
            ProviderSettings2 settings = new ProviderSettings2();
            SalesforceProviderSetup.ConfigureDefaults(settings);
            settings.L((SettingKey)142, (object)true);
            this.U("soql", settings);
        }

        protected internal override string ResolveDialectName()
        {
            // The flag defaults to false, so a connection without it uses the default dialect.
            bool useSoql = SafeStringUtil.yf(this.CP().sG(""), false);
            string result;
            if (useSoql)
            {
                result = "soql";
            }
            else
            {
                result = "default";
            }
            return result;
        }
    }
}
