/*
 * Groups an index with separate input and output column-definition arrays and returns columns by
 * position from either one. Bounds are checked against that array's own length. The arrays are
 * stored as given, so a null array makes its count and lookup throw NullReferenceException.
 */
namespace App.Keyed
{
    internal sealed class ParameterSet
    {
        private int index;

        private ColumnDefinition[] inputs;

        private ColumnDefinition[] outputs;

        public ParameterSet(int index, ColumnDefinition[] inputs, ColumnDefinition[] outputs)
        {
            this.inputs = inputs;
            this.outputs = outputs;
            this.index = index;
        }

        public int GetIndex()
        {
            int result = index;
            return result;
        }

        public int GetOutputCount()
        {
            int count = this.outputs.Length;
            return count;
        }

        public int GetInputCount()
        {
            int count = inputs.Length;
            return count;
        }

        /// <summary>
        /// Valid positions run from 0 to GetOutputCount() minus 1; with two outputs, position 2
        /// throws RemotingException with code 3, and its message carries the position.
        /// </summary>
        public ColumnDefinition GetOutput(int position)
        {
            ColumnDefinition column;
            if (position > -1 && position < GetOutputCount())
            {
                column = this.outputs[position];
            }
            else
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = position;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            return column;
        }

        /// <summary>
        /// Bounds are checked against the input count, not the output count, and a miss throws the
        /// same RemotingException.
        /// </summary>
        public ColumnDefinition GetInput(int position)
        {
            ColumnDefinition column;
            if (position > -1 && position < GetInputCount())
            {
                column = inputs[position];
            }
            else
            {
                int code = 3;
                string message = "The index '{0}' is out of range.";
                object[] args = new object[1];
                args[0] = position;
                throw new RemotingException(code, ErrorMessages2.FormatMessage(message, args));
            }
            return column;
        }
    }
}
