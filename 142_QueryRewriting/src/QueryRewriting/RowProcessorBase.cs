/*
 * Default base for row processors. Start, ObserveRow and Complete do nothing and NeedsMoreRows
 * returns true. ProducesOutput and EndsPipeline return the flags given to the constructor, and
 * subclasses must supply ProcessRow and may override the rest.
 */
namespace QueryRewriting
{
    internal abstract class RowProcessorBase : IRowProcessor
    {
        private bool producesOutput;
        private bool endsPipeline;

        public abstract void ProcessRow(ImportRecord row);
        
        /// <summary>
        /// The parameterless form sets both flags to false.
        /// </summary>
        public RowProcessorBase() : this(false, false)
        {
        }

        public RowProcessorBase(bool producesOutput, bool endsPipeline)
        {
            this.producesOutput = producesOutput;
            this.endsPipeline = endsPipeline;
        }

        public virtual void Complete(ImportRequest request)
        {
        }

        public virtual void Start(ImportRequest request)
        {
        }

        public virtual void ObserveRow(ImportRecord row)
        {
        }

        public virtual bool NeedsMoreRows()
        {
            // A processor that does not override this keeps asking for rows.
            bool result = true;
            return result;
        }

        public virtual bool ProducesOutput()
        {
            bool result = producesOutput;
            return result;
        }

        public virtual bool EndsPipeline()
        {
            bool result = endsPipeline;
            return result;
        }
    }
}
