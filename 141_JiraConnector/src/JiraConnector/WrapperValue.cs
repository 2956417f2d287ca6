/*
 * Accumulator carrying a separate inner value beside its own raw value; a reset sets the inner
 * value to a cell holding 0.0 and the raw value to null.
 */
namespace JiraConnector
{
    internal class WrapperValue : AccumulatorBase
    {
        private IValue inner;

        /// <summary>
        /// Calling Reset here sets inner from construction on.
        /// </summary>
        public WrapperValue() : base(null)
        {
            Reset();
        }

        protected override void ResetState()
        {
            inner = new ValueCell(0d);
            SetRaw(null);
        }

        /// <summary>
        /// The inner value is copied as a new ValueCell of its raw value, which takes the default
        /// data type.
        /// </summary>
        protected override AccumulatorBase CloneEmpty()
        {
            WrapperValue copy = new WrapperValue();
            copy.SetRaw(RawValue());
            copy.inner = new ValueCell(inner.RawValue());
            return copy;
        }

        public IValue GetInner()
        {
            return inner;
        }

        public void SetInner(IValue value)
        {
            inner = value;
        }
    }
}
