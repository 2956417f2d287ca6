/*
 * Holds one closing entry read from an OFX response: ReadFrom fills one text buffer per element
 * from the reader it is given, and the getters hand the values back. Several elements have an
 * alternative name that is tried into the same buffer when the first name leaves it empty. Loan
 * aggregates read near the end can overwrite values read earlier. ReadFrom also keeps the owning
 * request; each getter that formats through that request returns "" until then, and afterwards
 * amounts go through its SO and dates through its J.
 */
namespace App.Pairs
{
    /// <summary>
    /// Represents a statement closing entry <CCCLOSING>.
    /// </summary>
    internal sealed class AccountStatement : OfxElement
    {
        internal static byte[] ImageData;

        /// <summary>
        /// Receives reader.R() at the start of ReadFrom, and GetFitId returns this buffer as is.
        /// </summary>
        private TextBuffer source = new TextBuffer();
        private TextBuffer fitId = new TextBuffer();
        private TextBuffer openDate = new TextBuffer();
        /// <summary>
        /// Each ...Text buffer is handed to request.J together with its raw date by the matching
        /// getter; ReadFrom never fills these buffers itself.
        /// </summary>
        private TextBuffer openDateText = new TextBuffer();
        private TextBuffer closeDate = new TextBuffer();
        private TextBuffer closeDateText = new TextBuffer();
        private TextBuffer nextDate = new TextBuffer();
        private TextBuffer nextDateText = new TextBuffer();
        private TextBuffer openBalance = new TextBuffer();
        private TextBuffer closeBalance = new TextBuffer();
        private TextBuffer finCharge = new TextBuffer();
        private TextBuffer paymentCredit = new TextBuffer();
        private TextBuffer purchaseAdvance = new TextBuffer();
        private TextBuffer imageRef = new TextBuffer();
        private TextBuffer imageRefType = new TextBuffer();
        private TextBuffer postStartDate = new TextBuffer();
        private TextBuffer postStartDateText = new TextBuffer();
        private TextBuffer postEndDate = new TextBuffer();
        private TextBuffer postEndDateText = new TextBuffer();
        private TextBuffer dueDate = new TextBuffer();
        private TextBuffer dueDateText = new TextBuffer();
        private TextBuffer minPayment = new TextBuffer();
        private TextBuffer debitAdjustment = new TextBuffer();
        private TextBuffer creditLimit = new TextBuffer();
        private TextBuffer loanInterest = new TextBuffer();
        private TextBuffer loanRate = new TextBuffer();
        private TextBuffer rateType = new TextBuffer();
        /// <summary>
        /// Set by ReadFrom; while it is null the formatted getters return "" instead of calling
        /// into it.
        /// </summary>
        private StatementRequestBase request = null;

        public AccountStatement()
        { }

