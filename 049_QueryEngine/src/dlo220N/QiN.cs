/*
 * Wraps one inner component and forwards calls to it, passing the results of Cf and CU through the
 * abstract Vw and VU hooks so subclasses can transform them. Td replaces the inner component and
 * clears the cached list that Vo rebuilds lazily.
 */
namespace dlo220N {
    internal abstract class QiN : QMk {

        private QMi inner;
        private xiR<QMi> innerList;

        protected abstract QMp Vw(QMp result);

        protected abstract QMp VU(QMp result);

        protected QiN(string name, QMM context)
            : base(name, context) {
              
            }

        protected QMM b() {
            QMM current = inner;
            return current;
        }

        /// <summary>
        /// Clearing innerList makes the next Vo call rebuild it around the new component.
        /// </summary>
        public override void Td(QMi owner, QMi component) {
            inner = component;
            innerList = null;
        }

        /// <summary>
        /// Returns null while no inner component is set; otherwise it returns a one-element list,
        /// cached until Td runs again.
        /// </summary>
        public override xiR<QMi> Vo() {
            if (innerList == null) {
                if (inner != null) {
                    innerList = new xiR<QMi>();
                    innerList.Add(inner);
                }
            }

            return innerList;
        }

        public override bool Vj() {
            bool result = inner.Vj();
            return result;
        }

        public override string Vp() {
            string result = inner.Vp();
            return result;
        }

        public override void CT(QAE value) {
            inner.CT(value);
        }

        protected override QMp Cf(QMV request) {
            QMp result = Vw(inner.Cw(request));
            return result;
        }

        public override QMp CU(QMV request) {
            QMp result = VU(inner.CU(request));
            return result;
        }

        protected override xzR TM(int index, int count) {
            // Without an inner component, W(index) is used and count is ignored.
            xzR result = inner == null ? W(index) : inner.TH(index, count);
            return result;
        }
    }

}
