/*
 * Routes configuration settings between the ImapClient base and a HeaderReader held in Core, and
 * SetFileName forwards to Core.
 */
using System;

namespace Compression
{
    internal sealed class OptionAwareSigner : ImapClient
    {
        internal HeaderReader Core;

        public OptionAwareSigner(Object owner, Object context) : base(owner, context)
        {
            this.Core = new HeaderReader(owner, context);
        }

        public void SetFileName(string value)
        {
            this.Core.XF(value);
        }

        protected internal override String GetOption(ConfigReader config)
        {
            // When config.X() is false and the setting is UseCryptoAPI or UseInternalSecurityAPI,
            // both Core and the base see it, and the base's result is returned.
            if (!config.X() && (config.a("UseCryptoAPI") || 
                config.a("UseInternalSecurityAPI")))
            {
                this.Core.m(config);
                return base.GetOption(config);
            }

            // The remaining listed names go only to Core, and anything else only to the base.
            if (config.a("UseCryptoAPI") || config.a("UseInternalSecurityAPI") ||
               config.a("UsePSS") || config.a("UseOAEP") || config.a("RequirePSS") ||
               config.a("RequireOAEP") ||
               config.a("OAEPRSAHashAlgorithm") || config.a("OAEPMGF1HashAlgorithm") ||
               config.a("OAEPParams") || config.a("NormalizeMIC"))
            {
                return this.Core.m(config);
            }

            return base.GetOption(config);
        }
    }
}
