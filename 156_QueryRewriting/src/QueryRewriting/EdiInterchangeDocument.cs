using System;
using System.Collections.Generic;


namespace QueryRewriting
{

    /// <summary>
    /// Encapsulates the data about an interchange group that may span multiple function groups and transactions.
    /// </summary>
    internal sealed class EdiInterchangeDocument
    {
        /// <summary>
        /// gets the list of transactions
        /// </summary>
        /// <returns></returns>
        public List<InterchangeEnvelope> GetGroups()
        {
            return envelopes;
        }

        /// <summary>
        /// gets the function group control number
        /// </summary>
        /// <returns></returns>
        public string GetSenderIdQualifier()
        {
            if (source != null && source.GetElementCount() > 12)
            {
                return source.GetValueAt(12);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// gets the function group creation date
        /// </summary>
        /// <returns></returns>
        public string GetReceiverIdQualifier()
        {
            if (source != null && source.GetElementCount() > 8)
            {
                return source.GetValueAt(8);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// gets the function group creation time
        /// </summary>
        /// <returns></returns>
        public string GetControlVersion()
        {
            if (source != null && source.GetElementCount() > 9)
            {
                return source.GetValueAt(9);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// gets the interchange sender ID
        /// </summary>
        /// <returns></returns>
        public string GetReceiverId()
        {
            return source.GetValueAt(5);
        }

        /// <summary>
        /// gets the funciton group sender
        /// </summary>
        /// <returns></returns>
        public string GetSenderId()
        {
            return source.GetValueAt(7);
        }

        /// <summary>
        /// gets the function group standards version
        /// </summary>
        /// <returns></returns>
        public string GetDateCode()
        {
            return source.GetValueAt(10);
        }

        /// <summary>
        /// gets the function group date stamp
        /// </summary>
        /// <returns></returns>
        public string GetControlStandard()
        {
            return source.GetValueAt(11);
        }

        /// <summary>
        /// gets the interchange date stamp
        /// </summary>
        /// <returns></returns>
        public string GetAckRequested()
        {
            return source.GetValueAt(14);
        }

        /// <summary>
        /// gets the interchange receiver list
        /// </summary>
        /// <returns></returns>
        public string[] GetHeaderFields()
        {
            return GetComponents(0);
        }

        /// <summary>
        /// gets the interchange sender list
        /// </summary>
        /// <returns></returns>
        public string[] GetBodyFields()
        {
            return GetComponents(1);
        }

        /// <summary>
        /// gets the interchange sender ID qualifier
        /// </summary>
        /// <returns></returns>
        public string[] GetTrailerFields()
        {
            return GetComponents(2);
        }

        /// <summary>
        /// gets the interchange control number
        /// </summary>
        /// <returns></returns>
        public string GetControlNumber()
        {
            if (source == null)
            {
                return "";
            }
            return source.GetValueAt(4);
        }

        /// <summary>
        /// gets the components of the element at the supplied index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string[] GetComponents(int index)
        {
            if (source == null)
            {
                return new string[] { };
            }

            EdiElement element = source.GetElement(index);
            string[] result = new string[element.UH()];
            for (int i = 0; i < element.UH(); i++)
            {
                result[i] = element.V(i);
            }

            return result;
        }

        /// <summary>
        /// gets the version number of the ANSI implementation of the acknowledgement document from
        /// the list of transactions in this function group
        /// </summary>
        /// <returns></returns>
        public String GetAckStatus()
        {
            if (interchangeErrors.Count == 0)
            {
                return "0";
            }
            else
            {
                return "18";
            }
        }

        public ValidationIssue GetFirstError()
        {
            if (allErrors.Count == 0)
            {
                return null;
            }
            else
            {
                return allErrors[0];
            }
        }

        /// <summary>
        /// gets the data element 723 component for specifying a specific version/release/industry
        /// version number.
        /// </summary>
        /// <returns></returns>
        public string GetFirstErrorCode()
        {
            for (int i = 0; i < interchangeErrors.Count; i++)
            {
                ValidationIssue node = interchangeErrors[i];

                if (node.ElementRef.Length != 3 || node.ElementRef.Equals("000"))
                {
                    continue;
                }
                else
                {
                    return node.ElementRef;
                }
            }

            return "000";
        }

        public void SetSource(SegmentInstance fg_node)
        {
            source = fg_node;
        }

        public void SetTarget(SegmentInstance gs_node)
        {
            target = gs_node;
        }

        public void AddGroupData(SegmentInstance isa_node)
        {
            this.AddEnvelope().SetHeader(isa_node);
        }

        public void AddMessageData(SegmentInstance ps_node)
        {
            this.GetLastEnvelope().SetTrailer(ps_node);
        }

        public void AddTransactionData(SegmentInstance gs_node)
        {
            AddGroup().SetHeader(gs_node);
        }

        public void AddDetailData(SegmentInstance st_node)
        {
            GetLastGroup().SetTrailer(st_node);
        }

        public void AddError(ValidationIssue errCode)
        {
            //apply error codes to UCM element received in a -997 or TA1
            if (envelopes.Count == 0)
            {
                interchangeErrors.Add(errCode);

            }// next apply error codes to the first UCS segment group that has zero error conditions
            else if (this.GetLastEnvelope().GetGroups().Count == 0)
            {
                this.GetLastEnvelope().AddError(errCode);

            }
            else
            {
                GetLastGroup().AddDetail(errCode);
            }// end if-else

            allErrors.Add(errCode);
        }

        /// <summary>
        /// gets the last transaction group in the stack
        /// </summary>
        /// <returns></returns>
        private InterchangeEnvelope GetLastEnvelope()
        {

            if (envelopes.Count == 0)
            {
                return this.AddEnvelope();
            }
            else
            {
                return envelopes[envelopes.Count - 1];
            }

        }

        private InterchangeEnvelope AddEnvelope()
        {
            InterchangeEnvelope transGrp = new InterchangeEnvelope();
            envelopes.Add(transGrp);
            InterchangeEnvelope result = envelopes[envelopes.Count - 1];

            return result;

        }

        /// <summary>
        /// gets the lastaUCS segment group inside the last UCM segmetn group in theC stack
        /// </summary>
        /// <returns></returns>
        private GroupEnvelope GetLastGroup()
        {
            List<GroupEnvelope> aCheck = this.GetLastEnvelope().GetGroups();

            GroupEnvelope result;

            if (aCheck.Count == 0)
            {
                result = null;
            }
            else
            {
                result = aCheck[aCheck.Count - 1];
            }

            return result;
        }

        private GroupEnvelope AddGroup()
        {
            List<GroupEnvelope> aCheck = this.GetLastEnvelope().GetGroups();

            GroupEnvelope result = new GroupEnvelope();
            aCheck.Add(result);
            GroupEnvelope aTransSetReceiver = aCheck[aCheck.Count - 1];

            return aTransSetReceiver;
        }

        private SegmentInstance source = null;
        private SegmentInstance target = null;
        private List<InterchangeEnvelope> envelopes = new List<InterchangeEnvelope>();
        private List<ValidationIssue> interchangeErrors = new List<ValidationIssue>();
        private List<ValidationIssue> allErrors = new List<ValidationIssue>();
    }

}
