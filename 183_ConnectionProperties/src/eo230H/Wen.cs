/*
 * Sends DNS queries over HTTP through the base channel and hands each reply to the owner. hq
 * chooses one of three request forms from owner.u(). Form 0 sends the raw message as a body with
 * the application/dns-message type. Form 1 puts the message, encoded by ydX.K, in a dns query
 * parameter, and form 2 builds a JSON-style query from the owner's name and type. hq then passes
 * nl() to Collect, which files the data under sw() and XV() and forwards it to owner.Os with no
 * length check.
 */
using System;
using System.Collections;

namespace eo230H
{
    // This is an asynchronous channel packet for DNS/DoH messages
    // Each answer is passed on to the owner as soon as it arrives
    internal sealed class Wen : MXo, Wel {
        
        WeK owner = null;
        Wvy handler = null;
        Hashtable buffers = new Hashtable();

        bool active = false;

        public Wen(object handler, Object context, WeK owner) : base(null, context) {
            // Unlike Wee, LE(true) is called in every case.
            LE(true);

            this.owner = owner;

            // event handler if available
            if(handler is Wvy)
                this.handler = (Wvy)handler;
            
            
        }

        // queries whether packet is active (connected)
        public bool zP() {
            return active;
        }

        // sets active flag
        public void hN(bool value) {
            // ensure the control is not activated twice
            if (zP() && value == true)
                throw new oUM(104, "Control is already Active.");
            
            iz(this.owner.Pg());
            active = value;

            // reset data queues
            buffers = new Hashtable();
        }

        // request name related information
        public void hq(byte[] data)
		{
            if (data == null || data.Length == 0)
                return;

            int count = data.Length;

            // set current server address and type 
			if(this.owner.u()==0)
            {
                // Form 0 also passes the message to d and calls FJ(2); forms 1 and 2 call FJ(1).
                FZ(this.owner.J());
               d(data, 0, count);
              Pq("application/dns-message");
              lg("application/dns-message"); 
              FJ(2);
            } else if(this.owner.u()==1) {
                // The whole URL, including the encoded message after ?dns=, goes through ydX.sh
                // with '=' before FZ.
                FZ(ydX.sh(this.owner.J()+"?dns="+ydX.K(data), new char[] { '=' }));
                lg("application/dns-message"); 
                FJ(1);
            }else if(this.owner.u()==2) {
                // Form 2 ignores data and takes its parameters from owner.b() and owner.o(); a u()
                // value outside 0 to 2 sets up no request, but Collect still runs.
                String query="?name="+this.owner.b()+"&ct=application/dns-json&do=false&cd=1&type="+this.owner.o();
                FZ(this.owner.J()+query);
                FJ(1);

            }
            Collect(nl(), sw(), XV());
		}

        void Collect(byte[] data, string sname, int ip) {
            string key = sname + ":" + ip;
            ydZ buffer = null;
            if(!this.buffers.ContainsKey(key)) {
                buffer = new ydZ();
                ydv.J(this.buffers, key, buffer);
            }
            else
                buffer = (ydZ)ydv.S(this.buffers, key);

            buffer.E(data);

            // process answer via dns response object
            owner.Os(buffer.n(), sname, ip);
            // oUM thrown by t is caught and ignored, so the buffer is still handled below.
            try {
                t(false, false);    
            } catch (oUM) {
                
            }
            
            
            // Unlike Wee, J is called on the buffer after every delivery, with no length header
            // checked.
            buffer.J();
            
        }

        public override void M(int code, string message)
		{
            if(this.handler!= null)
                this.handler.aX(code,message);
		}

		public override void q(string message)
		{
		 // Reports sw() as its first argument, where Wee passes Xf().
		 if(this.handler!= null)
                this.handler.Ni(  sw(), XV(),message);
		}

		public override void y(byte[] data, string first, string second, String third, bool[] flags)
		{
		 if(this.handler!= null)
                this.handler.e( sw(), XV(),data, first, second, third, flags);
		}

        public void zs() {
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
