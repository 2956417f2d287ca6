/*
 * Extends SignerBase by forwarding name, file name, forced and enabled settings to a HeaderReader
 * in Core. Configuration is split between Core and the base, and the class keeps its own
 * UseTempFile flag, which GetUseTempFile reports.
 */
using System;

namespace Compression
{
    internal sealed class TempFileSigner :  SignerBase
    {
        internal HeaderReader Core;
        private string suffix = "";
        private bool useTempFile = false;

        public TempFileSigner(Object owner, Object context) : base(owner, context)
        {
            this.Core = new HeaderReader(owner, context);
        }

        protected internal override bool GetUseTempFile()
        {
            return this.useTempFile;
        }

        public void SetForced(bool value)
        {
            this.Core.Xm(value);
        }

        public void SetName(string value)
        {
            this.Core.o(value);
        }

        public void SetFileName(string value)
        {
            this.Core.XF(value);
        }

        public void SetEnabled(bool value)
        {
            this.Core.l(value);
        }

        public override string GetSuffix()
        {
            // Uses i() followed by suffix when suffix is non-empty, otherwise the base suffix.
            String retStr = suffix.Length > 0 ? i() + suffix : base.GetSuffix();
            return retStr;
        }

        protected internal override String ProcessOptions(ConfigReader config)
        {
            // With config.X() false, the two API switches reach both Core and the base, and the
            // base's result is returned.
            if (!config.X() && (config.a("UseCryptoAPI")
                || config.a("UseInternalSecurityAPI")))
            {
                this.Core.m(config);
                return base.ProcessOptions(config);
            }

            if (config.a("UseCryptoAPI") || config.a("UseInternalSecurityAPI") ||
                config.a("UsePSS") || config.a("UseOAEP") || config.a("RequirePSS") ||
                config.a("RequireOAEP") ||
                config.a("SMIMECapabilities") ||
                config.a("OAEPRSAHashAlgorithm") || config.a("OAEPMGF1HashAlgorithm") ||
                config.a("OAEPParams"))
            {
                return this.Core.m(config);
            }

            // Only UseTempFile is handled here; other names fall through to the base.
            if (!config.a("UseTempFile"))
                return base.ProcessOptions(config);

            // When config.X() is true the flag is returned as text, True or False. Otherwise it is
            // set from config.a() and an empty string is returned.
            if (config.X())
                return string.Concat(this.useTempFile);
            else
            {
                this.useTempFile = config.a();
                return "";
            }
        }
    }
}
