/*
 * Value cell that adds a numeric data type code to ValueBase, defaulting to -99.
 */
namespace JiraConnector
{
    internal class ValueCell : ValueBase, IValue
    {
        private int dataType;

        public ValueCell(object value) : this(value, -99, false)
        {
        }

        public ValueCell(object value, int dataType, bool flag) : base(value, flag)
        {
            this.dataType = dataType;
        }

        public override int GetDataType()
        {
            return dataType;
        }

        /// <summary>
        /// Checks through Guard.Check that the value is not null, then returns a new cell with the
        /// same raw value and the given type and flag, leaving this one unchanged.
        /// </summary>
        internal ValueCell CopyWith(int newDataType, bool flag)
        {
            Guard.Check(!IsNull(), "When copied, the value must be not null");
            return new ValueCell(RawValue(), newDataType, flag);
        }
    }
}
