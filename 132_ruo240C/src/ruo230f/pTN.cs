/*
 * Performs an NTLM login over a secured login channel. jf moves the stage in base.M through
 * pre-login, secure layer setup, a login packet carrying the first NTLM message, and a second
 * round that answers the server's SSPI challenge. Errors sent back by the server are collected and
 * raised together in one exception. When settings.s is not set, the secure layer is detached
 * before the final message. jN has nothing to do for this strategy.
 */
#pragma warning disable 1591
using System;

namespace ruo230f
{
    internal sealed class ptN : piB
    {
        private readonly pNd settings;

        protected internal ptN(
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
            KFt ntlm;
            byte[] message;
            pYL loginPacket;
            XYX<prc> tokens;
            XYX<poX> errors;
            poh sspiToken;
            peh errorText;
            String server;
            pYL response;
            poq loginResponse;
            base.M = piG.PreLogin;
            // The pre-login reply is checked by Do before any secure layer is created.
            preLogin = DT(base.k, this.settings.s);
            Do(preLogin, this.settings);
            base.M = piG.SslHandshake;
            // The secure layer is installed on both the base object and channel k, so the login
            // exchange goes through it. Only when settings.s is set is it also handed to n through
            // J.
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

            base.M = piG.Login;
            ntlm = new KFt();
            ntlm.M(this.settings.N);
            if (this.settings.Y)
            {
                ntlm.A("UsePlatformNTLMAPI=true");
                ntlm.h(null);
                ntlm.V(null);
            }
            else
            {
                if (qr.Oz(this.settings.x))
                {
                    ntlm.h(this.settings.M);
                }
                else
                {
                    ntlm.h(string.Concat(this.settings.x, "\\", this.settings.M));
                }
                ntlm.V(this.settings.v);
            }

            // P starts the exchange and B yields the first message. qr.cz converts it, and d
            // embeds it in the login packet.
            ntlm.P();
            message = qr.cz(ntlm.B());
            loginPacket = d(this.settings, base.k, message);
            base.M = piG.SspiHandshake;
            tokens = new XYX<prc>();
            // Any failure while reading the reply tokens is rethrown as an mF tagged "Protocol",
            // carrying qr.ym's text for the original exception.
            try
            {
                phX.M(loginPacket, tokens, this.settings.d);
            }
            catch (Exception ex)
            {
                throw new mF("Protocol", qr.ym(ex));
            }

            errors = new XYX<poX>();
            sspiToken = null;
            // One pass sorts the reply: every poX is kept as an error, and a poh becomes the SSPI
            // challenge. If several poh tokens arrive, the last one wins.
            peG<prc> tokenEnumerator = tokens.O();
            try
            {
                while (tokenEnumerator.MoveNext())
                {
                    prc token = tokenEnumerator.Current;
                    if (token is poX)
                    {
                        errors.Add((poX)token);
                    }
                    else
                    {
                        if (token is poh)
                        {
                            sspiToken = (poh)token;
                        }
                    }
                }
            }
            finally
            {
                if (tokenEnumerator != null)
                {
                    ((IDisposable)tokenEnumerator).Dispose();
                }
            }

            // All error messages are joined with qr.awo between them, so two errors give first,
            // separator, second. The reported server name comes from the last error.
            if (errors.Ec() > 0)
            {
                errorText = new peh();
                server = "";
                peG<poX> errorEnumerator = errors.O();
                try
                {
                    while (errorEnumerator.MoveNext())
                    {
                        poX error = errorEnumerator.Current;
                        if (errorText.h() > 0)
                        {
                            errorText.aa(qr.awo);
                        }

                        server = error.V;
                        errorText.aa(error.n);
                    }
                }
                finally
                {
                    if (errorEnumerator != null)
                    {
                        ((IDisposable)errorEnumerator).Dispose();
                    }
                }
                String source = "SPNEGO login";
                String format = "Failed to login '{0}', {1}";
                Object[] formatArgs = new Object[2];
                formatArgs[0] = server;
                formatArgs[1] = errorText.ToString();
                throw prh.M(source, format, formatArgs);
            }

            // The challenge bytes go back into the NTLM object, U computes the answer, and O
            // returns the final message.
            ntlm.J(qr.cj(sspiToken.I));
            ntlm.U();
            message = qr.cz(ntlm.O());
            // Without settings.s the secure layer is removed here, so this last message and
            // everything after it use the plain channel.
            if (!this.settings.s)
            {
                base.k.t(null);
            }

            // The message is sent as packet type 17. Its reply is parsed into a login response and
            // checked by V before the stage becomes Complete.
            response = base.k.k(message, 17);
            loginResponse = phX.d(response, this.settings.d);
            V(loginResponse, this.settings);
            base.M = piG.Complete;
        }

        internal override void jN()
        {
        }
    }
}
