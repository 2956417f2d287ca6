/*
 * Builds a credit card statement request from an account number and optional start and end dates,
 * and reads the matching response into balance buffers and two result lists. ProcessStatement and
 * ProcessStatementEnd call Se with 0 or 1 before Validate and qG. ReadStatements calls Se the same
 * way, depending on which response path air.G reports, and BuildRequest, Validate and
 * ReadStatements then branch on qT() being 0 or 1. In the 0 branch transactions are appended to
 * statements as TransactionRecord entries, and in the 1 branch closing entries are appended to
 * closings as AccountStatement objects. Signals and messages reach the owner only when it is a
 * HostCallback.
 */
namespace App.Pairs
{
    /// <summary>
    /// Represents the credit card statement request and reads its response.
    /// </summary>
    internal sealed class StatementRequest2 : StatementRequestBase
    {
        /// <summary>
        /// Zero-based: 0 applies no selector when reading, while a value n above 0 selects entry
        /// "[n + 1]" of the response.
        /// </summary>
        private int statementIndex;
        /// <summary>
        /// Prepared by InitMessageSets and written out by BuildRequest through P with the five
        /// values.
        /// </summary>
        private TemplateWriter messageWriter = new TemplateWriter();
        private TextBuffer accountNumber = new TextBuffer();

        private TextBuffer startDate = new TextBuffer();
        private TextBuffer startDateText = new TextBuffer();
        private TextBuffer endDate = new TextBuffer();
        private TextBuffer endDateText = new TextBuffer();

        private TextBuffer availableBalance = new TextBuffer();
        private TextBuffer availableAsOf = new TextBuffer();
        private TextBuffer availableAsOfText = new TextBuffer();
        private TextBuffer ledgerBalance = new TextBuffer();
        private TextBuffer ledgerAsOf = new TextBuffer();
        private TextBuffer ledgerAsOfText = new TextBuffer();
        private TextBuffer currencyCode = new TextBuffer();

        internal AccountStatement currentAccount = new AccountStatement();
        private HostCallback host = null;

        private ResultList statements = new ResultList();
        private ResultList closings = new ResultList();
        
        public StatementRequest2(object owner, object parent) :
            base(owner, parent)
        {
            // Stays null for any other owner, in which case ForwardSignal and ForwardMessage do
            // nothing.
            if (owner is HostCallback) host = (HostCallback)owner;

            try
            {
                // An OfxException thrown while resetting the fields is handed to Y instead of
                // leaving the constructor.
                Initialize();
            }
            catch (OfxException ex)
            {
                Y(ex);
            }
        }

        #region get/putters
        public void SetAccountNumber(string value)
        {
            accountNumber.i(value);
        }

        public int IndexOfEndDate(string value)
        {
            int result;
            result = b(endDate, value);
            return result;
        }

        public int IndexOfStartDate(string value)
        {
            int result;
            result = b(startDate, value);
            return result;
        }

        public void SetStatementIndex(int index)
        {
            // Negative values throw code 432; zero is accepted, and it is the value ResetFields
            // sets.
            if (index < 0)
            {
                throw new OfxException(432, "Statement index is invalid.");
            }
            statementIndex = index;
        }

        public int GetStatementIndex()
        {
            int index = statementIndex;
            return index;
        }

        public string GetAccountNumber()
        {
            string result;
            result = accountNumber.R();
            return result;
        }

        public string GetCurrencyCode()
        {
            string result;
            result = currencyCode.R();
            return result;
        }

        public string GetAvailableBalance()
        {
            string result;
            result = SO(availableBalance.R());
            return result;
        }

        public string GetLedgerBalance()
        {
            string result;
            result = SO(ledgerBalance.R());
            return result;
        }

        public string GetAvailableAsOf()
        {
            string result;
            result = T(availableAsOfText, availableAsOf);
            return result;
        }

        public string GetLedgerAsOf()
        {
            string result;
            result = T(ledgerAsOfText, ledgerAsOf);
            return result;
        }


        public ResultList GetStatementList()
        {
            ResultList result;
            result = statements;
            return result;
        }

        public ResultList GetClosingList()
        {
            ResultList result;
            result = closings;
            return result;
        }
        #endregion

        private void Initialize()
        {
            ResetFields();
        }

        private int InitMessageSets()
        {
            int result;
            // The template is chosen by FeatureFlags "1" or "2" and by qT() being 0 or 1; with
            // neither flag, or with another qT() value, messageWriter.w is not called. The method
            // always returns 0.
            if (FeatureFlags.w("1"))
            {
                if (qT() == 0)
                {
                    messageWriter.w("");
                }
                else if (qT() == 1)
                {
                    messageWriter.w("");
                }
            }
            else if (FeatureFlags.w("2"))
            {
                if (qT() == 0)
                {
                    messageWriter.w("");
                }
                else if (qT() == 1)
                {
                    messageWriter.w("");
                }
            }
            result = 0;
            return result;
        }

