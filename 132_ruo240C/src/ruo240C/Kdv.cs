/*
 * Runs the login with no extra authentication exchange: pre-login, an optional login packet, then
 * r with a null token, after which the KqF result goes to q and the state reaches KWs.akP.
 */
namespace ruo240C
{
    internal sealed class Kdv : KWC
    {
        private readonly KxE settings;

        public Kdv(KdE connection, KdU state, KxE settings) : base(connection, state)
        {
            this.settings = settings;
        }

        internal override void BT()
        {
            w = KWs.akS;
            KWB preLogin = Re(dik, settings.din);
            Rc(preLogin, settings);
            w = KWs.xpJ;
            // The KWP login packet is built and sent only when settings.s is false; r runs either
            // way.
            if (!settings.s)
            {
                KWF loginPacket = new KWP(dik, settings);
                D(loginPacket);
                dik.D(loginPacket);
                if (settings.din)
                {
                    d.f(loginPacket);
                }
            }
            w = KWs.lAz;
            KYi response = r(settings, dik, null);
            KzB loginResult = KqF.y(response, settings.dir);
            q(loginResult, settings);
            w = KWs.akP;
            // dik.D(null) runs only after q, and only when settings.din is false.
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
