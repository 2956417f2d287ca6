/*
 * Picks the login handler for a connection from the settings.up string, passing the inherited r
 * and R and the stored settings to each; the Kerberos and Azure handlers also receive the
 * credential provider.
 */
namespace ruo240C
{
    internal sealed class KdH : KWz
    {
        private readonly KxE settings;

        private readonly il credentialProvider;

        private readonly Uq options;

        public KdH(KxE settings, il credentialProvider, Uq options)
        {
            this.settings = settings;
            this.credentialProvider = credentialProvider;
            this.options = options;
        }

        internal override KWC Ba()
        {
            KWC result;
            // Checks run in this order and the first UK.Xd match wins; an up value that matches
            // none of these names falls back to Kdv.
            if (UK.Xd("NTLM", settings.up))
            {
                result = new KdK(r, R, settings);
            }
            else if (UK.Xd("Kerberos", settings.up))
            {
                result = new KdG(r, R, settings, credentialProvider);
            }
            else if (UK.Xd("AzurePassword", settings.up))
            {
                result = new KdR(r, R, settings, credentialProvider, 3);
            }
            else if (UK.Xd("AzureAD", settings.up))
            {
                result = new KdR(r, R, settings, credentialProvider, 2);
            }
            else if (UK.Xd("AzureMSI", settings.up))
            {
                result = new KdR(r, R, settings, credentialProvider, 1);
            }
            else if (UK.Xd("AzureServicePrincipal", settings.up) || UK.Xd("AzureServicePrincipalCert", settings.up))
            {
                result = new KdR(r, R, settings, credentialProvider, 1);
            }
            else
            {
                result = new Kdv(r, R, settings);
            }
            return result;
        }
    }
}
