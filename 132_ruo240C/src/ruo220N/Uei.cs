/*
 * Buffers received packets between the network side and the readers. Raw bytes enter through gM
 * and go either to the Uln tunnel or straight to the Uea assembler, which hands completed packets
 * back through Fu into a queue. f takes them out, waiting until one arrives, the timeout passes,
 * or the connection no longer reports OF(). Y replaces both the assembler and the queue, while P
 * replaces only the queue.
 */
using System.IO;

namespace ruo220N {
    internal sealed class Uei : Uec, Uep {
        private Uea assembler;
        private SimpleQueue<USa> queue;
        private int packetSize;
        private long cancelValue;
        private Uln tunnel;
        private UeD owner;
        private UHg connection;
        private object syncRoot = new object();
        /// <summary>
        /// Wait limit used in f; the constructor sets it from a value in seconds.
        /// </summary>
        private int timeoutMillis = 60000;
        /// <summary>
        /// Fu holds producers back while more than this many packets are queued.
        /// </summary>
        private int maxQueued = 100;

        public Uei(int size, int timeoutSeconds, int queueLimit, UHg link) {
            this.packetSize = size;
            this.timeoutMillis = timeoutSeconds * 1000;
            this.maxQueued = queueLimit;
            this.connection = link;
            this.Y();
        }
        public void G(UeD sender, long value) {
            this.owner = sender;
            this.cancelValue = value;
        }
        public void K(Uln link) {
            this.tunnel = link;
            // Passes the assembler to the tunnel's yc; from then on gM routes bytes to the tunnel
            // instead.
            link.yc(this.assembler);
        }
        public void Y() {
            this.assembler = new Uea(this, this.packetSize);
            this.queue = new SimpleQueue<USa>();
        }
        public void P() {
            this.queue = new SimpleQueue<USa>();
        }
        public USa f() {
            lock (this.syncRoot) {
                long now = nVn.a();

                // A timeout of 0 becomes int.MaxValue, so 0 means waiting for roughly 24.8 days.
                if (this.timeoutMillis == 0) {
                    this.timeoutMillis = int.MaxValue;
                }
                long deadline = now + this.timeoutMillis;
                // Polls with Sc.ku on syncRoot in steps of 20. The deadline is a long, so now plus
                // int.MaxValue does not overflow.
                while (this.queue.m() <= 0 && now < deadline && this.connection.OF()) {
                    Sc.ku(this.syncRoot, 20);
                    now = nVn.a();
                }
            }
            if (this.queue.m() <= 0) {
                // On an empty queue, a cancel is first sent through the owner when cancelValue is
                // at least UYa.k; the exception then tells a timeout apart from a lost connection.
                if (this.cancelValue >= UYa.k) {
                    this.owner.FA(this.cancelValue);
                }
                if (this.connection.OF()) {
                    throw new IOException("Timeout when wait response.");
                }
                throw new IOException("Invalid socket.");
            }
            lock (this.syncRoot) {
                return this.queue.C();
            }
        }
        public bool gM(byte[] data, int offset, int count) {
            if (this.tunnel != null) {
                this.tunnel.gk(data, offset, count);
            }
            else {
                this.assembler.gF(data, offset, count);
            }
            return true;
        }

        public void Fu(USa packet) {
            lock (this.syncRoot) {
                // Holds the producer in steps of 20 through nDb.h while the queue is over
                // maxQueued, then enqueues and calls Sc.jt on the same lock object that f waits
                // on.
                while (this.queue.m() > this.maxQueued) {
                    nDb.h(this.syncRoot, 20);
                }
                this.queue.m(packet);
                Sc.jt(this.syncRoot);
            }
        }
        public void a() {
            if (this.assembler != null) {
                this.assembler.P();
            }
        }
    }
}
