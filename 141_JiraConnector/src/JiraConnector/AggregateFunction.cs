/*
 * Base for the aggregate algorithms: each subclass supplies Accumulate, which folds one input
 * value into an AccumulatorBase kept in a slot of a value row. Initialize must come first,
 * recording the slot index and fetching the accumulator. ApplyValue then feeds values, and
 * ReadArgument reads the slot again and turns its accumulator into a result through GetResult. The
 * sizing methods describe the result column, either from column metadata or from SizeCalculator
 * defaults.
 */
using System;

namespace JiraConnector
{
    internal abstract class AggregateFunction
    {
        private IEvalContext context;

        private ColumnMetadata column;

        private AccumulatorBase state;

        private int position;

        private AggregateExpression owner;

        /// <summary>
        /// Always throws; subclasses call it to reject a use whose OVER clause lacks ORDER BY.
        /// </summary>
        protected static void ThrowOrderByRequired(string functionName)
        {
            throw new Exception("ORDER BY is mandated in the OVER clause for the function " + functionName + ".");
        }

        protected abstract IValue Accumulate(AccumulatorBase state, IValue value);

        protected AggregateFunction(AggregateExpression owner, ColumnMetadata column, IEvalContext context)
        {
            this.column = column;
            this.context = context;
            this.owner = owner;
        }

        public virtual void OnSetup(string name, IExpression argument, IExpression first, IExpression second)
        {
        }

        protected AggregateExpression GetOwner()
        {
            return owner;
        }

        protected IEvalContext GetContext()
        {
            return context;
        }

        protected virtual IValue GetResult(AccumulatorBase accumulator)
        {
            return accumulator;
        }

        /// <summary>
        /// Returns a fresh EmptyCounter when the row is too short to hold the slot, for example a
        /// row of 3 items with index 3; otherwise the item at the index must be an AccumulatorBase
        /// or the cast throws. The restart flag is not used here.
        /// </summary>
        protected virtual AccumulatorBase GetStateForRow(IValueRow row, int index, bool restart)
        {
            return row.Count <= index ? new EmptyCounter(null) : (AccumulatorBase)row.GetAt(index);
        }

        /// <summary>
        /// A null value leaves the state untouched and returns it; a value whose IsNull is true is
        /// also skipped while SkipsNulls returns true, which is the default. Anything else goes to
        /// Accumulate.
        /// </summary>
        public IValue ApplyValue(IValue value)
        {
            if (value != null && (!value.IsNull() || !SkipsNulls()))
            {
                return Accumulate(state, value);
            }

            return state;
        }

        public IValue ReadArgument(IValueRow row)
        {
            AccumulatorBase accumulator = (AccumulatorBase)row.GetAt(position);
            return GetResult(accumulator);
        }

        /// <summary>
        /// Returns -99 when there is no column metadata.
        /// </summary>
        public virtual int GetPosition()
        {
            return column == null ? -99 : column.GetSize();
        }

        /// <summary>
        /// With no column or with useDefault true the SizeCalculator default for the size is used,
        /// otherwise a value read from the column metadata; ComputeScale and ComputePrecision
        /// follow the same rule.
        /// </summary>
        public virtual int ComputeWidth(int size, bool useDefault)
        {
            return column == null || useDefault ? SizeCalculator.GetWidth(size) : column.GetScale();
        }

        public virtual int ComputeScale(int size, bool useDefault)
        {
            return column == null || useDefault ? SizeCalculator.GetScale(size) : column.GetFlags();
        }

        public virtual int ComputePrecision(int size, int width, bool useDefault)
        {
            return column == null || useDefault ? SizeCalculator.GetPrecision(size, width) : column.GetMaxLength();
        }

        public void Initialize(IValueRow row, int index, bool restart)
        {
            position = index;
            state = GetStateForRow(row, index, restart);
        }

        public virtual bool SkipsNulls()
        {
            return true;
        }

        public virtual bool IsDistinct()
        {
            return false;
        }

        public virtual bool IsEmpty()
        {
            return false;
        }
    }
}
