/*
 * Holds one bool: MarkSet raises it, ClearFlag lowers it, and EnsureSet throws AbortException
 * while it is raised and returns otherwise.
 */
namespace JiraConnector
{
    internal class ControlFlag
    {
        public void MarkSet()
        {
            isSet = true;
        }

        public void EnsureSet()
        {
            if (isSet)
            {
                throw new AbortException();
            }
        }

        public void ClearFlag()
        {
            isSet = false;
        }

        private bool isSet;
    }
}
