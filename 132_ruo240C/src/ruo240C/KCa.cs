/*
 * Wraps a KCO and retries Bg once against a new endpoint when the login raises KWq. Each KCO it
 * builds gets the same callbacks, a KdH login handler and the settings, and registers this object
 * as its listener. A connection event therefore reaches the outer dd set through H, via Yl. Every
 * other call is forwarded to the current connection.
 */
namespace ruo240C
{
    internal sealed class KCa : KWx, dd
    {
        private il settings;
        private KWx connection;
        private KxE properties;
        private string connectionId;
        private tU options;
        private RG charset;
        private KCm callbacks;
        private dd listener;
        public KCa(il settings, tU options, KxE properties, string connectionId, KCm callbacks)
        {
            this.properties = properties;
            this.connectionId = connectionId;
            this.options = options;
            charset = RO.v(settings);
            this.settings = settings;
            this.callbacks = callbacks;
            KCO created = new KCO(this.options, charset, this.properties, this.connectionId);
            created.k((Uq)callbacks);
            created.I(new KdH(this.properties, this.settings, this.callbacks));
            created.S(this.settings);
            created.A(this);
            connection = created;
        }
        /// <summary>
        /// On KWq the old connection is detached from this listener and closed. Properties d, o and
        /// x are then overwritten in place from the exception's values, so the shared KxE keeps the
        /// new endpoint. A KWq from the second Bg is not caught and reaches the caller.
        /// </summary>
        public void Bg()
        {
            try
            {
                connection.Bg();
            }
            catch (KWq redirect)
            {
                ((KCO)connection).A(null);
                connection.BV();
                properties.d = redirect.j();
                properties.o = redirect.H();
                properties.x = Kdi.D(redirect.H());
                KCO created = new KCO(options, charset, properties, connectionId);
                created.k((Uq)callbacks);
                created.I(new KdH(properties, settings, callbacks));
                created.S(settings);
                created.A(this);
                connection = created;
                connection.Bg();
            }
        }
        /// <summary>
        /// Objects that are not dd are ignored, and null does not clear a listener that is already
        /// set.
        /// </summary>
        public void H(object b)
        {
            if (b is dd)
            {
                listener = (dd)b;
            }
        }
        public void Yl()
        {
            if (listener != null)
            {
                listener.Yl();
            }
        }
        public bool BR()
        {
            return connection.BR();
        }
        public void BV()
        {
            connection.BV();
        }
        public KxE BM()
        {
            return connection.BM();
        }
        public KWi BN()
        {
            return connection.BN();
        }
        public void uJ(bool b)
        {
            connection.uJ(b);
        }
        public bool BF()
        {
            return connection.BF();
        }
        public void ui(int b)
        {
            connection.ui(b);
        }
        public int Bc()
        {
            return connection.Bc();
        }
        public void Be()
        {
            connection.Be();
        }
        public void BJ()
        {
            connection.BJ();
        }
        public void Bo()
        {
            connection.Bo();
        }
        public bool Bi()
        {
            return connection.Bi();
        }
        public void uu(bool b)
        {
            connection.uu(b);
        }
        public KdE Bu()
        {
            return connection.Bu();
        }
        public void uT(int b)
        {
            connection.uT(b);
        }
        public void uB(KdE b)
        {
            connection.uB(b);
        }
    }
}
