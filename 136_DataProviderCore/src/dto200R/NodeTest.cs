/*
 * Three small node types. mBJ is an mUz over an AgR that copies itself and wraps its IU() node in
 * the AOD.s() function through Z. mBn holds a type plus an amount that is kept only for type 1.
 * mBz is an Afg carrying extra AgU columns that follow it through TI and gR.
 */
namespace dto200R {
    internal class mBJ : mUz {

        public mBJ(AgR node, mAO parent, AfI selectList) : base((AgU)node, parent, selectList) {
        }

        protected mBJ(mBJ source) : base((mUJ)source) {
        }

        protected override mUn IT() {
            var copy = new mBJ(this);

            return copy;
        }

        public override mSv he(mSv sourceValue) {

            var functionDef = AOD.s();

            var args = new AOn<AgU>();
            args.Add((AgR)IU());

            var result = sourceValue.SA(functionDef.Z(args));

            return result;

        }

        public override bool hk() {

            return true;
        }
    }

    internal partial class mBn {
        int amount = -1;
        mBn.qP type = (mBn.qP)0;

        /// <summary>
        /// amount is stored only for type (qP)1 and raised to at least 1, so 0 or -5 become 1 while
        /// 3 stays 3. For any other type, u returns -1.
        /// </summary>
        public mBn(mBn.qP type, int amount) {
            if (type == (mBn.qP)1) {
                this.amount = amount;

                if (this.amount <= 0) {
                    this.amount = 1;
                }
            }

            this.type = type;
        }

        public bool y() {
            bool result = type != (mBn.qP)0;
            return result;
        }

        public bool G() {
            bool result = (type == (mBn.qP)1);
            return result;
        }

        public int u() {
            int result = amount;
            return result;
        }
    }

    internal class mBz : Afg {
        internal static int[] RD;
        private AOn<AgU> extraColumns = new AOn<AgU>();

        public mBz(Afg source)
            : base(((PELBEDOR)source).V()) {
            gR(source);
        }

        public AOn<AgU> M() {
            AOn<AgU> result = extraColumns;
            return result;
        }

        public override object TI() {
            mBz result = new mBz(this);

            return result;
        }

        /// <summary>
        /// Copying from another mBz takes a TI() result of its extra columns, while any other
        /// source resets them to an empty list. The constructor's gR call runs after the field
        /// initializer, so it decides the final list.
        /// </summary>
        protected override void gR(PELBEDOR source) {
            base.gR(source);

            if (source is mBz) {
                extraColumns = (AOn<AgU>)((mBz)source).extraColumns.TI();
                return;
            }

            extraColumns = new AOn<AgU>();
        }

        public bool q() {
            bool result = false;
            return result;
        }
    }
}
