/*
 * Holds read progress in three Segments, a completion flag and two counters. The constructor's
 * Reset starts dataType at "CHAR" and the counters at zero. Only the output text and the flag are
 * exposed.
 */
namespace QueryRewriting
{
    internal class ReadState
    {
        private bool completed;
        private int rowCount;
        private int offset;
        private Segment output = new Segment();
        private Segment buffer = new Segment();
        private Segment dataType = new Segment();

        public ReadState()
        {
            Reset();
        }

        private void Reset()
        {
            output.W();
            buffer.W();
            dataType.J("CHAR");
            completed = false;
            rowCount = 0;
            offset = 0;
        }

        public string GetOutput()
        {
            return output.R();
        }

        public bool IsCompleted()
        {
            return completed;
        }
    }
}