        private int ResetFields()
        {
            // Clears the request inputs before Reset; the two dates are handled by passing ""
            // through IndexOfEndDate and IndexOfStartDate, whose int results are discarded.
            SetAccountNumber("");
            IndexOfEndDate("");
            IndexOfStartDate("");
            SetStatementIndex(0);
            Reset();
            int result = 0;
            return result;
        }

        public override int Reset()
        {
            // Balances go back to "0" while the as-of dates and the currency become empty. Only
            // statements is cleared here, so closings keeps its entries across Reset.
            availableBalance.i("0");
            availableAsOf.i("");
            ledgerBalance.i("0");
            ledgerAsOf.i("");
            currencyCode.i("");
            statements.Clear();
            int result;
            result = base.Reset();
            return result;
        }

        public override void ClearAll()
        {
            ResetFields();
            base.ClearAll();
        }

        private void Validate()
        {
            // The account number is required in either mode and raises code 2000 when missing;
            // transaction images combined with qT() == 0 are refused with code 202.
            if (a(GetAccountNumber()) == 0)
            {
                throw new OfxException(2000, "Missing required field: CC Account Number is missing in the request.");
            }
            if (qv() && qT() == 0)
            {
                throw new OfxException(202, "Transaction Images are not available for Credit Card statements.");
            }
        }

        public override void BuildRequest(TextBuffer output, bool includeMarkers)
        {
            // Runs first, so messageWriter.w has already been called for the current flags and
            // qT() when P uses the template.
            InitMessageSets();
            var values = new string[5];

            // Slot order is fixed: 0 comes from I.R() after Su(I), 1 is the account number, 2 and
            // 3 hold the date elements and 4 the extra text, and P is told there are 5.
            Su(I);
            values[0] = I.R();
            values[1] = GetAccountNumber();

            var str = new TextBuffer();
            // An empty start date gives values[2] = "". Otherwise the text is "<DTSTART>" plus the
            // date, then "</DTSTART>" only when FeatureFlags.w("2") holds, then CRLF. DTEND below
            // is built the same way into values[3].
            if (startDate.Y() > 0)
            {
                str.i("<DTSTART>");
                str.B(startDate.R());
                if (FeatureFlags.w("2"))   //Only close tag for OFXv2
                {
                    str.B("</DTSTART>");
                }
                str.B("\r\n");
            }
            values[2] = str.R(); // <DTSTART>
            str = new TextBuffer();
            if (endDate.Y() > 0)
            {
                str.i("<DTEND>");
                str.B(endDate.R());
                if (FeatureFlags.w("2"))   //Only close tag for OFXv2
                {
                    str.B("</DTEND>");
                }
                str.B("\r\n");
            }
            values[3] = str.R(); // <DTEND>
            str = new TextBuffer();
            if (qv() && qT() == 1)
            {
                str.i("");
            }
            values[4] = str.R();

            if (includeMarkers)
            {
                output.B("");
            }
            messageWriter.P(output, values, 5, false);
            if (includeMarkers)
            {
                output.B("");
            }
        }

        public int ProcessStatement()
        {
            // Se runs before Validate because the image check there reads qT();
            // ProcessStatementEnd below uses Se(1) in the same order.
            Se(0);
            Validate();

            int result;
            result = qG();
            return result;
        }

        public int ProcessStatementEnd()
        {
            Se(1);
            Validate();

            int result;
            result = qG();
            return result;
        }

