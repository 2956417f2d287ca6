/*
 * Performs a login with no separate authentication message: pre-login, an optional secure layer,
 * one login packet, and a check of its reply. jN has no work to do here.
 */
#pragma warning disable 1591

namespace ruo230f
{
    internal sealed class ptY : piB
    {
        private readonly pNd settings;

        public ptY(
            pad channel,
            ptV responses,
            pNd settings
        ) : base(
            channel,
            responses
        )
        {
            this.settings = settings;
        }

        internal override void jf()
        {
            piq preLogin;
            piX secureLayer;
            pYL loginPacket;
            poq loginResponse;
            base.M = piG.PreLogin;
            preLogin = DT(base.k, this.settings.s);
            Do(preLogin, this.settings);
            base.M = piG.SslHandshake;
            // When settings.k is set, no secure layer is created and the login goes over the plain
            // channel.
            if (!this.settings.k)
            {
                secureLayer = new pip(
                    base.k,
                    this.settings
                );
                base.t(secureLayer);
                base.k.t(secureLayer);
                if (this.settings.s)
                {
                    base.n.J(secureLayer);
                }
            }

            base.M = piG.Login;
            // Unlike the NTLM path, no SSPI message is passed to d.
            loginPacket = d(this.settings, base.k, null);
            loginResponse = phX.d(loginPacket, this.settings.d);
            V(loginResponse, this.settings);
            base.M = piG.Complete;
            // Without settings.s the secure layer is detached once login completes.
            if (!this.settings.s)
            {
                base.k.t(null);
            }
        }

        internal override void jN()
        {
        }
    }
}
