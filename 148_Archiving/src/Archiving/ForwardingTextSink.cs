/*
 * Passes array writes, range writes and close requests straight to the target sink; FinishInput is
 * empty, so a finish call is not passed on to the target.
 */
namespace Archiving {
    internal class ForwardingTextSink : ICharSink
    {
        private ICharSink target;
        public void WriteCharArray(char[] buffer)
        {
            target.WriteCharArray(buffer);
        }

        public void WriteCharRange(char[] buffer, int offset, int count)
        {
            target.WriteCharRange(buffer, offset, count);
        }

        public void CloseInput()
        {
            target.CloseInput();
        }

        public void FinishInput()
        {
        }
    }
}
