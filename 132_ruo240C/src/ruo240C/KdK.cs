/*
 * Adds an NTLM handshake to the shared pre-login and login-packet steps: an NYv object produces a
 * first message sent through r, the reply is scanned for KzF error and RHt challenge tokens, and
 * the challenge is fed back into NYv to build a second message sent with dik.n.
 */
namespace ruo240C
{
    internal sealed class KdK : KWC
    {
        private readonly KxE settings;

        protected internal KdK(KdE connection, KdU state, KxE settings) : base(connection, state)
        {
            this.settings = settings;
        }

        internal override void BT()
        {
            w = KWs.akS;
            KWB preLogin = Re(dik, settings.din);
            Rc(preLogin, settings);
            w = KWs.xpJ;
            KWF loginPacket = new KWP(dik, settings);
            D(loginPacket);
            dik.D(loginPacket);
            if (settings.din)
            {
                d.f(loginPacket);
            }
            w = KWs.lAz;
            NYv ntlm = new NYv();
            ntlm.x(settings.dio);
            // With settings.dip set, the option string "UsePlatformNTLMAPI=true" is passed and S
            // and p both get null instead of values from settings.
            if (settings.dip)
            {
                ntlm.G("UsePlatformNTLMAPI=true");
                ntlm.S(null);
                ntlm.p(null);
            }
            else
            {
                if (UK.Eq(settings.p))
                {
                    ntlm.S(settings.I);
                }
                else
                {
                    ntlm.S(settings.p + "\\" + settings.I);
                }
                ntlm.p(settings.u);
            }
            ntlm.D();
            byte[] buffer = UK.If(ntlm.y());
            KYi response = r(settings, dik, buffer);
            w = KWs.feh;
            vaG<KsJ> tokens = new vaG<KsJ>();
            try
            {
                KqF.r(response, tokens, settings.dir);
            }
            catch (System.Exception ex)
            {
                throw new tE("Protocol", UK.Io(ex));
            }
            vaG<KzF> errors = new vaG<KzF>();
            RHt challengeToken = null;
            Kts<KsJ> tokenEnumerator = tokens.v();
            try
            {
                // Every KzF token is collected, but for RHt tokens only the last one seen is kept,
                // since each later match overwrites challengeToken.
                while (tokenEnumerator.MoveNext())
                {
                    KsJ current = tokenEnumerator.Current;
                    if (current is KzF)
                    {
                        errors.Add((KzF)current);
                    }
                    else if (current is RHt)
                    {
                        challengeToken = (RHt)current;
                    }
                }
            }
            finally
            {
                if (tokenEnumerator != null)
                {
                    ((System.IDisposable)tokenEnumerator).Dispose();
                }
            }
            // Any error stops the handshake before the second message; the thrown text joins every
            // error's r value separated by UK.aua, while the name reported is the a field of the
            // last error only.
            if (errors.Rl() > 0)
            {
                KOO messages = new KOO();
                string text = "";
                Kts<KzF> errorEnumerator = errors.v();
                try
                {
                    while (errorEnumerator.MoveNext())
                    {
                        KzF error = errorEnumerator.Current;
                        if (messages.I() > 0)
                        {
                            messages.iJ(UK.aua);
                        }
                        text = error.a;
                        messages.iJ(error.r);
                    }
                }
                finally
                {
                    if (errorEnumerator != null)
                    {
                        ((System.IDisposable)errorEnumerator).Dispose();
                    }
                }
                throw KqO.D("SPNEGO login", "Failed to login '{0}', {1}", text, messages.ToString());
            }
            // The challenge bytes come from challengeToken.H through UK.CH, so this step depends
            // on the token scan above having run.
            ntlm.I(UK.CH(challengeToken.H));
            ntlm.m();
            buffer = UK.If(ntlm.p());
            // Unlike the other login flows, dik.D(null) here runs before the final send rather
            // than after q.
            if (!settings.din)
            {
                dik.D(null);
            }
            KYi authResponse = dik.n(buffer, 17);
            KzB loginResult = KqF.y(authResponse, settings.dir);
            q(loginResult, settings);
            w = KWs.akP;
        }

        internal override void BB()
        {
        }
    }
}
