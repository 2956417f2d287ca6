/*
 * Holds the outer header and trailer segments of an interchange together with its groups and
 * collected errors. The single-value getters read header positions 0, 1, 2, 4, 5, 6 and 7 through
 * GetValueAt and need Header set first, while GetPrimaryValues and GetSecondaryValues return an
 * empty array when it is null. GetAcknowledgeCode bases its answer on how many groups report
 * IsEmpty.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    internal sealed class InterchangeEnvelope
    {
        internal SegmentInstance Header = null;
        internal SegmentInstance Trailer = null;
        private System.Collections.Generic.List<ValidationIssue> errors = new System.Collections.Generic.List<ValidationIssue>();
        /// <summary>
        /// The class has no add method for groups; callers add to the list GetGroups returns.
        /// </summary>
        private System.Collections.Generic.List<GroupEnvelope> groups = new System.Collections.Generic.List<GroupEnvelope>();
        public void SetHeader(SegmentInstance d)
        {
            Header = d;
        }
        public void SetTrailer(SegmentInstance d)
        {
            Trailer = d;
        }
        public bool IsEmpty()
        {
            // True only while neither header nor trailer has been set; groups and errors are not
            // considered.
            return (Header == null && Trailer == null);
        }
        public string GetSegmentId()
        {
            return Header.GetValueAt(1);
        }
        public string GetQualifier()
        {
            return Header.GetValueAt(2);
        }
        public string GetStatus()
        {
            return Header.GetValueAt(6);
        }
        public string GetCode()
        {
            return Header.GetValueAt(7);
        }
        public string GetDataValue()
        {
            return Header.GetValueAt(4);
        }
        public string[] GetPrimaryValues()
        {
            if (Header == null)
            {
                return new string[0];
            }
            // Copies every value of header element 1, calling V(i) for i below UH();
            // GetSecondaryValues does the same with element 2.
            EdiElement ret = Header.GetElement(1);
            string[] retval = new string[ret.UH()];
            for (int i = 0; i < ret.UH(); i++)
            {
                retval[i] = ret.V(i);
            }
            return retval;
        }
        public string[] GetSecondaryValues()
        {
            if (Header == null)
            {
                return new string[0];
            }
            EdiElement ret = Header.GetElement(2);
            string[] retval = new string[ret.UH()];
            for (int i = 0; i < ret.UH(); i++)
            {
                retval[i] = ret.V(i);
            }
            return retval;
        }
        public string GetAcknowledgeCode()
        {
            // CountNonEmptyGroups counts groups whose IsEmpty is true, so "0" comes back only when
            // no group holds details; with no groups both counts are 0, which also gives "0".
            // Example: 3 groups, 2 of them without details, gives 2 against 3, so "18".
            return (CountNonEmptyGroups() == this.GetGroups().Count) ? "0" : "18";
        }
        public void AddError(ValidationIssue d)
        {
            this.errors.Add(d);
        }
        public System.Collections.Generic.List<GroupEnvelope> GetGroups()
        {
            return groups;
        }
        public string GetTagName()
        {
            return Header.GetValueAt(0);
        }
        public string GetCountValue()
        {
            return Header.GetValueAt(5);
        }
        public int CountNonEmptyGroups()
        {
            int retVal = 0;
            // A group is counted when IsEmpty returns true, meaning it holds no details.
            for (int l = 0; l < groups.Count; l++)
            {
                if (groups[l].IsEmpty())
                {
                    retVal++;
                }
            }
            return retVal;
        }
    }
}
