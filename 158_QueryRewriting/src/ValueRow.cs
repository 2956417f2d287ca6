/*
 * Row writer that keeps one value: ApplyValue sets it as the row state, and CloneRow builds a new
 * row on the same value, carrying over the current state.
 */
namespace QueryRewriting
{
    internal class ValueRow : IRowWriter
    {
        private object value;
        public ValueRow(object value) : base(value) { this.value = value; }
        protected override IRowWriter CloneRow()
        {
            ValueRow row = new ValueRow(this.value);
            row.SetState(this.GetRawValue());
            return row;
        }
        protected override void ApplyValue()
        {
            SetState(value);
        }
    }
}