        public void ReadFrom(OfxReader reader, StatementRequestBase owner)
        {
            request = owner;
            source.i(reader.R());
            // FITID goes through WriteElement, while every later element uses
            // WriteOptionalElement, and the calls run in the element order below.
            WriteElement(reader, "FITID", fitId);
            WriteOptionalElement(reader, "DTOPEN", openDate, false);
            WriteOptionalElement(reader, "DTCLOSE", closeDate, false);
            WriteOptionalElement(reader, "DTNEXT", nextDate, false);
            WriteOptionalElement(reader, "BALOPEN", openBalance, false);
            WriteOptionalElement(reader, "BALCLOSE", closeBalance, false);
            WriteOptionalElement(reader, "DTPOSTSTART", postStartDate, false);
            WriteOptionalElement(reader, "DTPOSTEND", postEndDate, false);
            // The image fields sit inside an IMAGEDATA aggregate, so they are read between
            // reader.oL("IMAGEDATA") and reader.oL(".."); without the aggregate both buffers are
            // set to "" explicitly.
            if (reader.G("IMAGEDATA"))
            {
                reader.oL("IMAGEDATA");
                WriteOptionalElement(reader, "IMAGEREF", imageRef, false);
                WriteOptionalElement(reader, "IMAGEREFTYPE", imageRefType, false);
                reader.oL("..");
            }
            else
            {
                imageRef.i("");
                imageRefType.i("");
            }
            WriteOptionalElement(reader, "FINCHG", finCharge, false);
            // Fallback name: if FINCHG left finCharge with length 0, TOTALFEES is read into the
            // same buffer, so an entry carrying only TOTALFEES still gives GetFinCharge a value.
            // PAYANDCREDIT/DEPANDCREDIT and PURANDADV/CHKANDDEB below follow the same pattern.
            if (GetLength(finCharge.R()) == 0)
            {
                WriteOptionalElement(reader, "TOTALFEES", finCharge, false);
            }
            WriteOptionalElement(reader, "PAYANDCREDIT", paymentCredit, false);
            if (GetLength(paymentCredit.R()) == 0)
            {
                WriteOptionalElement(reader, "DEPANDCREDIT", paymentCredit, false);
            }
            WriteOptionalElement(reader, "PURANDADV", purchaseAdvance, false);
            if (GetLength(purchaseAdvance.R()) == 0)
            {
                WriteOptionalElement(reader, "CHKANDDEB", purchaseAdvance, false);
            }
            WriteOptionalElement(reader, "DTPMTDUE", dueDate, false);
            WriteOptionalElement(reader, "MINPMTDUE", minPayment, false);
            WriteOptionalElement(reader, "DEBADJ", debitAdjustment, false);
            WriteOptionalElement(reader, "CREDITLIMIT", creditLimit, false);
            // With a LOANINT aggregate the value comes from LOANINT/LOANINTYTD and is followed by
            // reader.oL(".."); otherwise TOTALINT fills the same loanInterest buffer.
            if (reader.G("LOANINT"))
            {
                WriteOptionalElement(reader, "LOANINT/LOANINTYTD", loanInterest, false);
                reader.oL("..");
            }
            else
            {
                WriteOptionalElement(reader, "TOTALINT", loanInterest, false);
            }
            if (reader.G("LOANIRATE"))
            {
                // The RATETYPE path starts with "../", so it is written relative to the
                // LOANINTRATE path above, and these two calls must stay in this order.
                WriteOptionalElement(reader, "LOANIRATE/LOANINTRATE", loanRate, true);
                WriteOptionalElement(reader, "../RATETYPE", rateType, false);
                reader.oL("..");
            }
            if (reader.G("LOANPMT"))
            {
                // These reads target minPayment and dueDate again, after MINPMTDUE and DTPMTDUE
                // above, so a LOANPMT aggregate is read last into the same buffers that
                // GetMinPayment and GetDueDate return.
                WriteOptionalElement(reader, "LOANPMT/PMTAMT", minPayment, true);
                WriteOptionalElement(reader, "../DTPMTDUE", dueDate, true);
                reader.oL("..");
            }
        }

        public string GetFitId()
        {
            string result;
            result = source.R();
            return result;
        }

        public string GetLoanRate()
        {
            string result;
            result = loanRate.R();
            return result;
        }

        public string GetLoanRateValue()
        {
            string result;
            result = loanRate.R();
            return result;
        }

        /// <summary>
        /// Amount getters: once ReadFrom has stored the request, the raw text is passed to
        /// request.SO and its result returned; otherwise "" is returned. The amount getters below
        /// follow the same rule.
        /// </summary>
        public string GetOpenBalance()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(openBalance.R()));
            return result;
        }

        public string GetCloseBalance()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(closeBalance.R()));
            return result;
        }

        public string GetFinCharge()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(finCharge.R()));
            return result;
        }

        public string GetLoanInterest()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(loanInterest.R()));
            return result;
        }

        public string GetPaymentCredit()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(paymentCredit.R()));
            return result;
        }

        public string GetPurchaseAdvance()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(purchaseAdvance.R()));
            return result;
        }

        /// <summary>
        /// Date getters hand request.J both the companion ...Text buffer and the raw date, and they
        /// return "" when there is no request.
        /// </summary>
        public string GetOpenDate()
        {
            string result;
            result = (request == null) ? ("") : (request.J(openDateText, openDate.R()));
            return result;
        }

        public string GetCloseDate()
        {
            string result;
            result = (request == null) ? ("") : (request.J(closeDateText, closeDate.R()));
            return result;
        }

        public string GetPostStartDate()
        {
            string result;
            result = (request == null) ? ("") : (request.J(postStartDateText, postStartDate.R()));
            return result;
        }

        public string GetPostEndDate()
        {
            string result;
            result = (request == null) ? ("") : (request.J(postEndDateText, postEndDate.R()));
            return result;
        }

        public string GetMinPayment()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(minPayment.R()));
            return result;
        }

        public string GetCreditLimit()
        {
            string result;
            result = (request == null) ? ("") : (request.SO(creditLimit.R()));
            return result;
        }

        public string GetDueDate()
        {
            string result;
            result = (request == null) ? ("") : (request.J(dueDateText, dueDate.R()));
            return result;
        }
    }
}
