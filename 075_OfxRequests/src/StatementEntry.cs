/*
 * Holds one credit card closing entry read from a response. ReadFrom must run first: it keeps the
 * owning OfxSession and reads FITID, dates, balances and totals from the reader, falling back to
 * other tags for three of the totals and using loan aggregates when present. The getters pass the
 * stored raw values to the session's FormatAmount or FormatDateText and return "" until ReadFrom
 * has set the session. The two interest rate getters return the raw value without that check.
 */
namespace OfxRequests
{
    /// <summary>
    /// Closing statement details of a credit card account.
    /// </summary>

    internal sealed class StatementEntry : OfxElementBase
    {
        private TextBuffer elementTag = new TextBuffer();
        private TextBuffer fitId = new TextBuffer();
        private TextBuffer openDate = new TextBuffer();
        private TextBuffer openDateText = new TextBuffer();
        private TextBuffer closeDate = new TextBuffer();
        private TextBuffer closeDateText = new TextBuffer();
        private TextBuffer nextDate = new TextBuffer();
        private TextBuffer nextDateText = new TextBuffer();
        private TextBuffer openBalance = new TextBuffer();
        private TextBuffer closeBalance = new TextBuffer();
        private TextBuffer financeCharges = new TextBuffer();
        private TextBuffer paymentsAndCredits = new TextBuffer();
        private TextBuffer purchasesAndAdvances = new TextBuffer();
        private TextBuffer imageReference = new TextBuffer();
        private TextBuffer imageReferenceType = new TextBuffer();
        private TextBuffer postStartDate = new TextBuffer();
        private TextBuffer postStartDateText = new TextBuffer();
        private TextBuffer postEndDate = new TextBuffer();
        private TextBuffer postEndDateText = new TextBuffer();
        private TextBuffer paymentDueDate = new TextBuffer();
        private TextBuffer paymentDueDateText = new TextBuffer();
        private TextBuffer minPaymentDue = new TextBuffer();
        private TextBuffer debitAdjustments = new TextBuffer();
        private TextBuffer creditLimit = new TextBuffer();
        private TextBuffer loanInterestYtd = new TextBuffer();
        private TextBuffer loanInterestRate = new TextBuffer();
        private TextBuffer rateType = new TextBuffer();
        /// <summary>
        /// Set only by ReadFrom; every formatting getter checks it and returns "" while it is null.
        /// </summary>
        OfxSession session = null;

        public StatementEntry()
            : base()
        {
        }// constructor StatementEntry

        public void ReadFrom(OfxReader reader, OfxSession owner)
        {
            // The session is stored before any read so the getters can format the values
            // afterwards.
            session = owner;
            elementTag.N(reader.o());
            ReadRequiredField(reader, "FITID", fitId);
            ReadField(reader, "DTOPEN", openDate, false);
            ReadField(reader, "DTCLOSE", closeDate, false);
            ReadField(reader, "DTNEXT", nextDate, false);
            ReadField(reader, "BALOPEN", openBalance, false);
            ReadField(reader, "BALCLOSE", closeBalance, false);
            ReadField(reader, "DTPOSTSTART", postStartDate, false);
            ReadField(reader, "DTPOSTEND", postEndDate, false);
            // With IMAGEDATA, reader.l is called on it before IMAGEREF and IMAGEREFTYPE are read
            // and on ".." afterwards; without it, both buffers are set to "".
            bool skip = !reader.P("IMAGEDATA");
            if (!skip) {
                reader.l("IMAGEDATA");
                ReadField(reader, "IMAGEREF", imageReference, false);
                ReadField(reader, "IMAGEREFTYPE", imageReferenceType, false);
                reader.l("..");
            } else {
                imageReference.N("");
                imageReferenceType.N("");
            } 
            // FINCHG is read first and TOTALFEES only when GetLength of the result is 0, so a
            // present FINCHG wins. PAYANDCREDIT before DEPANDCREDIT and PURANDADV before CHKANDDEB
            // below follow the same rule.
            ReadField(reader, "FINCHG", financeCharges, false);
            skip = !(GetLength(financeCharges.v()) == 0);
            if (!skip) {
                ReadField(reader, "TOTALFEES", financeCharges, false);
            } 
            ReadField(reader, "PAYANDCREDIT", paymentsAndCredits, false);
            skip = !(GetLength(paymentsAndCredits.v()) == 0);
            if (!skip) {
                ReadField(reader, "DEPANDCREDIT", paymentsAndCredits, false);
            } 
            ReadField(reader, "PURANDADV", purchasesAndAdvances, false);
            skip = !(GetLength(purchasesAndAdvances.v()) == 0);
            if (!skip) {
                ReadField(reader, "CHKANDDEB", purchasesAndAdvances, false);
            } 
            ReadField(reader, "DTPMTDUE", paymentDueDate, false);
            ReadField(reader, "MINPMTDUE", minPaymentDue, false);
            ReadField(reader, "DEBADJ", debitAdjustments, false);
            ReadField(reader, "CREDITLIMIT", creditLimit, false);
            // With a LOANINT aggregate the year-to-date interest comes from LOANINT/LOANINTYTD;
            // without it TOTALINT is read into the same buffer.
            skip = !reader.P("LOANINT");
            if (!skip) {
                ReadField(reader, "LOANINT/LOANINTYTD", loanInterestYtd, false);
                reader.l("..");
            } else {
                ReadField(reader, "TOTALINT", loanInterestYtd, false);
            }
            // LOANIRATE/LOANINTRATE is read with the flag true and RATETYPE through ../RATETYPE
            // from that point; when LOANIRATE is absent, neither buffer is touched here.
            skip = !reader.P("LOANIRATE");
            if (!skip) {
                ReadField(reader, "LOANIRATE/LOANINTRATE", loanInterestRate, true);
                ReadField(reader, "../RATETYPE", rateType, false);
                reader.l("..");
            } 
            // LOANPMT reads PMTAMT and DTPMTDUE into the same buffers that MINPMTDUE and DTPMTDUE
            // filled above, and it runs later, so the loan payment values come last.
            skip = !reader.P("LOANPMT");
            if (!skip) {
                ReadField(reader, "LOANPMT/PMTAMT", minPaymentDue, true);
                ReadField(reader, "../DTPMTDUE", paymentDueDate, true);
                reader.l("..");
            }
        }// Parse

