/*
 * Base for aggregate state: a value cell plus a row counter. Reset clears the counter and the
 * subclass state, and Clone copies the counter onto a copy built by the subclass.
 */
namespace JiraConnector
{
    internal abstract class AccumulatorBase : ValueCell
    {
        protected abstract void ResetState();

        protected abstract AccumulatorBase CloneEmpty();

        private long counter = 0L;

        protected AccumulatorBase(object value) : base(value, -99, false)
        {
        }

        public AccumulatorBase Clone()
        {
            AccumulatorBase copy = CloneEmpty();
            // CloneEmpty supplies the subclass fields, and the private counter is copied here.
            copy.counter = counter;
            return copy;
        }

        public void Reset()
        {
            counter = 0L;
            ResetState();
        }

        public void Increment()
        {
            counter++;
        }

        public long GetCounter()
        {
            return counter;
        }

        protected void ClearCounter()
        {
            counter = 0L;
        }
    }
}
