/*
 * Groups one header segment, an optional trailer segment and a list of ValidationIssue details.
 * The getters read fixed header positions through SegmentInstance.GetValueAt, so SetHeader must
 * run before them. IsEmpty and GetFirstDetailValue look only at the details added through
 * AddDetail.
 */
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class GroupEnvelope
    {
        private SegmentInstance header = null;
        private SegmentInstance trailer = null;
        /// <summary>
        /// Details are kept in the order AddDetail received them; GetFirstDetailValue reads index 0
        /// and IsEmpty checks the count.
        /// </summary>
        private System.Collections.Generic.List<ValidationIssue> details = new System.Collections.Generic.List<ValidationIssue>();
        public string GetLeadTag()
        {
            // GetValueAt throws when the header has no element at this index; GetLeadCode reads
            // the same position.
            return header.GetValueAt(0);
        }
        public string GetSegmentId()
        {
            return header.GetValueAt(1);
        }
        public string GetLeadCode()
        {
            return header.GetValueAt(0);
        }
        public string[] GetHeaderValues()
        {
            // Copies the values of header element 1 into a new array sized by UH(), calling V(i)
            // for i from 0 up to UH() minus one.
            EdiElement ret = header.GetElement(1);
            string[] retval = new string[ret.UH()];
            for (int i = 0; i < ret.UH(); i++)
            {
                retval[i] = ret.V(i);
            }
            return retval;
        }
        public string GetFirstDetailValue()
        {
            // With no details, or when StringHelper2.Ha is true for the first detail's Text, the
            // result is "0".
            if (details.Count > 0)
            {
                string str = details[0].Text;
                if (!StringHelper2.Ha(str))
                {
                    return str;
                }
                return "0";
            }
            return "0";
        }
        public void SetHeader(SegmentInstance d)
        {
            header = d;
        }
        public void SetTrailer(SegmentInstance d)
        {
            trailer = d;
        }
        public void AddDetail(ValidationIssue d)
        {
            details.Add(d);
        }
        /// <summary>
        /// Returns the list itself, not a copy, so changes made by the caller show up in IsEmpty
        /// and GetFirstDetailValue.
        /// </summary>
        public System.Collections.Generic.List<ValidationIssue> GetDetails()
        {
            return details;
        }
        public bool IsEmpty()
        {
            return (details.Count == 0);
        }
    }
}
