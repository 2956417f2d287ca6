/*
 * Groups 19 string fields of a credit card transaction into two sections, split at
 * resultStartIndex: indices 0 to 6 are the input part and 7 to 18 the result part. BuildXml writes
 * the sections as CreditCardTxnInputInfo and CreditCardTxnResultInfo inside the group's element
 * and checks required fields on the way. ParseResponse does the reverse, filling each field from
 * the child element with its display name under the matching section. SetValue feeds ParseResponse
 * by wrapping text in a CreditCardTxnInfo root. Both methods rely on the Fields order set in the
 * constructor.
 */
using System;

namespace QbXmlRequests
{
    internal sealed class CreditCardTxnInfo : FieldGroup
    {
        internal CreditCardTxnInfo(object owner, string prefix, string name, int mode, int category, int flags) : base(owner, prefix, name, mode, category, flags)
        {
            this.creditCardNumber = new StringField(owner, "", "CreditCardNumber", "CreditCardNumber", 0, 2, 2, 0);
            this.expirationMonth = new StringField(owner, "", "ExpirationMonth", "ExpirationMonth", 0, 2, 2, 0);
            this.expirationYear = new StringField(owner, "", "ExpirationYear", "ExpirationYear", 0, 2, 2, 0);
            this.nameOnCard = new StringField(owner, "", "NameOnCard", "NameOnCard", 0, 2, 2, 0);
            this.creditCardAddress = new StringField(owner, "", "CreditCardAddress", "CreditCardAddress", 1, 2, 2, 0);
            this.creditCardPostalCode = new StringField(owner, "", "CreditCardPostalCode", "CreditCardPostalCode", 0, 2, 2, 0);
            this.commercialCardCode = new StringField(owner, "", "CommercialCardCode", "CommercialCardCode", 1, 2, 2, 0);
            this.resultCode = new StringField(owner, "", "ResultCode", "ResultCode", 0, 2, 2, 0);
            this.resultMessage = new StringField(owner, "", "ResultMessage", "ResultMessage", 0, 2, 2, 0);
            this.creditCardTransId = new StringField(owner, "", "CreditCardTransID", "CreditCardTransID", 0, 2, 2, 0);
            this.merchantAccountNumber = new StringField(owner, "", "MerchantAccountNumber", "MerchantAccountNumber", 0, 2, 2, 0);
            this.authorizationCode = new StringField(owner, "", "AuthorizationCode", "AuthorizationCode", 0, 2, 2, 0);
            this.avsStreet = new StringField(owner, "", "AVSStreet", "AVSStreet", 0, 2, 2, 0);
            this.avsZip = new StringField(owner, "", "AVSZip", "AVSZip", 0, 2, 2, 0);
            this.reconBatchId = new StringField(owner, "", "ReconBatchID", "ReconBatchID", 0, 2, 2, 0);
            this.paymentGroupingCode = new StringField(owner, "", "PaymentGroupingCode", "PaymentGroupingCode", 0, 2, 2, 0);
            this.paymentStatus = new StringField(owner, "", "PaymentStatus", "PaymentStatus", 0, 2, 2, 0);
            this.txnAuthorizationTime = new StringField(owner, "", "TxnAuthorizationTime", "TxnAuthorizationTime", 0, 2, 2, 0);
            this.txnAuthorizationStamp = new StringField(owner, "", "TxnAuthorizationStamp", "TxnAuthorizationStamp", 0, 2, 2, 0);
            base.Fields = new RequestField[19];
            base.Fields[0] = this.creditCardNumber;
            base.Fields[1] = this.expirationMonth;
            base.Fields[2] = this.expirationYear;
            base.Fields[3] = this.nameOnCard;
            base.Fields[4] = this.creditCardAddress;
            base.Fields[5] = this.creditCardPostalCode;
            base.Fields[6] = this.commercialCardCode;
            // Set between the two groups of assignments so that it equals the index of the first
            // result field. Inserting a field before it means this value must move too.
            this.resultStartIndex = 7;
            base.Fields[7] = this.resultCode;
            base.Fields[8] = this.resultMessage;
            base.Fields[9] = this.creditCardTransId;
            base.Fields[10] = this.merchantAccountNumber;
            base.Fields[11] = this.authorizationCode;
            base.Fields[12] = this.avsStreet;
            base.Fields[13] = this.avsZip;
            base.Fields[14] = this.reconBatchId;
            base.Fields[15] = this.paymentGroupingCode;
            base.Fields[16] = this.paymentStatus;
            base.Fields[17] = this.txnAuthorizationTime;
            base.Fields[18] = this.txnAuthorizationStamp;
            // Must equal the number of filled slots, because BuildXml and ParseResponse loop up to
            // it.
            this.FieldCount = 19;
            this.SetMinVersion("4.1");
            this.MarkValidated();
        }
        internal override string BuildXml()
        {
            TextBuffer buffer = new TextBuffer();
            buffer.En("<" + this.GetDisplayName() + ">");
            buffer.En("<CreditCardTxnInputInfo>");
            // The input section is opened before the loop and switched to the result section when
            // j reaches resultStartIndex. With 19 fields the switch happens once, at j = 7, and
            // the result section is closed after the loop.
            for (int j = 0; j < this.FieldCount; j++)
            {
                if (j == this.resultStartIndex)
                {
                    buffer.En("</CreditCardTxnInputInfo>");
                    buffer.En("<CreditCardTxnResultInfo>");
                }
                // An empty field whose requirement, resolved for the current context, is 0 stops
                // the build with error 201. Any other empty field is simply left out.
                if (!base.Fields[j].HasAnyValue() && base.Fields[j].ResolveRequirement(this.currentContext) == 0)
                {
                    throw new QbRequestException(201, "Required property '" + base.Fields[j].GetRequestName() + "' missing.");
                }
                if (base.Fields[j].HasAnyValue())
                {
                    buffer.En(base.Fields[j].BuildXml());
                }
            }
            buffer.En("</CreditCardTxnResultInfo>");
            buffer.En("</" + this.GetDisplayName() + ">");
            return buffer.k();
        }
        internal override void SetValue(string text)
        {
            // The added CreditCardTxnInfo root lets the absolute paths in ParseResponse match text
            // that holds only the inner sections.
            this.ParseResponse("<CreditCardTxnInfo>" + text + "</CreditCardTxnInfo>");
            this.SetDefaultSet(false);
        }
        public void ParseResponse(string text)
        {
            // Null or empty text clears every field to "" instead of parsing.
            if (text == null || text.Length == 0)
            {
                for (int k = 0; k < this.FieldCount; k++)
                {
                    base.Fields[k].SetValue("");
                }
            }
            else
            {
                XmlMessageParser parser = new XmlMessageParser();
                parser.G();
                // Any exception thrown while parsing is replaced by error 901.
                try
                {
                    parser.UU(true);
                    parser.UI(text);
                }
                catch (Exception)
                {
                    throw new QbRequestException(901, "Unable to parse CreditCardTxnInfo. (Invalid XML)");
                }
                // A missing section node is not an error; every field in that section is then set
                // to "".
                XmlNode inputNode = parser.Ub("/CreditCardTxnInfo/CreditCardTxnInputInfo");
                for (int i = 0; i < this.resultStartIndex; i++)
                {
                    XmlNode child = null;
                    if (inputNode != null)
                    {
                        child = inputNode.p(base.Fields[i].GetDisplayName());
                    }
                    // Fields are matched by display name. A field whose child element is absent is
                    // reset to "", so no value from an earlier parse survives.
                    if (child != null)
                    {
                        base.Fields[i].SetValue(child.p());
                    }
                    else
                    {
                        base.Fields[i].SetValue("");
                    }
                }
                XmlNode resultNode = parser.Ub("/CreditCardTxnInfo/CreditCardTxnResultInfo");
                // This loop starts where the input loop stopped, so together the two loops visit
                // each of the FieldCount fields once.
                for (int i = this.resultStartIndex; i < this.FieldCount; i++)
                {
                    XmlNode child = null;
                    if (resultNode != null)
                    {
                        child = resultNode.p(base.Fields[i].GetDisplayName());
                    }
                    if (child != null)
                    {
                        base.Fields[i].SetValue(child.p());
                    }
                    else
                    {
                        base.Fields[i].SetValue("");
                    }
                }
            }
        }
        private StringField creditCardNumber;
        private StringField expirationMonth;
        private StringField expirationYear;
        private StringField nameOnCard;
        private StringField creditCardAddress;
        private StringField creditCardPostalCode;
        private StringField commercialCardCode;
        private StringField resultCode;
        private StringField resultMessage;
        private StringField creditCardTransId;
        private StringField merchantAccountNumber;
        private StringField authorizationCode;
        private StringField avsStreet;
        private StringField avsZip;
        private StringField reconBatchId;
        private StringField paymentGroupingCode;
        private StringField paymentStatus;
        private StringField txnAuthorizationTime;
        private StringField txnAuthorizationStamp;
        /// <summary>
        /// Index into Fields of the first result field. It is 0 until the constructor sets it to 7.
        /// </summary>
        private int resultStartIndex = 0;
    }
}
