/*
 * Chooses the login strategy for a connection from the authentication name in settings.vx and
 * returns it as a piB. jG tests that name against fixed names in turn, and the first match
 * decides. NTLM and Kerberos get their own classes, and all the Azure names map to ptU with a mode
 * number. Anything unmatched falls back to ptY. Every chosen object receives the same inherited Y
 * and A values as its channel and response source, plus the settings.
 */
#pragma warning disable 1591

namespace ruo230f
{
    internal sealed class ptF : pis
    {
        private readonly pNd settings;
        private readonly YN properties;
        private readonly wi context;

        public ptF(pNd settings, YN properties, wi context)
        {
            this.settings = settings;
            this.properties = properties;
            this.context = context;
        }

        /// <summary>
        /// Names are checked in a fixed order through qr.cj. A setting that matches none of them,
        /// including an empty one, reaches the final ptY branch rather than failing.
        /// </summary>
        internal override piB jG()
        {
            piB authenticator, result;
            bool matches;
            matches = qr.cj("NTLM", this.settings.vx);
            if (matches)
            {
                // ptN gets only the settings; unlike the Kerberos and Azure branches it is not
                // given the connection properties.
                authenticator = new ptN(
                    this.Y,
                    base.A,
                    this.settings);
            }
            else
            {
                matches = qr.cj("Kerberos", this.settings.vx);
                if (matches)
                {
                    authenticator = new pti(
                        this.Y,
                        base.A,
                        this.settings,
                        this.properties);
                }
                else
                {
                    matches = qr.cj("AzurePassword", this.settings.vx);
                    if (matches)
                    {
                        // Mode 3: ptU stores eek = 1 for this mode and writes it as the last byte
                        // of its login feature data.
                        authenticator = new ptU(
                            this.Y,
                            base.A,
                            this.settings,
                            this.properties,
                            3);
                    }
                    else
                    {
                        matches = qr.cj("AzureAD", this.settings.vx);
                        if (matches)
                        {
                            // Mode 2: ptU stores eek = 2 and, like mode 3, runs a first login
                            // round to learn the SPN and authority before sending the token.
                            authenticator = new ptU(
                                this.Y,
                                base.A,
                                this.settings,
                                this.properties,
                                2);
                        }
                        else
                        {
                            matches = qr.cj("AzureMSI", this.settings.vx);
                            if (matches)
                            {
                                // Mode 1 skips that first round. ptU sends the token read from the
                                // "oauthaccesstoken" property inside the login packet itself.
                                authenticator = new ptU(
                                    this.Y,
                                    base.A,
                                    this.settings,
                                    this.properties,
                                    1);
                            }
                            else
                            {
                                // Both service principal names share mode 1 with AzureMSI, so they
                                // too log in with the token supplied in the properties.
                                matches = qr.cj("AzureServicePrincipal", this.settings.vx) || qr.cj("AzureServicePrincipalCert", this.settings.vx);
                                if (matches)
                                {
                                    authenticator = new ptU(
                                        this.Y,
                                        base.A,
                                        this.settings,
                                        this.properties,
                                        1);
                                }
                                else
                                {
                                    // Default path: a login packet with no extra authentication
                                    // message.
                                    authenticator = new ptY(
                                        this.Y,
                                        base.A,
                                        this.settings);
                                }
                            }
                        }
                    }
                }
            }

            result = authenticator;
            return result;
        }
    }
}
