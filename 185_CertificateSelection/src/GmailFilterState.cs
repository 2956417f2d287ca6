/*
 * Holds four Gmail search filter texts in separate TextAccumulator fields: raw query, message id,
 * thread id and labels. BuildGmailSearchArgs reads them through the getters.
 */
using System;

namespace CertificateSelection
{
    internal sealed class GmailFilterState : System.ICloneable
    {
        private TextAccumulator msgIdFilter = new TextAccumulator();
        private TextAccumulator rawFilter = new TextAccumulator();
        private TextAccumulator threadIdFilter = new TextAccumulator();
        private TextAccumulator labelsFilter = new TextAccumulator();
        /// <summary>
        /// Runs the same per-field step as Reset, so a new instance starts in the same state as a
        /// reset one.
        /// </summary>
        public GmailFilterState()
        {
            Reset();
        }
        public void Reset()
        {
            msgIdFilter.M();
            rawFilter.M();
            threadIdFilter.M();
            labelsFilter.M();
        }
        public string GetMsgIdFilter()
        {
            string value = msgIdFilter.G();
            return value;
        }
        public string GetRawFilter()
        {
            string value = rawFilter.G();
            return value;
        }
        public string GetThreadIdFilter()
        {
            string value = threadIdFilter.G();
            return value;
        }
        public string GetLabelsFilter()
        {
            string value = labelsFilter.G();
            return value;
        }
        /// <summary>
        /// MemberwiseClone copies field references, so the clone shares the same four
        /// TextAccumulator objects with the original.
        /// </summary>
        public object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
