/*
 * Sends packets through the base channel and collects replies for the owner. hq puts a two-byte
 * header from ydX.sF in front of each packet. It then makes the base session use the owner's
 * current db and id, restarting the session through SetActive when they differ, before handing the
 * bytes to ON. Incoming chunks arrive in Lk and are appended to a buffer kept per db:id key, and
 * the first two bytes of that buffer give the expected length. hN marks the channel active and, on
 * every call, drops any partly collected data.
 */
using System;
using System.Collections;

namespace eo230H
{
	// This is an asynchronous channel packet for database drivers
	// Received data is buffered until a complete length-prefixed message has arrived
	internal sealed class Wee : MXM, Wel
	{
        WeK owner = null;
        Wvy handler = null;
        Hashtable buffers = new Hashtable();

        bool active = false;

		public Wee(object handler, Object context, WeK owner)
            : base((object)null, context) {
            this.owner = owner;
            
            // A handler of any other type is dropped, and M, q and y then do nothing.
            if(handler is Wvy)
                this.handler = (Wvy)handler;

            // LE(true) is called only when owner.x() returns 2.
            if (this.owner.x() == 2)
                LE(true);
        }


		public bool zP()
		{
            return active;
		}

		public void hN(bool value)
		{
            // ensure the control is not activated twice
            if (zP() && value)
                throw new oUM(104, "Control is already Active.");
            
            // iz is set from owner.Pg() on every call, whether activating or deactivating.
            iz(this.owner.Pg());
            active = value;
            buffers = new Hashtable();
		}

		public void hq(byte[] data)
		{
            if (data == null || data.Length == 0)
                return;

            int count = data.Length;
            string db = this.owner.vK();
            int id = this.owner.nv();

            // prefix the data with its length
            byte[] header = ydX.sF(count, 2);
            data = ydX.sz(header, data);
            // count now includes the two header bytes, so ON receives the header plus the payload.
            count += 2;
           
            XF(0);
           
            // need to open same db/id for this packet
           
            if (sk())
            {
                // switch to the packet's db/id during an active session
                if (!(sw().Equals(db) && XV() == id) )
                {
                    // The session is cycled off and on so that the new db and id take effect.
                    SetActive(false);
                    Xa(db);
                    fA(id);
                    SetActive(true);
                }
                
            }
           else
            {
               // With no session yet, Xg and XL are taken from the owner before db and id are set
               // and the session is started.
               Xg(this.owner.vf());
               XL(this.owner.vH());
               Xa(db);
               fA(id);
               SetActive(true);
            }
           ON(data, 0, count);
		}

        private void SetActive(bool value) {
            // Xj runs while iz is 60, and iz is then set back to the owner's Pg value.
            iz(60);
            this.Xj(value);
            iz(this.owner.Pg());
        }

        private void Collect(byte[] data, string db, int id)
        {
            string key = db + ":" + id;
            ydZ buffer = null;
            if(!this.buffers.ContainsKey(key)) {
                buffer = new ydZ();
                ydv.J(this.buffers, key, buffer);
            }
           else
                buffer = (ydZ)ydv.S(this.buffers, key);

            buffer.E(data);
            // The expected length is read by ydX.o from the first two bytes of the collected data.
            int length = ydX.o(buffer.n(), 0, 2);
            
            if (buffer.R() >= length)
            {   
                // wR(2) passes the data after the two header bytes, and buffer.n is then called
                // with 0 and the header plus payload size.
                this.owner.Os(buffer.wR(2), db, id);
                
                buffer.n(0, length + 2);
                // oUM thrown by t is caught and ignored, so the delivery above still stands.
                try {
                    t(false, false);
                } catch (oUM) {
                }
            }
		}

		public override void Lk(byte[] data, bool last)
		{
            // Chunks are filed under the session's current db and id, read through sw() and XV().
            this.Collect(data, sw(), XV());
		}

		public override void M(int code, string message)
		{
            if (this.handler != null)
                this.handler.aX(code, message);
		}

		public override void q(string message)
		{
            if (this.handler != null)
                this.handler.Ni(Xf(), XV(), message);
		}

		public override void y(byte[] data, string first, string second, String third, bool[] flags)
		{
            if (this.handler != null)
                this.handler.e(sw(), XV(), data, first, second, third, flags);
		}

		public void zs()
		{
			base.W();
		}

		public void zh()
		{
            base.Pj();
		}

        public void zr()
		{
             base.Pc();
		}

	}
}