        public override int ReadStatements()
        {
            var result = 0;

            var str = new TextBuffer();

            // A bank statement path, when present, is entered first, and the credit card checks
            // that follow then decide between Se(0) and Se(1).
            if (air.G("OFX/BANKMSGSRSV1/STMTTRNRS/STMTRS"))
            {
                air.oL("OFX/BANKMSGSRSV1/STMTTRNRS/STMTRS");
            }

            if (air.G("OFX/CREDITCARDMSGSRSV1/CCSTMTTRNRS/CCSTMTRS"))
            {
                Se(0);
                // Worked example: StatementIndex 2 builds "[3]" and passes it to air.oL. If that
                // fails with code 207, the error becomes 432 "Invalid StatementIndex"; any other
                // code is rethrown wrapped in a new OfxException.
                if (GetStatementIndex() > 0)
                {
                    str.i("[");
                    str.Y(GetStatementIndex() + 1);
                    str.B("]");
                    try
                    {
                        air.oL(str.R());
                    }
                    catch (OfxException ex)
                    {
                        result = ex.R();
                        if (result == 207)
                        {
                            throw new OfxException(432, "Invalid StatementIndex.");
                        }
                        throw new OfxException(ex);
                    }
                }
            }
            else if (air.G("OFX/CREDITCARDMSGSRSV1/CCSTMTENDTRNRS/CCSTMTENDRS"))
            {
                Se(1);
            }

            if (qT() == 0)
            {
                // The result of D(air.L(), "") picks between Sg("1.0") and Sg("02B"), and only in
                // the "1.0" case is the index selector applied again after air.oL("..").
                if (D(air.L(), "") == 0)
                {
                    Sg("1.0");
                    if (GetStatementIndex() > 0)
                    {
                        air.oL("..");
                        str.i("[");
                        str.Y(GetStatementIndex() + 1);
                        str.B("]");
                        air.oL(str.R());
                    }
                }
                else
                {
                    Sg("02B");
                }
                // Each path after the first begins with "../" and is written relative to the one
                // before, so reordering these calls changes what they resolve to.
                c(currencyCode, air, "CCSTMTRS/CURDEF", true);
                c(accountNumber, air, "../CCACCTFROM/ACCTID", true);
                c(ledgerBalance, air, "../../LEDGERBAL/BALAMT", true);
                c(ledgerAsOf, air, "../DTASOF", true);
                // AVAILBAL is optional: when it is absent both buffers are set to "", whereas
                // Reset puts "0" in the balance.
                if (air.G("../../AVAILBAL/"))
                {
                    c(availableBalance, air, "../../AVAILBAL/BALAMT", true);
                    c(availableAsOf, air, "../DTASOF", true);
                }
                else
                {
                    availableBalance.i("");
                    availableAsOf.i("");
                }

                if (air.G("../../BANKTRANLIST"))
                {
                    air.oL("../../BANKTRANLIST");
                    // DTEND is looked up as "../DTEND" when DTSTART was found and as "DTEND"
                    // otherwise, and air.oL("..") follows only if either date was found.
                    c(startDate, air, "DTSTART", false);
                    if (startDate.Y() > 0)
                    {
                        c(endDate, air, "../DTEND", false);
                    }
                    else
                    {
                        c(endDate, air, "DTEND", false);
                    }
                    if (startDate.Y() > 0 || endDate.Y() > 0)
                    {
                        air.oL("..");
                    }
                    // Each pass builds a selector from statements.h() + 1 after the previous Add
                    // and stops at the first one air.G does not report. Otherwise the new
                    // TransactionRecord is read through L with this request, followed by
                    // air.oL("..").
                    while (true)
                    {
                        str.i("");
                        str.Y(statements.h() + 1);
                        str.B("]");
                        if (!air.G(str.R()))
                        {
                            break;
                        }
                        var record = new TransactionRecord();
                        statements.Add(record);
                        var current = (TransactionRecord)statements.q();
                        air.oL(str.R());
                        current.L(air, this);
                        air.oL("..");
                    }
                }
            }
            else if (qT() == 1)
            {
                if (D(air.L(), "") == 0)
                {
                    Sg("1.0");
                }
                else
                {
                    Sg("02B");
                }
                c(currencyCode, air, "CCSTMTENDRS/CURDEF", true);
                air.oL("..");

                while (true)
                {
                    // Closings are collected the same way under "CCCLOSING[n]", with n =
                    // closings.h() + 1. Each AccountStatement receives this request in ReadFrom so
                    // that its getters can use SO and J.
                    str.i("CCCLOSING[");
                    str.Y(closings.h() + 1);
                    str.B("]");
                    if (!air.G(str.R()))
                    {
                        break;
                    }
                    var closing = new AccountStatement();
                    closings.Add(closing);
                    var current = (AccountStatement)closings.q();
                    air.oL(str.R());
                    current.ReadFrom(air, this);
                    air.oL("..");
                }
            }

            // result is assigned only inside the catch above, and that path always throws, so the
            // method returns 0 whenever it returns.
            return result;
        }

        protected internal override string GetParameter(OfxElementReader parameter)
        {
            string value = "";
            // StatementIndex is read or written depending on parameter.w(); when written, the
            // value from parameter.V() is stored directly in the field.
            if (parameter.G("StatementIndex"))
            {
                if (parameter.w())
                {
                    value = statementIndex.ToString();
                }
                else
                {
                    statementIndex = parameter.V();
                }
            }
            else if (parameter.G("CorrectFITID"))
            {
                // CorrectFITID and CorrectAction are read-only and look up the statements entry at
                // parameter.o(); every other name goes to the base class.
                if (parameter.w())
                {
                    value = ((TransactionRecord)statements.o(parameter.o())).B();
                }
            }
            else if (parameter.G("CorrectAction"))
            {
                if (parameter.w())
                {
                    value = ((TransactionRecord)statements.o(parameter.o())).w();
                }
            }
            else
            {
                value = base.GetParameter(parameter);
            }
            return value;
        }

        public override void ForwardSignal(string name, int code, string message, string detail)
        {
            if (host != null) host.Q(name, code, message);
        }

        public override void ForwardMessage(int code, string message)
        {
            if (host != null) host.b(code, message);
        }
    }
}
