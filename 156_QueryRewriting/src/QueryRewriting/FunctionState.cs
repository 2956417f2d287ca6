/*
 * Holds the state of one call: several Segment fields, two RowValues collections, a finished flag
 * and two counters. Reset runs from the constructor and gives dataType "CHAR" while the other
 * Segments get W. Outside code can read only the value text, the parameter collection and the
 * finished flag.
 */
namespace QueryRewriting
{
    internal class FunctionState
    {
        private bool finished;
        private int status;
        private int position;
        private Segment functionName = new Segment();
        private Segment description = new Segment();
        private Segment dataType = new Segment();
        private Segment value = new Segment();
        private Segment message = new Segment();
        private RowValues inputs = new RowValues();
        private RowValues parameters = new RowValues();

        public FunctionState()
        {
            Reset();
        }

        private void Reset()
        {
            functionName.W();
            description.W();
            dataType.J("CHAR");
            value.W();
            message.W();
            inputs.Clear();
            parameters.Clear();
            finished = false;
            status = 0;
            position = 0;
        }

        public string GetValue()
        {
            return value.R();
        }

        public RowValues GetParameters()
        {
            return parameters;
        }

        public bool IsFinished()
        {
            return finished;
        }
    }
}
