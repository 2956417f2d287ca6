/*
 * JMR query node carrying an enabled flag, an extended flag and its own column list, all carried
 * over when copied.
 */
namespace rxo220u
{
    internal class cnn : JMR
    {
        private bool disabled;
        private bool extended;
        /// <summary>
        /// Copying from another cnn keeps its flags; from a plain JMR it starts enabled and not
        /// extended.
        /// </summary>
        public cnn(JMR source) : this(source, source is cnn ? ((cnn)source).l() : true, source is cnn ? ((cnn)source).extended : false)
        {
        }
        private Jhp<JhX> columns = new Jhp<JhX>();
        public cnn(JMR source, bool enabled, bool extended) : base(((JXk)source).d())
        {
            disabled = !enabled;
            this.extended = extended;
            eW(source);
        }
        public Jhp<JhX> m()
        {
            var result = columns;
            return result;
        }
        public override object oQ()
        {
            cnn copy = new cnn(this);
            var result = copy;
            return result;
        }
        /// <summary>
        /// Replaces the column list on every eW: an oQ copy when the source is another cnn,
        /// otherwise a new empty list.
        /// </summary>
        protected override void eW(JXk source)
        {
            base.eW(source);
            bool isSame = source is cnn;
            if (isSame)
            {
                columns = (Jhp<JhX>)((cnn)source).columns.oQ();
            }
            else
            {
                columns = new Jhp<JhX>();
            }
        }
        public bool l()
        {
            bool result = !disabled;
            return result;
        }
        public bool w()
        {
            var result = extended;
            return result;
        }
    }
}
