/*
 * Builds OFX account-information, enrollment, bank statement and statement-closing requests from
 * text templates, and reads the matching responses back into typed records. CustomerRequest and
 * StatementRequest each pick a template in PrepareTemplate by OfxVersion and a request kind. Each
 * then fills a string array whose index i lines up with the ~i~ tokens and hands it, with the
 * output buffer, to its OfxWriter. On the response side, ParseStatements walks the shared
 * Navigator, fills scalar fields through ReadElement and appends one record per numbered child
 * element to an EntryList. BankAccount and BalanceInfo read their own fields through the static
 * helpers of OfxElementBase, which throw code 2000 when a required element is absent. The request
 * kind must be set before validating and sending, because the template choice and the
 * required-field checks branch on it.
 */
namespace OfxRequests
{
    /// <summary>
    /// Session for account-information (type 0) and enrollment (type 1) requests; it keeps the
    /// account-update date and the BankAccount records parsed from the response.
    /// </summary>
    internal sealed class CustomerRequest : OfxSession
    { private int requestType;
        /// <summary>
        /// Holds the template chosen by PrepareTemplate until WriteStatements passes the values to
        /// writer.c.
        /// </summary>
        private OfxWriter writer = new OfxWriter();
        /// <summary>
        /// Shared by request and response: ApplyClientDate and ParseStatements both write it, and
        /// WriteStatements reads it as ~1~.
        /// </summary>
        private TextBuffer accountUpdateDate = new TextBuffer();
        /// <summary>
        /// Source of the enrollment values ~2~ to ~14~ and of the ValidateRequest checks;
        /// SetCustomer replaces the whole object.
        /// </summary>
        internal StatementAccount Customer = new StatementAccount();
        /// <summary>
        /// Non-null only when the owner passed to the constructor is a ResponseHandler; LogEvent
        /// and OnStatusMessage make no call while it is null.
        /// </summary>
        private ResponseHandler handler = null;
        /// <summary>
        /// Filled by ParseStatements with one BankAccount per ACCTINFO[n]; GetItemList hands out
        /// this same list.
        /// </summary>
        private EntryList accounts = new EntryList();
        /// <summary>
        /// An OfxException2 from Initialize is passed to N instead of leaving the constructor, so
        /// construction completes either way.
        /// </summary>
        public CustomerRequest(object owner, object context) : base(owner, context)
        {
            bool skip = !(owner is ResponseHandler);
            if (!skip)
            {
                handler = (ResponseHandler)owner;
            }
            try
            {
                Initialize();
            }
            catch (OfxException2 ex)
            {
                N(ex);
            }
        }

        public int ApplyClientDate(string value)
        {
            // Parses value through the inherited ReadDate into accountUpdateDate and always
            // returns 0; ResetFields calls it with an empty string.
            this.ReadDate(this.accountUpdateDate, value); int result = 0;
            return result;
        }

        private int GetRequestType()
        {
            int result = requestType;
            return result;
        }

        private void SetRequestType(int value)
        {
            // Only 0 and 1 pass; for example 2 or -1 throw OfxException2 with code 202 and leave
            // requestType unchanged.
            bool valid = value >= 0 && value < 2;
            if (!valid)
            {
                throw new OfxException2(202, "RequestType is invalid.");
            }
            requestType = value;
        }

        public EntryList GetItemList()
        {
            // Returns the live list, so a caller holding it sees ParseStatements clear and refill
            // it.
            EntryList result = this.accounts;
            return result;
        }

        public void SetCustomer(StatementAccount customer)
        {
            Customer = customer;
        }

        private void Initialize()
        {
            // The date and the account list are reset first, then the request kind goes back to
            // account information (0).
            ResetFields();
            requestType = 0;
        }

