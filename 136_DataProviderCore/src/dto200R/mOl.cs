/*
 * A composite Afc with no content of its own that groups child Afc nodes. gS forwards the
 * collector to each child in insertion order. TI builds a new mOl from each child's TI() result
 * and then applies gR from this node. gn is ignored and fc gives null.
 */
namespace dto200R {
    using System.Collections.Generic;

    internal class mOl : Afc {
        /// <summary>
        /// Kept in insertion order. C returns this list itself, so changes made through it affect
        /// this node.
        /// </summary>
        private Acm<Afc> children = new Acm<Afc>();

        public mOl() : base(null) {
        }

        public void P(Afc child) {
            children.Add(child);
        }

        public Acm<Afc> C() {
            Acm<Afc> result = children;
            return result;
        }

        public override void gn(AOn<ATn> a) {
        }

        public override AOn<ATn> fc() {
            AOn<ATn> result = null;

            return result;
        }

        public override void gS(AOA collector) {
            IEnumerator<Afc> enums = children.N();
            try {
                while (enums.MoveNext()) {
                    Afc node = enums.Current;
                    node.gS(collector);
                }
            }
            finally {
                if (enums != null) {
                    enums.Dispose();
                }
            }
        }

        public override object TI() {
            var result = new mOl();

            IEnumerator<Afc> enums = children.N();
            try {
                while (enums.MoveNext()) {
                    Afc child = enums.Current;
                    result.P((Afc)child.TI());
                }
            }
            finally {
                if (enums != null) {
                    enums.Dispose();
                }
            }

            result.gR(this);

            object r = result;
            return r;
        }
    }
}