        public string GetFitId()
        {
            string result = elementTag.v();
            return result;
        }// GetStmtXmlTag()

        /// <summary>
        /// Returns the raw LOANINTRATE value without the session check, so it also works before
        /// ReadFrom; GetLoanInterestRateValue returns the same value.
        /// </summary>
        public string GetLoanInterestRate()
        {
            string result = loanInterestRate.v();
            return result;
        }// GetLoanInterestRate

        public string GetLoanInterestRateValue()
        {
            string result = loanInterestRate.v();
            return result;
        } // GetLoanRate

        /// <summary>
        /// Like every amount getter here, it passes the raw value to session.FormatAmount.
        /// </summary>
        public string GetOpenBalance() 
        { 
            string result; 
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(openBalance.v());
            } 
            return result;
        }

        public string GetCloseBalance() 
        { 
            string result; 
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(closeBalance.v());
            }
            return result;
        }// GetLedgerBalAmt()

        /// <summary>
        /// financeCharges holds TOTALFEES when FINCHG gave a length of 0 in ReadFrom.
        /// </summary>
        public string GetFinalCharges()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(financeCharges.v());
            }
            return result;
        }// GetFinanceChg

        public string GetLoanInterestYtd()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(loanInterestYtd.v());
            }
            return result;
        }// GetLoanInt

        /// <summary>
        /// Holds DEPANDCREDIT when PAYANDCREDIT gave a length of 0 in ReadFrom.
        /// </summary>
        public string GetPaymentsAndCredits()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(paymentsAndCredits.v());
            }
            return result;
        }// GetPayCred

        /// <summary>
        /// Holds CHKANDDEB when PURANDADV gave a length of 0 in ReadFrom.
        /// </summary>
        public string GetPurchasesAndAdvances()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(purchasesAndAdvances.v());
            }
            return result;
        }// GetPurAdv

        /// <summary>
        /// Like every date getter here, it passes the matching Text buffer and the raw value to
        /// session.FormatDateText.
        /// </summary>
        public string GetOpenDate()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatDateText(openDateText, openDate.v());
            }
            return result;
        }// GDTOPEN

        public string GetCloseDate()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatDateText(closeDateText, closeDate.v());
            }
            return result;
        }// GetDTCLOSE



        public string GetPostStartDate() 
        { 
            string result; 
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatDateText(postStartDateText, postStartDate.v());
            }
            return result;
        }// GetDTPOSTSTART()

        public string GetPostEndDate()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatDateText(postEndDateText, postEndDate.v());
            }
            return result;
        }// GetPOSTEND

        /// <summary>
        /// minPaymentDue may have been refilled from LOANPMT/PMTAMT in ReadFrom.
        /// </summary>
        public string GetMinPaymentDue()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(minPaymentDue.v());
            }
            return result;
        }// GetMinPmtDue()

        public string GetCreditLimit()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatAmount(creditLimit.v());
            }
            return result;
        }// GetCreditLimit

        /// <summary>
        /// paymentDueDate may have been refilled from the DTPMTDUE inside LOANPMT in ReadFrom.
        /// </summary>
        public string GetPaymentDueDate()
        {
            string result;
            bool hasSession = !(session == null);
            if (!hasSession) {
                result = "";
            } else {
                result = session.FormatDateText(paymentDueDateText, paymentDueDate.v());
            }
            return result;
        }// GetDTPmtDue();
    }// class StatementEntry
}
