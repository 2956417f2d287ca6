/*
 * Collects calls into one outgoing packet and sends it. m(query) sends a declaration built by UlV
 * and Ulb, reads the reply to its end, and keeps the value of the first code-172 token as the
 * handle. C(query) then appends a call on that handle with the query's parameter values. OT or m()
 * sends everything appended so far. Each send resets the packet, writes the header list T again
 * and sets isFirst, so the next C starts a fresh batch.
 */
using System;

namespace ruo220N {
    internal sealed class Ula : Uli {
        private ROH tdsConnection;
        private UlR packet;
        private object handle;
        private FQ context;
        private bool isFirst = true;
        private int optionFlags = 0;

        public Ula(UeD service, FQ ca, Ult conn, ROH tdsConn)
            : base(service, conn) {
            this.context = ca;
            this.tdsConnection = tdsConn;
            this.packet = UlR.B();
            // The packet always starts with the header written by Uli.m, both here and again after
            // each send.
            Uli.m(base.T, this.packet);
        }

        public override USb OT() {
            Uek p = this.G.pg(this.packet.ry(), 0, this.packet.d(), 3);
            this.packet.rr();
            Uli.m(base.T, this.packet);
            this.isFirst = true;
            USb result = new UHj(p, this.D);
            return result;
        }
        public USV m() {
            // Unlike OT, this patches every kind-2 entry in the bytes with the connection's
            // current rX() value before sending, and reads the reply through USV instead of UHj.
            Uek result = this.G.pg(Uli.C(this.packet.ry(), this.D.rX()), 0, this.packet.d(), 3);
            this.packet.rr();
            Uli.m(base.T, this.packet);
            this.isFirst = true;
            return new USV(result, this.D);
        }

        public void m(Rbt query) {
            UlV declaration = new UlV(query, this.context, this.V, this.tdsConnection.t());
            declaration.f();
            Ulb Se = new Ulb(this.tdsConnection.t(), query, UYM.B(this.V.G));
            Uli t = new UHM(this.G, 11, Se.q(declaration.i()), this.D);
            
            USb p = t.OT();
            while (p.rk()) {
            }
            p.i();
            UFj.U<UFi>(this.G.G, this.G.T, 170, p.h(), 3); 
			UFj.j(170, p.h());
			nVO<UFi> enumerator = p.h().h();
            try {
                while (enumerator.MoveNext()) {
                    UFi uFi = enumerator.Current;
                    bool flag = uFi.m == 172;
                    if (flag) {
                        this.handle = ((UOe)uFi).j;
                        break;
                    }
                }
            }
            finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            this.isFirst = true;
        }

        public void C(Rbt query) {
            // Every call after the first in a packet is preceded by a value from yu: 128 when V.k
            // is below UYa.W, 255 otherwise.
            bool flag = !this.isFirst;
            if (flag) {
                flag = this.V.k < UYa.W;
                if (flag) {
                    this.packet.yu(128);
                } else {
                    this.packet.yu(255);
                }
            }
            Uwt.h(this.packet, 65535);
            Uwt.h(this.packet, 12);
            Uwt.h(this.packet, optionFlags);
            
            UlD h = new UlD(this.handle, query, this.V);
            RMS<UOQ> lists = h.R();
			nVO<UOQ> enumerator = lists.h();
            try {
                while (enumerator.MoveNext()) {
                    UOQ item = enumerator.Current;
                    Uwt.Y(this.packet, item.G);
                    Uwt.j(this.packet, item.V);
                    UYa.s(this.packet, this.V.k, item.U);
                    UYa.U(this.packet, this.V.k, item.U, item.F);
                }
            }
            finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            this.isFirst = false;
        }
    }
}