        /// <summary>
        /// Picks one of four templates: OfxVersion.f("1") gives the form without closing tags on
        /// leaf elements, OfxVersion.f("2") the form with them, and requestType chooses account
        /// information or enrollment within each. If neither version check holds, writer.l is not
        /// called. Always returns 0.
        /// </summary>
        private int PrepareTemplate()
        {
            int result;
            bool skip = !OfxVersion.f("1");
            if (!skip)
            {
                skip = !(requestType == 0);
                if (!skip)
                {
                    // ~0~ is the transaction id and ~1~ the account-update date, matching
                    // values[0] and values[1] in WriteStatements.
                    this.writer.l("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
                }
                else
                {
                    skip = !(requestType == 1);
                    if (!skip)
                    {
                        // Tokens ~2~ to ~14~ line up with values[2] to values[14], which
                        // WriteStatements takes from Customer.
                        this.writer.l("<ENROLLTRNRQ>\r\n<TRNUID>~0~\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~\r\n<MIDDLENAME>~3~\r\n<LASTNAME>~4~\r\n<ADDR1>~5~\r\n<ADDR2>~6~\r\n<CITY>~7~\r\n<STATE>~8~\r\n<POSTALCODE>~9~\r\n<COUNTRY>~10~\r\n<DAYPHONE>~11~\r\n<EVEPHONE>~12~\r\n<EMAIL>~13~\r\n<TAXID>123-456-7890\r\n<SECURITYNAME>~14~\r\n<DATEBIRTH>19530202\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
                    }
                }
            }
            else
            {
                skip = !OfxVersion.f("2");
                if (!skip)
                {
                    skip = !(requestType == 0);
                    if (!skip)
                    {
                        // Same two tokens as the version 1 form; only the closing tags differ.
                        this.writer.l("<ACCTINFOTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ACCTINFORQ>\r\n<DTACCTUP>~1~</DTACCTUP>\r\n</ACCTINFORQ>\r\n</ACCTINFOTRNRQ>\r\n");
                    }
                    else
                    {
                        skip = !(requestType == 1);
                        if (!skip)
                        {
                            this.writer.l("<ENROLLTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<ENROLLRQ>\r\n<FIRSTNAME>~2~</FIRSTNAME>\r\n<MIDDLENAME>~3~</MIDDLENAME>\r\n<LASTNAME>~4~</LASTNAME>\r\n<ADDR1>~5~</ADDR1>\r\n<ADDR2>~6~</ADDR2>\r\n<CITY>~7~</CITY>\r\n<STATE>~8~</STATE>\r\n<POSTALCODE>~9~</POSTALCODE>\r\n<COUNTRY>~10~</COUNTRY>\r\n<DAYPHONE>~11~</DAYPHONE>\r\n<EVEPHONE>~12~</EVEPHONE>\r\n<EMAIL>~13~</EMAIL>\r\n<TAXID>123-456-7890</TAXID>\r\n<SECURITYNAME>~14~</SECURITYNAME>\r\n<DATEBIRTH>19530202</DATEBIRTH>\r\n</ENROLLRQ>\r\n</ENROLLTRNRQ>\r\n");
                        }
                    }
                }
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Shared by Initialize and ResetSession: passes an empty date to ApplyClientDate and then
        /// runs ClearState, which also clears accounts.
        /// </summary>
        private int ResetFields()
        {
            ApplyClientDate("");
            ClearState(); int result = 0;
            return result;
        }

        public override int ClearState()
        {
            // The parsed accounts are cleared before the base state, so a ClearState call from any
            // caller also drops the previous response's list.
            this.accounts.Clear(); int result = base.ClearState();
            return result;
        }

        public override void ResetSession()
        {
            // Local fields are reset before base.ResetSession runs.
            ResetFields();
            base.ResetSession();
        }

        /// <summary>
        /// Only enrollment (type 1) has required fields; account-information requests pass
        /// unchecked. The first Customer getter for which ((OfxDocument)this).l returns 0 throws
        /// OfxException2 2000, so each call reports only one missing field.
        /// </summary>
        private void ValidateRequest()
        {
            bool skip = !(GetRequestType() == 1);
            if (!skip)
            {
                // Each message names the template tag that the checked getter feeds: GetBankId
                // feeds FIRSTNAME (~2~), GetAccountNumber feeds LASTNAME (~4~), and so on. The
                // checks follow template order, except that Security Name (~14~) is checked before
                // Email (~13~). GetBranchId (MIDDLENAME) and GetBrokerId (ADDR2) are not checked.
                skip = !(((OfxDocument)this).l(Customer.GetBankId()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: First Name is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetAccountNumber()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Last Name is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetAccountType()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Address line 1 is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetRoutingNumber()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: City is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetAccountSubtype()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: State is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetAccountCategory()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Postal Code is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetCurrencyCode()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Country is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetAccountAlias()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Day Phone is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetOpenDate()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Evening Phone is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetStatusCode()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Security Name is missing in the request.");
                }
                skip = !(((OfxDocument)this).l(Customer.GetCloseDate()) == 0);
                if (!skip)
                {
                    throw new OfxException2(2000, "Missing required field: Email Address is missing in the request.");
                }
            }
        }

        /// <summary>
        /// Builds the 15 template values in token order and passes them, with output, to writer.c.
        /// PrepareTemplate runs first so the writer holds the template for the current requestType.
        /// </summary>
        public override void WriteStatements(TextBuffer output, bool wrap)
        {
            PrepareTemplate();
            string[] values = new string[15];
            // AppendRequestId fills RequestId before its text is read into ~0~.
            AppendRequestId(RequestId);
            values[0] = RequestId.v();
            // When accountUpdateDate.w() is 0, a fixed default timestamp is stored in the field
            // itself, not only in values[1], so later requests from this object reuse it.
            bool skip = !(this.accountUpdateDate.w() == 0);
            if (!skip)
            {
                this.accountUpdateDate.N("20000101120000.000[+0:GMT]");
            }
            values[1] = this.accountUpdateDate.v();
            values[2] = Customer.GetBankId();
            values[3] = Customer.GetBranchId();
            values[4] = Customer.GetAccountNumber();
            values[5] = Customer.GetAccountType();
            values[6] = Customer.GetBrokerId();
            values[7] = Customer.GetRoutingNumber();
            values[8] = Customer.GetAccountSubtype();
            values[9] = Customer.GetAccountCategory();
            values[10] = Customer.GetCurrencyCode();
            values[11] = Customer.GetAccountAlias();
            values[12] = Customer.GetOpenDate();
            values[13] = Customer.GetCloseDate();
            values[14] = Customer.GetStatusCode();
            // With wrap set, output.o("") runs before and after the writer call, and writer.c
            // receives !wrap as its last argument.
            skip = !wrap;
            if (!skip)
            {
                output.o("");
            }
            this.writer.c(output, values, 15, !wrap);
            skip = !wrap;
            if (!skip)
            {
                output.o("");
            }
        }

        /// <summary>
        /// Sets type 0 before ValidateRequest and SendRequest so the type-dependent checks and
        /// PrepareTemplate take the account-information branch. A failing ValidateRequest throws
        /// before SendRequest runs; otherwise SendRequest's result is returned as is.
        /// </summary>
        public int CreateAccountInfoRequest()
        {
            this.SetRequestType(0);
            ValidateRequest(); int result = SendRequest();
            return result;
        }

        /// <summary>
        /// Reads the account-information response: a status check, then DTACCTUP into
        /// accountUpdateDate, then one BankAccount per ACCTINFO[n] element. result is never
        /// changed, so the method always returns 0.
        /// </summary>
        public override int ParseStatements()
        {
            int result = 0;
            TextBuffer path;
            BankAccount added, account; int status;
            bool skip = !Navigator.P("");
            if (!skip)
            {
                Navigator.l("");
            }
            // The main branch runs when Navigator.P("") holds or when this.I(Navigator.f(),
            // "ACCTINFOTRNRS") is 0; otherwise only the status check in the else branch runs.
            skip = !Navigator.P("") && this.I(Navigator.f(), "ACCTINFOTRNRS") != 0;
            if (!skip)
            {
                skip = !Navigator.P("");
                if (!skip)
                {
                    CheckStatus("");
                }
                else
                {
                    CheckStatus("");
                }
                // Cleared before filling, so a second parse does not append to the accounts of the
                // first.
                this.accounts.Clear();
                skip = !Navigator.P("");
                if (!skip)
                {
                    Navigator.l("ACCTINFORS");
                    // DTACCTUP is read with the required flag set and overwrites the date that was
                    // sent in the request; the ".." step follows the move into ACCTINFORS before
                    // ACCTINFO[n] is looked up.
                    ReadElement(this.accountUpdateDate, Navigator, "DTACCTUP", true);
                    Navigator.l("..");
                    path = new TextBuffer();
                    while (true)
                    {
                        // The bracket number is accounts.s() + 1 and is recomputed after every
                        // Add; the loop ends at the first path for which Navigator.P is false.
                        path.N("ACCTINFO[");
                        path.c(this.accounts.s() + 1);
                        path.o("]");
                        bool found = Navigator.P(path.v());
                        if (!found)
                        {
                            break;
                        }
                        added = new BankAccount();
                        this.accounts.Add(added);
                        // The new entry is read back through accounts.u() and cast.
                        // ReadAccountInfo reads from inside ACCTINFO[n], and the ".." after it
                        // runs before the next path is tried.
                        account = (BankAccount)this.accounts.u();
                        Navigator.l(path.v());
                        account.ReadAccountInfo(Navigator);
                        Navigator.l("..");
                    }
                }
                Navigator.l("..");
            }
            else
            {
                skip = !Navigator.P("");
                if (!skip)
                {
                    CheckStatus("");
                }
            }
            status = result;
            return status;
        }

        public override void LogEvent(string source, int level, string message, string detail)
        {
            // Forwards source, level and message to handler.h; detail is not passed on, and no
            // call is made without a ResponseHandler owner.
            bool skip = handler == null;
            if (!skip)
            {
                handler.h(source, level, message);
            }
        }

        public override void OnStatusMessage(int code, string message)
        {
            // The call is skipped when ((OfxDocument)this).J is non-null, as well as when there is
            // no handler.
            bool skip = ((OfxDocument)this).J != null || handler == null;
            if (!skip)
            {
                handler.t(code, message);
            }
        }
    }

    /// <summary>
    /// Base for parsed response records: static helpers that copy one named child element into a
    /// TextBuffer, plus a shallow Clone.
    /// </summary>
    internal class OfxElementBase
    {
        /// <summary>
        /// Returns text.Length; a null text throws NullReferenceException.
        /// </summary>
        public int GetLength(string text)
        { int length = text.Length;
            return length;
        }

        /// <summary>
        /// Required and clearing: target is reset first, and a missing element throws OfxException2
        /// 2000.
        /// </summary>
        protected internal static void ReadRequiredField(OfxReader reader, string name, TextBuffer target)
        {
            ReadField(reader, name, target, true);
        }

        /// <summary>
        /// target is always reset first; required chooses whether a missing element throws or only
        /// leaves target reset.
        /// </summary>
        protected internal static void ReadField(OfxReader reader, string name, TextBuffer target, bool required)
        {
            ReadFieldCore(reader, name, target, required, true);
        }

        /// <summary>
        /// With clear set, target is given "" through N before the lookup, so a missing optional
        /// element does not keep text from an earlier read. When reader.P(name) holds, the reader
        /// moves into name, target receives reader.Z() through o, and ".." moves back. When it does
        /// not hold and required is set, a name such as "BANKID" produces the message Required
        /// field missing: "BANKID".
        /// </summary>
        protected internal static void ReadFieldCore(OfxReader reader, string name, TextBuffer target, bool required, bool clear)
        { TextBuffer message;
            bool skip = !clear;
            if (!skip)
            {
                target.N("");
            }
            skip = !reader.P(name);
            if (!skip)
            {
                reader.l(name);
                target.o(reader.Z());
                reader.l("..");
            }
            else
            {
                skip = !required;
                if (!skip)
                {
                    message = new TextBuffer();
                    message.N("Required field missing: \"");
                    message.o(name);
                    message.o("\".");
                    throw new OfxException2(2000, message.v());
                }
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares every TextBuffer field with the original, so
        /// writing through one changes what the other reads.
        /// </summary>
        public virtual object Clone()
        { object copy = MemberwiseClone();
            return copy;
        }
    }

    /// <summary>
    /// One ACCTINFO entry from an account-information response, kept as text buffers; which buffers
    /// get filled depends on which account aggregate is present.
    /// </summary>
    internal sealed class BankAccount : OfxElementBase
    { private TextBuffer kind = new TextBuffer();
        private TextBuffer accountType = new TextBuffer();
        private TextBuffer bankId = new TextBuffer();
        private TextBuffer branchId = new TextBuffer();
        private TextBuffer checking = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer accountId = new TextBuffer();
        private TextBuffer transferDest = new TextBuffer();
        private TextBuffer transferSource = new TextBuffer();
        private TextBuffer accountKey = new TextBuffer();
        private TextBuffer phone = new TextBuffer();
        private TextBuffer serviceType = new TextBuffer();
        private TextBuffer serviceStatus = new TextBuffer();
        private TextBuffer txDownload = new TextBuffer();
        private TextBuffer productType = new TextBuffer();
        /// <summary>
        /// Expects the reader to be inside an ACCTINFO element. kind takes reader.o(), and DESC and
        /// PHONE are optional. The first aggregate found among BANKACCTINFO, CCACCTINFO,
        /// INVACCTINFO and BPACCTINFO sets serviceType and reads its fields; the others are not
        /// examined. A missing required field throws OfxException2 2000 partway through, with the
        /// fields before it already filled. If none of the four is present, serviceType and the
        /// aggregate fields keep their earlier values.
        /// </summary>
        public void ReadAccountInfo(OfxReader reader) {
            this.kind.N(reader.o());
            OfxElementBase.ReadField(reader, "DESC", description, false);
            OfxElementBase.ReadField(reader, "PHONE", phone, false);
            bool skip = !reader.P("BANKACCTINFO");
            if (!skip)
            {
                serviceType.N("BANKING");
                reader.l("BANKACCTINFO");
                // XFERDEST, XFERSRC, SUPTXDL and SVCSTATUS are read before the l("") step, and the
                // account fields after it.
                OfxElementBase.ReadRequiredField(reader, "XFERDEST", transferDest);
                OfxElementBase.ReadRequiredField(reader, "XFERSRC", transferSource);
                OfxElementBase.ReadRequiredField(reader, "SUPTXDL", txDownload);
                OfxElementBase.ReadRequiredField(reader, "SVCSTATUS", this.serviceStatus);
                reader.l("");
                OfxElementBase.ReadRequiredField(reader, "ACCTTYPE", this.accountType);
                OfxElementBase.ReadRequiredField(reader, "BANKID", bankId);
                OfxElementBase.ReadField(reader, "BRANCHID", this.branchId, false);
                OfxElementBase.ReadRequiredField(reader, "ACCTID", accountId);
                OfxElementBase.ReadField(reader, "ACCTKEY", accountKey, false);
                reader.l("..");
            }
            else
            {
                skip = !reader.P("CCACCTINFO");
                if (!skip)
                {
                    // Credit-card entries carry no ACCTTYPE, so accountType is set to CREDITCARD
                    // directly, and bankId and branchId are not read.
                    this.accountType.N("CREDITCARD");
                    serviceType.N("CREDITCARD");
                    reader.l("CCACCTINFO");
                    OfxElementBase.ReadRequiredField(reader, "XFERDEST", transferDest);
                    OfxElementBase.ReadRequiredField(reader, "XFERSRC", transferSource);
                    OfxElementBase.ReadRequiredField(reader, "SUPTXDL", txDownload);
                    OfxElementBase.ReadRequiredField(reader, "SVCSTATUS", this.serviceStatus);
                    reader.l("");
                    OfxElementBase.ReadRequiredField(reader, "ACCTID", accountId);
                    OfxElementBase.ReadField(reader, "ACCTKEY", accountKey, false);
                    reader.l("..");
                }
                else
                {
                    skip = !reader.P("INVACCTINFO");
                    if (!skip)
                    {
                        serviceType.N("INVESTMENT");
                        reader.l("INVACCTINFO");
                        // INVACCTTYPE is optional here, unlike ACCTTYPE in the banking branch.
                        OfxElementBase.ReadField(reader, "INVACCTTYPE", this.accountType, false);
                        OfxElementBase.ReadRequiredField(reader, "CHECKING", checking);
                        OfxElementBase.ReadRequiredField(reader, "SVCSTATUS", this.serviceStatus);
                        OfxElementBase.ReadRequiredField(reader, "USPRODUCTTYPE", productType);
                        reader.l("");
                        OfxElementBase.ReadRequiredField(reader, "ACCTID", accountId);
                        // BROKERID is stored in bankId, so GetBankId returns the broker id for
                        // investment entries.
                        OfxElementBase.ReadRequiredField(reader, "BROKERID", bankId);
                        reader.l("..");
                    }
                    else
                    {
                        skip = !reader.P("BPACCTINFO");
                        if (!skip)
                        {
                            // Only SVCSTATUS is read for bill-payment entries.
                            serviceType.N("PAYMENT");
                            reader.l("BPACCTINFO");
                            OfxElementBase.ReadRequiredField(reader, "SVCSTATUS", this.serviceStatus);
                        }
                    }
                }
            }
            reader.l("..");
        }

        public string GetAccountKind()
        { string result = this.kind.v();
            return result;
        }

        public string GetAccountTypeValue()
        { string result = this.accountType.v();
            return result;
        }

        public string GetBankId()
        { string result = bankId.v();
            return result;
        }

        public string GetBranchId()
        { string result = this.branchId.v();
            return result;
        }

        public string GetDescription()
        { string result = description.v();
            return result;
        }

        public string GetAccountId()
        { string result = accountId.v();
            return result;
        }

        public string GetAccountKey()
        { string result = accountKey.v();
            return result;
        }

        public string GetPhone()
        { string result = phone.v();
            return result;
        }

        public string GetServiceType()
        { string result = serviceType.v();
            return result;
        }

        public string GetServiceStatus()
        { string result = this.serviceStatus.v();
            return result;
        }

        public string GetProductType()
        { string result = productType.v();
            return result;
        }

        /// <summary>
        /// True only when checking.d("Y") holds; checking is filled only by the INVACCTINFO branch.
        /// </summary>
        public bool IsChecking()
        { bool result = checking.d("Y");
            return result;
        }

        /// <summary>
        /// transferDest, transferSource and txDownload are filled only by the BANKACCTINFO and
        /// CCACCTINFO branches.
        /// </summary>
        public bool IsTransferDest()
        { bool result = transferDest.d("Y");
            return result;
        }

        public bool CanTransferFrom()
        { bool result = transferSource.d("Y");
            return result;
        }

        public bool SupportsTxDownload()
        { bool result = txDownload.d("Y");
            return result;
        }

        public BankAccount()
        {
        }
    }

    /// <summary>
    /// One balance entry. balanceType is an index into the three-entry code and label tables, or
    /// 255 both for OTHER and before ReadBalance has run.
    /// </summary>
    internal sealed class BalanceInfo : OfxElementBase
    { private TextBuffer key = new TextBuffer();
        private TextBuffer description = new TextBuffer();
        private TextBuffer name = new TextBuffer();
        private TextBuffer amount = new TextBuffer();
        /// <summary>
        /// 255 is the OTHER marker tested by GetBalanceTypeLabel.
        /// </summary>
        private int balanceType = 255;
        /// <summary>
        /// Set by ReadBalance; GetFormattedValue needs it for DOLLAR values.
        /// </summary>
        private OfxSession session = null;
        private static string[] BalanceTypeCodes = new string[3];
        private static string[] BalanceTypeLabels = new string[3];
        /// <summary>
        /// Every construction writes the same three pairs into the static tables, so for any
        /// instance index 0 is DOLLAR/Dollar, 1 is PERCENT/Percent and 2 is NUMBER/Number.
        /// </summary>
        public BalanceInfo()
        { int index = 0;
            BalanceTypeCodes[index] = "DOLLAR";
            BalanceTypeLabels[index++] = "Dollar";
            BalanceTypeCodes[index] = "PERCENT";
            BalanceTypeLabels[index++] = "Percent";
            BalanceTypeCodes[index] = "NUMBER";
            BalanceTypeLabels[index++] = "Number";
        }
        /// <summary>
        /// NAME, DESC, VALUE and BALTYPE are all required, so a missing one throws OfxException2
        /// 2000 before balanceType is touched.
        /// </summary>
        public void ReadBalance(OfxReader reader, OfxSession owner) {
            TextBuffer typeText = new TextBuffer(); session = owner;
            this.key.N(reader.o());
            OfxElementBase.ReadRequiredField(reader, "NAME", name);
            OfxElementBase.ReadRequiredField(reader, "DESC", description);
            OfxElementBase.ReadRequiredField(reader, "VALUE", this.amount);
            OfxElementBase.ReadRequiredField(reader, "BALTYPE", typeText); int index;
            // OTHER maps to 255. Otherwise the first code for which typeText.d holds gives the
            // index; PERCENT, for example, gives 1. If no code matches, balanceType keeps its
            // earlier value.
            bool skip = !typeText.d("OTHER");
            if (!skip)
            {
                balanceType = 255;
            }
            else
            {
                for (index = 0; index < 3; index++)
                {
                    skip = !typeText.d(BalanceTypeCodes[index]);
                    if (!skip)
                    {
                        balanceType = index;
                        break;
                    }
                }
            }
        }

        public string GetBalanceKey()
        { string result = this.key.v();
            return result;
        }

        public string GetDescription()
        { string result = description.v();
            return result;
        }

        public string GetName()
        { string result = name.v();
            return result;
        }

        /// <summary>
        /// For example, balanceType 1 returns Percent, and 255 returns Other.
        /// </summary>
        public string GetBalanceTypeLabel()
        { string result;
            bool skip = !(balanceType == 255);
            if (!skip)
            {
                result = "Other";
            }
            else
            {
                result = BalanceTypeLabels[balanceType];
            }

            return result;
        }

        /// <summary>
        /// Only DOLLAR values (type 0) go through session.FormatAmount, and they give "" when
        /// session is null. PERCENT, NUMBER and OTHER return the stored VALUE text unchanged.
        /// Before ReadBalance, balanceType is 255, so the raw amount text is returned.
        /// </summary>
        public string GetFormattedValue()
        { string result;
            bool skip = !(balanceType == 0);
            if (!skip)
            {
                skip = !(session == null);
                if (!skip)
                {
                    result = "";
                }
                else
                {
                    result = session.FormatAmount(this.amount.v());
                }
            }
            else
            {
                result = this.amount.v();
            }

            return result;
        }
    }

    /// <summary>
    /// Session for bank statement (type 0) and statement-closing (type 1) requests and their
    /// responses. It keeps the account identity, an optional date range, balances, currency, and
    /// the parsed transaction and closing lists.
    /// </summary>
    internal sealed class StatementRequest : OfxSession
    { private int accountType;
        /// <summary>
        /// While true, ValidateRequest demands a bank id; read back through GetClientUId and the
        /// BankIdPresent setting.
        /// </summary>
        private bool bankIdPresent;
        private OfxWriter writer = new OfxWriter();
        private TextBuffer accountNumber = new TextBuffer();
        private TextBuffer bankId = new TextBuffer();
        private TextBuffer startDate = new TextBuffer();
        private TextBuffer endDate = new TextBuffer();
        private TextBuffer availableBalance = new TextBuffer();
        private TextBuffer availableDate = new TextBuffer();
        /// <summary>
        /// Scratch buffers passed to FormatDateText together with the raw date text.
        /// </summary>
        private TextBuffer availableDateBuffer = new TextBuffer();
        private TextBuffer ledgerBalance = new TextBuffer();
        private TextBuffer ledgerDate = new TextBuffer();
        private TextBuffer ledgerDateBuffer = new TextBuffer();
        private TextBuffer currency = new TextBuffer();
        /// <summary>
        /// Non-null only when the owner passed to the constructor is a ResponseSink.
        /// </summary>
        private ResponseSink sink = null;
        private EntryList transactions = new EntryList();
        /// <summary>
        /// Filled with StatementEntry records from closing responses; ClearState clears
        /// transactions but not this list.
        /// </summary>
        private EntryList closings = new EntryList();
        /// <summary>
        /// Index order matters: the range check in SetAccountType, the ~3~ value in WriteStatements
        /// and the response mapping in ParseStatements all use these four positions; for example, 2
        /// is MONEYMRKT.
        /// </summary>
        private static string[] AccountTypes = new string[]{"CHECKING", "SAVINGS", "MONEYMRKT", "CREDITLINE"};
        /// <summary>
        /// As in CustomerRequest, an OfxException2 from Initialize goes to N instead of leaving the
        /// constructor.
        /// </summary>
        public StatementRequest(object owner, object context) : base(owner, context)
        {
            bool skip = !(owner is ResponseSink);
            if (!skip)
            {
                sink = (ResponseSink)owner;
            }
            try
            {
                Initialize();
            }
            catch (OfxException2 ex)
            {
                N(ex);
            }
        }

        public void SetAccountNumber(string value)
        {
            accountNumber.N(value);
        }

        public void SetAccountType(int value)
        {
            // Accepts 0..3 only; 4 throws OfxException2 202 and keeps the previous type.
            bool valid = value >= 0 && value < 4;
            if (!valid)
            {
                throw new OfxException2(202, "AccountType is invalid.");
            }
            accountType = value;
        }

        public void SetBankId(string value)
        {
            bankId.N(value);
        }

        /// <summary>
        /// Parses value through ReadDate into endDate, which becomes the DTEND line of the request;
        /// always returns 0.
        /// </summary>
        public int SetNewFileUid(string value)
        {
            this.ReadDate(endDate, value); int result = 0;
            return result;
        }

        /// <summary>
        /// Parses value into startDate, which becomes the DTSTART line of the request; always
        /// returns 0.
        /// </summary>
        public int ReadStartDate(string value)
        {
            this.ReadDate(startDate, value); int result = 0;
            return result;
        }

        public int SetBankIdPresent(bool value)
        {
            bankIdPresent = value; int result = 0;
            return result;
        }

        public bool GetClientUId()
        { bool result = bankIdPresent;
            return result;
        }

        /// <summary>
        /// Returns the account number text, which feeds ~2~ (ACCTID) and the account-number check
        /// in ValidateRequest.
        /// </summary>
        public string GetServerUrl()
        { string result = accountNumber.v();
            return result;
        }

        /// <summary>
        /// Returns the bank id text, which feeds ~1~ (BANKID) and the bank-id check in
        /// ValidateRequest.
        /// </summary>
        public string GetUserPassword()
        { string result = bankId.v();
            return result;
        }

        public string GetCurrency()
        { string result = currency.v();
            return result;
        }

        /// <summary>
        /// The ledger and available balances are returned through FormatAmount, not as the stored
        /// text.
        /// </summary>
        public string GetLedgerBalance()
        { string result = FormatAmount(ledgerBalance.v());
            return result;
        }

        public string GetAvailableBalance()
        { string result = FormatAmount(availableBalance.v());
            return result;
        }

        /// <summary>
        /// Returns the ledger balance date (DTASOF under LEDGERBAL), formatted through
        /// FormatDateText.
        /// </summary>
        public string GetUserId()
        { string result = this.FormatDateText(ledgerDateBuffer, ledgerDate.v());
            return result;
        }

        public string GetAvailableDateFormatted()
        { string result = this.FormatDateText(this.availableDateBuffer, this.availableDate.v());
            return result;
        }

        public EntryList GetTransactions()
        { EntryList result = transactions;
            return result;
        }

        /// <summary>
        /// Returns the live closings list that closing responses fill.
        /// </summary>
        public EntryList GetSessionCookie()
        { EntryList result = closings;
            return result;
        }

        private void Initialize()
        {
            this.ResetDefaults();
        }

        /// <summary>
        /// Same scheme as in CustomerRequest, keyed by GetStatementType: 0 picks STMTTRNRQ and 1
        /// picks STMTENDTRNRQ. ~4~ and ~5~ take the optional DTSTART and DTEND lines, and ~6~ the
        /// optional image line. The version 1 closing form has no ~6~ token.
        /// </summary>
        private int PrepareTemplate()
        { int result;
            bool skip = !OfxVersion.f("1");
            if (!skip)
            {
                skip = !(GetStatementType() == 0);
                if (!skip)
                {
                    this.writer.l("<STMTTRNRQ>\r\n<TRNUID>~0~\r\n<STMTRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~\r\n<ACCTID>~2~\r\n<ACCTTYPE>~3~\r\n</BANKACCTFROM>\r\n<INCTRAN>\r\n~4~~5~<INCLUDE>Y\r\n</INCTRAN>\r\n~6~</STMTRQ>\r\n</STMTTRNRQ>\r\n");
                }
                else
                {
                    skip = !(GetStatementType() == 1);
                    if (!skip)
                    {
                        this.writer.l("<STMTENDTRNRQ>\r\n<TRNUID>~0~\r\n<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~\r\n<ACCTID>~2~\r\n<ACCTTYPE>~3~\r\n</BANKACCTFROM>\r\n~4~~5~</STMTENDRQ>\r\n</STMTENDTRNRQ>\r\n");
                    }
                }
            }
            else
            {
                skip = !OfxVersion.f("2");
                if (!skip)
                {
                    skip = !(GetStatementType() == 0);
                    if (!skip)
                    {
                        this.writer.l("<STMTTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<STMTRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~</BANKID>\r\n<ACCTID>~2~</ACCTID>\r\n<ACCTTYPE>~3~</ACCTTYPE>\r\n</BANKACCTFROM>\r\n<INCTRAN>\r\n~4~~5~<INCLUDE>Y</INCLUDE>\r\n</INCTRAN>\r\n~6~</STMTRQ>\r\n</STMTTRNRQ>\r\n");
                    }
                    else
                    {
                        skip = !(GetStatementType() == 1);
                        if (!skip)
                        {
                            this.writer.l("<STMTENDTRNRQ>\r\n<TRNUID>~0~</TRNUID>\r\n<STMTENDRQ>\r\n<BANKACCTFROM>\r\n<BANKID>~1~</BANKID>\r\n<ACCTID>~2~</ACCTID>\r\n<ACCTTYPE>~3~</ACCTTYPE>\r\n</BANKACCTFROM>\r\n~4~~5~~6~</STMTENDRQ>\r\n</STMTENDTRNRQ>\r\n");
                        }
                    }
                }
            }
            result = 0;
            return result;
        }

        /// <summary>
        /// Used by the constructor and by ResetSession: blanks the account number and bank id, sets
        /// CHECKING as the type, resets both dates through an empty string, sets bankIdPresent back
        /// to true, then runs ClearState.
        /// </summary>
        private void ResetDefaults()
        {
            SetAccountNumber("");
            this.SetAccountType(0);
            SetBankId("");
            SetNewFileUid("");
            this.ReadStartDate("");
            SetBankIdPresent(true);
            ClearState();
        }

        /// <summary>
        /// Balances go back to "0" while dates and currency are emptied. When AVAILBAL is missing,
        /// ParseStatements sets availableBalance to "" instead, so callers can meet either value.
        /// </summary>
        public override int ClearState()
        {
            availableBalance.N("0");
            this.availableDate.N("");
            ledgerBalance.N("0");
            ledgerDate.N("");
            currency.N("");
            transactions.Clear(); int result = base.ClearState();
            return result;
        }

        public override void ResetSession()
        {
            this.ResetDefaults();
            base.ResetSession();
        }

        /// <summary>
        /// The bank id is required only while bankIdPresent is true, and the account number is
        /// always required; both failures throw OfxException2 2000, with the bank id checked first.
        /// For example, after SetBankIdPresent(false), only the account-number check can fail.
        /// </summary>
        private void ValidateRequest()
        {
            bool skip = ((OfxDocument)this).l(GetUserPassword()) != 0 || !GetClientUId();
            if (!skip)
            {
                throw new OfxException2(2000, "Missing required field: Bank Id is missing in the request.");
            }
            skip = !(((OfxDocument)this).l(GetServerUrl()) == 0);
            if (!skip)
            {
                throw new OfxException2(2000, "Missing required field: Account Number is missing in the request.");
            }
        }

        /// <summary>
        /// Fills seven values in token order: ~0~ request id, ~1~ bank id, ~2~ account number, ~3~
        /// account type text, ~4~ and ~5~ optional date lines, ~6~ optional image line.
        /// </summary>
        public override void WriteStatements(TextBuffer output, bool wrap)
        {
            PrepareTemplate();
            string[] values = new string[7];
            AppendRequestId(RequestId);
            values[0] = RequestId.v();
            values[1] = GetUserPassword();
            values[2] = GetServerUrl();
            // Relies on the 0..3 range kept by SetAccountType and ParseStatements; for example,
            // type 3 writes CREDITLINE.
            values[3] = AccountTypes[accountType];
            TextBuffer startTag = new TextBuffer();
            TextBuffer endTag, imagesTag;
            // A DTSTART line is built only when startDate.w() is above 0. Under OfxVersion.f("2")
            // it gets a closing tag, then CRLF, matching how the two template versions differ.
            bool skip = startDate.w() <= 0;
            if (!skip)
            {
                startTag.N("<DTSTART>");
                startTag.o(startDate.v());
                skip = !OfxVersion.f("2");
                if (!skip)
                {
                    startTag.o("</DTSTART>");
                }
                startTag.o("\r\n");
            }
            values[4] = startTag.v();
            endTag = new TextBuffer();
            skip = endDate.w() <= 0;
            if (!skip)
            {
                endTag.N("<DTEND>");
                endTag.o(endDate.v());
                skip = !OfxVersion.f("2");
                if (!skip)
                {
                    endTag.o("</DTEND>");
                }
                endTag.o("\r\n");
            }
            values[5] = endTag.v();
            imagesTag = new TextBuffer();
            // The INCTRANIMG line is added only for statement requests (type 0) while
            // GetIncludeImages holds; closing requests get N("") instead.
            skip = !GetIncludeImages();
            if (!skip)
            {
                skip = !(GetStatementType() == 0);
                if (!skip)
                {
                    imagesTag.N("<INCTRANIMG>Y</INCTRANIMG>\r\n");
                }
                else
                {
                    skip = !(GetStatementType() == 1);
                    if (!skip)
                    {
                        imagesTag.N("");
                    }
                }
            }
            values[6] = imagesTag.v();
            skip = !wrap;
            if (!skip)
            {
                output.o("");
            }
            this.writer.c(output, values, 7, !wrap);
            skip = !wrap;
            if (!skip)
            {
                output.o("");
            }
        }

        /// <summary>
        /// The statement type is set before validating and sending, so the template and the image
        /// line follow it; ValidateRequest throws before SendRequest when a field is missing.
        /// </summary>
        public int CreateStatementRequest()
        {
            SetStatementType(0);
            ValidateRequest(); int result = SendRequest();
            return result;
        }

        /// <summary>
        /// Type 1 selects STMTENDTRNRQ in PrepareTemplate and leaves out the image line.
        /// </summary>
        public int CreateClosingRequest()
        {
            SetStatementType(1);
            ValidateRequest(); int result = SendRequest();
            return result;
        }

        /// <summary>
        /// Takes the statement type from the response, then reads either the statement (type 0) or
        /// the closing list (type 1). result is never changed, so the method always returns 0.
        /// </summary>
        public override int ParseStatements()
        { int result = 0;
            TextBuffer path, accountTypeText; int index;
            StatementTransaction added, transaction;
            StatementEntry addedClosing, closing; int status;
            bool skip = !Navigator.P("") && !Navigator.P("") && !Navigator.P("");
            if (!skip)
            {
                skip = !Navigator.P("");
                if (!skip)
                {
                    Navigator.l("");
                }
                else
                {
                    skip = !Navigator.P("");
                    if (!skip)
                    {
                        Navigator.l("");
                    }
                }
                // The response overrides the type that was sent: whichever Navigator.P check holds
                // sets the type to 0 or 1.
                skip = !Navigator.P("");
                if (!skip)
                {
                    SetStatementType(0);
                }
                else
                {
                    skip = !Navigator.P("");
                    if (!skip)
                    {
                        SetStatementType(1);
                    }
                }
                path = new TextBuffer();
                skip = !(GetStatementType() == 0);
                if (!skip)
                {
                    skip = !(this.I(Navigator.f(), "STMTTRNRS") == 0);
                    if (!skip)
                    {
                        CheckStatus("");
                    }
                    else
                    {
                        CheckStatus("");
                    }
                    ReadElement(currency, Navigator, "STMTRS/CURDEF", true);
                    accountTypeText = new TextBuffer();
                    skip = !Navigator.P("");
                    if (!skip)
                    {
                        // ACCTTYPE2 is read when Navigator.P("") holds, and ACCTTYPE otherwise.
                        ReadElement(accountTypeText, Navigator, "../BANKACCTFROM/ACCTTYPE2", true);
                    }
                    else
                    {
                        ReadElement(accountTypeText, Navigator, "../BANKACCTFROM/ACCTTYPE", true);
                    }
                    // Maps the text back to an index through accountTypeText.X; for example,
                    // SAVINGS gives 1. With no match, accountType keeps its earlier value.
                    for (index = 0; index < 4; index++)
                    {
                        skip = !accountTypeText.X(AccountTypes[index]);
                        if (!skip)
                        {
                            accountType = index;
                            break;
                        }
                    }
                    // These relative paths chain: ../BANKID and ../ACCTID are written relative to
                    // the ACCTTYPE element, and ../DTASOF relative to BALAMT, so reordering the
                    // reads changes what each path names.
                    ReadElement(bankId, Navigator, "../BANKID", true);
                    ReadElement(accountNumber, Navigator, "../ACCTID", true);
                    ReadElement(ledgerBalance, Navigator, "../../LEDGERBAL/BALAMT", true);
                    ReadElement(ledgerDate, Navigator, "../DTASOF", true);
                    skip = !Navigator.P("");
                    if (!skip)
                    {
                        ReadElement(availableBalance, Navigator, "../../AVAILBAL/BALAMT", true);
                        ReadElement(this.availableDate, Navigator, "../DTASOF", true);
                    }
                    else
                    {
                        // Without AVAILBAL, the balance and its date become "" rather than the "0"
                        // that ClearState sets.
                        availableBalance.N("");
                        this.availableDate.N("");
                    }
                    skip = !Navigator.P("");
                    if (!skip)
                    {
                        Navigator.l("../../BANKTRANLIST");
                        ReadElement(startDate, Navigator, "DTSTART", false);
                        // DTEND is looked up as ../DTEND after a DTSTART was found, and as DTEND
                        // otherwise; the ".." step runs when either date was found.
                        skip = startDate.w() <= 0;
                        if (!skip)
                        {
                            ReadElement(endDate, Navigator, "../DTEND", false);
                        }
                        else
                        {
                            ReadElement(endDate, Navigator, "DTEND", false);
                        }
                        skip = startDate.w() <= 0 && !(endDate.w() > 0);
                        if (!skip)
                        {
                            Navigator.l("..");
                        }
                        while (true)
                        {
                            // The bracket number is transactions.s() + 1, recomputed after each
                            // Add. Each StatementTransaction parses with this session passed in,
                            // and the loop stops at the first path Navigator.P rejects.
                            path.N("");
                            path.c(transactions.s() + 1);
                            path.o("]");
                            bool found = Navigator.P(path.v());
                            if (!found)
                            {
                                break;
                            }
                            added = new StatementTransaction();
                            transactions.Add(added);
                            transaction = (StatementTransaction)transactions.u();
                            Navigator.l(path.v());
                            transaction.Parse(Navigator, this);
                            Navigator.l("..");
                        }
                    }
                }
                else
                {
                    skip = !(GetStatementType() == 1);
                    if (!skip)
                    {
                        skip = !(this.I(Navigator.f(), "STMTENDTRNRS") == 0);
                        if (!skip)
                        {
                            CheckStatus("");
                        }
                        else
                        {
                            CheckStatus("");
                        }
                        // Closing responses read only CURDEF at the top level before walking the
                        // CLOSING[n] entries.
                        ReadElement(currency, Navigator, "STMTENDRS/CURDEF", true);
                        Navigator.l("..");
                        while (true)
                        {
                            // n is closings.s() + 1. closings is not cleared in this method or in
                            // ClearState, so parsing another closing response adds to the existing
                            // entries.
                            path.N("CLOSING[");
                            path.c(closings.s() + 1);
                            path.o("]");
                            bool found = Navigator.P(path.v());
                            if (!found)
                            {
                                break;
                            }
                            addedClosing = new StatementEntry();
                            closings.Add(addedClosing);
                            closing = (StatementEntry)closings.u();
                            Navigator.l(path.v());
                            closing.ReadFrom(Navigator, this);
                            Navigator.l("..");
                        }
                    }
                }
            }
            status = result;
            return status;
        }

        public override void LogEvent(string source, int level, string message, string detail)
        {
            // Forwards source, level and message to sink.a, without detail; no call is made when
            // there is no sink.
            bool skip = sink == null;
            if (!skip)
            {
                sink.a(source, level, message);
            }
        }

        public override void OnStatusMessage(int code, string message)
        {
            // Unlike CustomerRequest, there is no J check here; only a missing sink skips the
            // call.
            bool skip = sink == null;
            if (!skip)
            {
                sink.n(code, message);
            }
        }

        /// <summary>
        /// Handles three names. BankIdPresent returns "True" or "False" when setting.T() holds;
        /// otherwise it stores setting.P() in bankIdPresent and returns "". CorrectFITID and
        /// CorrectAction return the value from the entry that transactions.l(setting.d()) gives
        /// when setting.T() holds, and "" otherwise. Every other name goes to base.GetSetting.
        /// </summary>
        protected internal override string GetSetting(IOfxSetting setting)
        {
            string result = "";
            bool skip = !setting.B("BankIdPresent");
            if (!skip)
            {
                skip = !setting.T();
                if (!skip)
                {
                    result = bankIdPresent ? "True" : "False";
                }
                else
                {
                    bankIdPresent = setting.P();
                }
            }
            else
            {
                skip = !setting.B("CorrectFITID");
                if (!skip)
                {
                    skip = !setting.T();
                    if (!skip)
                    {
                        // The cast expects StatementTransaction entries; ParseStatements is the
                        // only method here that adds to transactions.
                        result = ((StatementTransaction)transactions.l(setting.d())).GetCorrectFitId();
                    }
                }
                else
                {
                    skip = !setting.B("CorrectAction");
                    if (!skip)
                    {
                        skip = !setting.T();
                        if (!skip)
                        {
                            result = ((StatementTransaction)transactions.l(setting.d())).GetCorrectAction();
                        }
                    }
                    else
                    {
                        result = base.GetSetting(setting);
                    }
                }
            }
            return result;
        }
    }
}
