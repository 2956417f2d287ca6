/*
 * Runs a login that moves state w through KWs steps: pre-login via Re and Rc, sending a KWP login
 * packet, exchanging a token from an RF built on the credential provider through r, then reading
 * the reply with KqF and handing the result to q.
 */
namespace ruo240C
{
    internal sealed class KdG : KWC
    {
        private readonly KxE settings;

        private readonly il credentialProvider;

        protected internal KdG(KdE connection, KdU state, KxE settings, il credentialProvider) : base(connection, state)
        {
            this.settings = settings;
            this.credentialProvider = credentialProvider;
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
            RF tokenSource = new RF(credentialProvider);
            KYi response = r(settings, dik, tokenSource.t());
            w = KWs.feh;
            vaG<KsJ> tokens = new vaG<KsJ>();
            try
            {
                KqF.r(response, tokens, settings.dir);
            }
            catch (System.Exception ex)
            {
                // Any failure while KqF.r reads the reply tokens is rethrown as a tE tagged
                // "Protocol", built from UK.Io of the original exception.
                throw new tE("Protocol", UK.Io(ex));
            }
            ((KdN)response).aP();
            KzB loginResult = KqF.y(response, settings.dir);
            q(loginResult, settings);
            w = KWs.akP;
            if (!settings.din)
            {
                dik.D(null);
            }
        }

        internal override void BB()
        {
        }
    }
}
