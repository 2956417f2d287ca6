/*
 * Builds credit card statement requests and reads the matching responses for an OfxSession.
 * GetAuthToken and GetNewPassword set statement type 0 or 1, check the request with
 * ValidateStatementRequest and call SendRequest. WriteStatements supplies the request fields, and
 * ParseStatements fills the buffers and either the transactions list or the closings list from
 * Navigator. The accessors hand those values back, amounts through FormatAmount and balance dates
 * through FormatDate. Initialize and ResetSession both clear state through ResetResponseData, and
 * LogEvent and OnStatusMessage reach the owner only when it implements IImportListener.
 */
using System;

namespace OfxRequests
{
    /// <summary>
    /// Credit card statement request builder and response parser.
    /// </summary>
    internal sealed class CreditCardStatementParser : OfxSession
    {

        /// <summary>
        /// Zero-based index of the statement to read. ParseStatements turns a value n above 0 into
        /// the path "[n+1]", so 2 becomes "[3]"; 0 adds no index step. SetStatementIndex rejects
        /// negatives with code 432.
        /// </summary>
        private int statementIndex = 0;
        /// <summary>
        /// Shared by SetRequestMessageSetType and WriteStatements; WriteStatements hands it the
        /// five request parts.
        /// </summary>
        private OfxWriter writer = new OfxWriter();
        private TextBuffer accountId = new TextBuffer();
        private TextBuffer startDate = new TextBuffer();
        private TextBuffer reservedValue = new TextBuffer();
        private TextBuffer endDate = new TextBuffer();
        private TextBuffer reservedText = new TextBuffer();
        private TextBuffer availableBalance = new TextBuffer();
        /// <summary>
        /// The balance buffers are set to "0" by ClearState, while ParseStatements sets the
        /// available ones to "" when the response has no AVAILBAL.
        /// </summary>
        private TextBuffer availableBalanceDate = new TextBuffer();
        /// <summary>
        /// The two DateText buffers are only passed to FormatDate together with their raw date
        /// buffers.
        /// </summary>
        private TextBuffer availableBalanceDateText = new TextBuffer();
        private TextBuffer ledgerBalance = new TextBuffer();
        private TextBuffer ledgerBalanceDate = new TextBuffer();
        private TextBuffer ledgerBalanceDateText = new TextBuffer();
        private TextBuffer currency = new TextBuffer();

        internal StatementEntry closingStatement = new StatementEntry();

        /// <summary>
        /// Stays null unless the owner implements IImportListener; LogEvent and OnStatusMessage
        /// check it before forwarding.
        /// </summary>
        IImportListener listener = null;
        /// <summary>
        /// transactions is filled for statement type 0 and closings for type 1; GetUserId and
        /// GetUserPassword return them.
        /// </summary>
        EntryList transactions = new EntryList();
        EntryList closings = new EntryList();

        /// <summary>
        /// Initializes the parser and attaches the owner as listener when it is one.
        /// </summary>
        public CreditCardStatementParser(object owner, object context)
            : base(owner, context)
        {
            // The owner becomes the listener only when it implements IImportListener; otherwise
            // listener stays null and both forwarding methods do nothing.
            bool notListener = !(owner is IImportListener);
            if (notListener) { }
            else
            {
                listener = (IImportListener)owner;
            }
            // Initialize clears the request and response fields; any OfxException2 it raises is
            // caught here and passed to N.
            try
            {
                Initialize();
            }
            catch (OfxException2 ex)
            {
                N(ex);
            }// try-catch
        } // constructor

        /// <summary>
        /// WriteStatements and ValidateStatementRequest read this value back through GetAccountId.
        /// </summary>
        public void SetAccountId(string value) { accountId.N(value); }

        /// <summary>
        /// Passes value through ReadDate into endDate and returns ReadDate's result;
        /// WriteStatements emits DTEND only when endDate.w() is above 0.
        /// </summary>
        public int ReadEndDate(string value)
        {
            int result = ReadDate(endDate, value);
            return result;
        }

        /// <summary>
        /// Passes value through ReadDate into startDate and returns its result; startDate feeds
        /// DTSTART in WriteStatements and is read again by ParseStatements from BANKTRANLIST.
        /// </summary>
        public int SetFiId(string value)
        {
            int result = ReadDate(startDate, value);
            return result;
        }

        /// <summary>
        /// Accepts only index &gt;= 0; -1, for example, throws OfxException2 432 and leaves
        /// statementIndex unchanged.
        /// </summary>
        public void SetStatementIndex(int index)
        {
            bool valid = index >= 0;
            if (valid) { }
            else
            {
                throw new OfxException2(432, "Statement index is invalid.");
            }
            statementIndex = index;
        }

        /// <summary>
        /// Returns statementIndex, which ParseStatements uses to choose the statement path.
        /// </summary>
        public int GetTicks()
        {
            int result = statementIndex;
            return result;
        }

        public string GetAccountId()
        {
            string result = accountId.v();
            return result;
        }

        /// <summary>
        /// Returns the currency read from CURDEF.
        /// </summary>
        public string GetServerUrl()
        {
            string result = currency.v();
            return result;
        }

        /// <summary>
        /// Returns the available balance formatted by FormatAmount.
        /// </summary>
        public string GetFiOrganization()
        {
            string result = FormatAmount(availableBalance.v());
            return result;
        }

        /// <summary>
        /// Returns the ledger balance formatted by FormatAmount.
        /// </summary>
        public string GetAppId()
        {
            string result = FormatAmount(ledgerBalance.v());
            return result;
        }

        /// <summary>
        /// Formats the available balance date from its raw and text buffers through FormatDate.
        /// </summary>
        public string GetAppVersion()
        {
            string result = FormatDate(availableBalanceDateText, availableBalanceDate);
            return result;
        }

        /// <summary>
        /// Formats the ledger balance date from its raw and text buffers through FormatDate.
        /// </summary>
        public string GetOfxVersion()
        {
            string result = FormatDate(ledgerBalanceDateText, ledgerBalanceDate);
            return result;
        }

        public EntryList GetUserId()
        {
            EntryList result = transactions;
            return result;
        }

        public EntryList GetUserPassword()
        {
            EntryList result = closings;
            return result;
        }

        /// <summary>
        /// Runs from the constructor, so a new parser starts from the same cleared fields that
        /// ResetSession produces before its base call.
        /// </summary>
        private void Initialize()
        {
            ResetResponseData();
        }// Initialize

        /// <summary>
        /// Branches on OfxVersion.f with "1" and "2" and on statement type 0 or 1 before calling
        /// writer.l. It returns 0 in every case, and WriteStatements ignores the result.
        /// </summary>
        private int SetRequestMessageSetType()
        {
            int result;
            bool skip = !(OfxVersion.f("1"));
            if (!skip) {
                skip = !(GetStatementType() == 0);
                if (!skip) {
                    writer.l("");
                } else {
                    skip = !(GetStatementType() == 1);
                    if (!skip) {
                        writer.l(""); 
                    }
                }
            } else {
                skip = !(OfxVersion.f("2"));
                if (!skip) {
                    skip = !(GetStatementType() == 0);
                    if (!skip) {
                        writer.l("");
                    } else {
                        skip = !(GetStatementType() == 1);
                        if (!skip) {
                            writer.l("");
                        }
                    }
                }
            }
            result = 0;
            return result;
        }// SetRqMsgSetType

        /// <summary>
        /// Clears the account id, both dates and the statement index, then calls ClearState.
        /// Because ClearState is overridden here, balances and transactions are reset too before
        /// base.ClearState runs. Always returns 0.
        /// </summary>
        private int ResetResponseData()
        {
            SetAccountId("");
            ReadEndDate("");
            SetFiId("");
            SetStatementIndex(0);
            ClearState();
            int result = 0;
            return result;
        }//CleanupResponseData

        /// <summary>
        /// Balances go back to "0" while their dates and the currency are cleared; the result of
        /// base.ClearState is returned.
        /// </summary>
        public override int ClearState()
        {
            availableBalance.N("0");
            availableBalanceDate.N("");
            ledgerBalance.N("0");
            ledgerBalanceDate.N("");
            currency.N("");
            transactions.Clear();
            int result = base.ClearState();
            return result;
        }// CleanupResponseStmtSpecificData

        /// <summary>
        /// This class's data is cleared before base.ResetSession runs.
        /// </summary>
        public override void ResetSession()
        {
            ResetResponseData();
            base.ResetSession();
        }// CleanupRequestBlockData

        /// <summary>
        /// Throws 2000 when l(GetAccountId()) is 0, then throws 202 when images are requested with
        /// statement type 0; type 1 with images passes. The statement type must be set first, as
        /// GetAuthToken and GetNewPassword do.
        /// </summary>
        private void ValidateStatementRequest()
        {
            bool valid = !(l(GetAccountId()) == 0);
            if (!valid) {
                throw new OfxException2(2000, "Missing required field: CC Account Number is missing in the request.");
            }
            valid = !GetIncludeImages() || GetStatementType() != 0;
            if (!valid) {
                throw new OfxException2(202, "Transaction Images are not available for Credit Card statements.");
            }
        }// CheckStmtRqForMissingData

        /// <summary>
        /// Assembles five parts for writer.c in a fixed order: request id, account id, DTSTART
        /// text, DTEND text and image text. Each date part is filled only when its buffer's w() is
        /// above 0.
        /// </summary>
        public override void WriteStatements(TextBuffer output, bool wrap)
        {
            // Called first so the message set choice follows the current statement type before any
            // part is written.
            SetRequestMessageSetType();
            string[] parts = new string[5];
            // RequestId is read into parts[0] only after AppendRequestId(RequestId) has run.
            AppendRequestId(RequestId);
            parts[0] = RequestId.v();
            parts[1] = GetAccountId();
            TextBuffer startPart = new TextBuffer();
            bool skip = startDate.w() <= 0;
            if (!skip) {
                startPart.N("<DTSTART>"); 
                startPart.o(startDate.v());
                // </DTSTART> is added only when OfxVersion.f("2") is true; otherwise the tag is
                // left open and the line ends right after the value. DTEND below follows the same
                // rule.
                skip = !OfxVersion.f("2");
                if (!skip) {
                    startPart.o("</DTSTART>"); 
                }
                startPart.o("\r\n");
            }
            parts[2] = startPart.v();
            TextBuffer endPart = new TextBuffer();
            skip = endDate.w() <= 0;
            if (!skip) {
                endPart.N("<DTEND>");
                endPart.o(endDate.v());
                skip = !OfxVersion.f("2");
                if (!skip) {
                    endPart.o("</DTEND>"); 
                }
                endPart.o("\r\n");
            }
            parts[3] = endPart.v();
            TextBuffer imagePart = new TextBuffer();
            // The image part is considered only when images are requested and the statement type
            // is 1, the one combination ValidateStatementRequest lets through.
            skip = !GetIncludeImages() || !(GetStatementType() == 1);
            if (!skip) {
                imagePart.N(""); 
            }
            parts[4] = imagePart.v();
            skip = !wrap;
            if (!skip) {
                output.o(""); 
            }
            // writer.c receives all five parts with the count 5 and false; the wrap flag decides
            // only the calls on output before and after it.
            writer.c(output, parts, 5, false);
            skip = !wrap;
            if (!skip) {
                output.o("");
            }
        }// OutputRqStmtParamsStruct

        public int GetAuthToken()
        {
            // Type 0 is set before ValidateStatementRequest because its image check depends on the
            // type; SendRequest's result is returned unchanged.
            SetStatementType(0);
            ValidateStatementRequest();
            int result = SendRequest();
            return result;
        }// OFX300_CreditcardStmt

        public int GetNewPassword()
        {
            // Same steps as GetAuthToken, with statement type 1.
            SetStatementType(1);
            ValidateStatementRequest();
            int result = SendRequest();
            return result;
        }// OFX300_PendingCreditcardStmtTrn

        /// <summary>
        /// Chooses the statement type by which aggregate Navigator.P accepts: CCSTMTTRNRS/ gives 0
        /// and CCSTMTENDTRNRS/ gives 1. Type 0 then reads currency, account, balances and
        /// transactions; type 1 reads currency and the CCCLOSING entries. It returns 0 whenever it
        /// returns, since result changes only inside a catch that always throws.
        /// </summary>
        public override int ParseStatements()
        {
            int result = 0;
            TextBuffer path = new TextBuffer();
            // Navigator.l is called on CREDITCARDMSGSRSV1 only when Navigator.P accepts it.
            bool skip = !Navigator.P("CREDITCARDMSGSRSV1");
            if (!skip) {
                Navigator.l("CREDITCARDMSGSRSV1");
            }
            skip = !Navigator.P("CCSTMTTRNRS/");
            if (!skip) {
                SetStatementType(0);
                // For statementIndex n above 0 the path "[n+1]" goes to Navigator.l, so index 1
                // gives "[2]"; index 0 skips this step.
                skip = GetTicks() <= 0;
                if (!skip) {
                    path.N("[");
                    path.c(GetTicks() + 1);
                    path.o("]");
                    try {
                        Navigator.l(path.v());
                    } catch (OfxException2 ex) {
                        // Index must be invalid
                        result = ex.q();
                        // Code 207 from that step is reported as 432 Invalid StatementIndex; any
                        // other OfxException2 is rethrown wrapped in a new OfxException2.
                        skip = !(result == 207);
                        if (!skip) {
                            throw new OfxException2(432, "Invalid StatementIndex.");
                        }
                        throw new OfxException2(ex);
                    }
                }
            } else {
                skip = !Navigator.P("CCSTMTENDTRNRS/");
                if (!skip) {
                    SetStatementType(1);
                }
            }
            skip = !(GetStatementType() == 0);
            if (!skip) {
                // When I(Navigator.f(), "CCSTMTTRNRS") is 0, CheckStatus runs, and for n above 0
                // the "[n+1]" step is repeated after Navigator.l(".."), so the reads below start
                // from the chosen statement.
                skip = !(I(Navigator.f(), "CCSTMTTRNRS") == 0);
                if (!skip) {
                    CheckStatus("");
                    skip = GetTicks() <= 0;
                    if (!skip) {
                        Navigator.l("..");
                        path.N("[");
                        path.c(GetTicks() + 1);
                        path.o("]");
                        Navigator.l(path.v());
                    }
                } else {
                    CheckStatus("");
                }
                // Each path is written relative to the one before it, so these reads must keep
                // their order.
                ReadElement(currency, Navigator, "CCSTMTRS/CURDEF", true);
                ReadElement(accountId, Navigator, "../CCACCTFROM/ACCTID", true);
                ReadElement(ledgerBalance, Navigator, "../../LEDGERBAL/BALAMT", true);
                ReadElement(ledgerBalanceDate, Navigator, "../DTASOF", true);
                // Without AVAILBAL the available balance and its date are set to "" rather than to
                // the "0" that ClearState gives.
                skip = !Navigator.P("../../AVAILBAL/");
                if (!skip) {
                    ReadElement(availableBalance, Navigator, "../../AVAILBAL/BALAMT", true);
                    ReadElement(availableBalanceDate, Navigator, "../DTASOF", true);
                } else {
                    availableBalance.N("");
                    availableBalanceDate.N("");
                }
                skip = !Navigator.P("../../BANKTRANLIST");
                if (!skip) {
                    Navigator.l("../../BANKTRANLIST");
                    ReadElement(startDate, Navigator, "DTSTART", false);
                    // DTEND is read as ../DTEND when startDate.w() is above 0 and as DTEND
                    // otherwise.
                    skip = startDate.w() <= 0;
                    if (!skip) {
                        ReadElement(endDate, Navigator, "../DTEND", false);
                    } else {
                        ReadElement(endDate, Navigator, "DTEND", false);
                    }
                    // Navigator.l("..") runs before the transaction loop when either date buffer's
                    // w() is above 0.
                    skip = startDate.w() <= 0 && !(endDate.w() > 0);
                    if (!skip) {
                        Navigator.l("..");
                    }
                    // Each pass builds the path from transactions.s() + 1 and a closing bracket
                    // and stops when Navigator.P returns false. Otherwise it adds a
                    // StatementTransaction, calls Navigator.l on the path, lets the transaction
                    // Parse itself with this session and calls Navigator.l("..").
                    while (true) {
                        path.N("");
                        path.c(transactions.s() + 1);
                        path.o("]");
                        bool found = Navigator.P(path.v());
                        if (!found) {
                            break;
                        }
                        StatementTransaction transaction = new StatementTransaction();
                        transactions.Add(transaction);
                        StatementTransaction current = (StatementTransaction)transactions.u();
                        Navigator.l(path.v());
                        current.Parse(Navigator, this);
                        Navigator.l("..");
                    } // while
                } // if skip
            } else {
                skip = !(GetStatementType() == 1);
                if (!skip) {
                    skip = !(I(Navigator.f(), "CCSTMTENDTRNRS") == 0);
                    if (!skip) {
                        CheckStatus("");
                    } else {
                        CheckStatus(""); 
                    }
                    // Currency comes from CCSTMTENDRS/CURDEF, and Navigator.l("..") runs before
                    // the closings loop.
                    ReadElement(currency, Navigator, "CCSTMTENDRS/CURDEF", true);
                    Navigator.l("..");
                    // Works like the transaction loop, with paths made of "CCCLOSING[",
                    // closings.s() + 1 and "]". Each StatementEntry reads itself through ReadFrom
                    // with this session, which its formatting getters need.
                    while (true) {
                        path.N("CCCLOSING[");
                        path.c(closings.s() + 1);
                        path.o("]");
                        bool found = Navigator.P(path.v());
                        if (!found) {
                            break;
                        }
                        StatementEntry entry = new StatementEntry();
                        closings.Add(entry);
                        StatementEntry current = (StatementEntry)closings.u();
                        Navigator.l(path.v());
                        current.ReadFrom(Navigator, this);
                        Navigator.l("..");
                    } // while
                } // if skip
            }
            int parsed = result;
            return parsed;
        }// ParseResponseData

        /// <summary>
        /// Handles three setting names and passes any other to base.GetSetting. For StatementIndex,
        /// when setting.T() is true it returns statementIndex as text, so 3 gives "3"; otherwise it
        /// stores setting.R() in statementIndex. CorrectFITID and CorrectAction read the
        /// StatementTransaction at setting.d() in transactions when setting.T() is true. Every
        /// branch that returns no value ends with "".
        /// </summary>
        protected internal override string GetSetting(IOfxSetting setting)
        {
            bool skip = !(setting.B("StatementIndex"));
            if (!skip) {
                skip = !(setting.T());
                if (!skip) {
                    return string.Concat(statementIndex);
                }
                statementIndex = setting.R();
            } else {
                skip = !(setting.B("CorrectFITID"));
                if (!skip) {
                    skip = !(setting.T());
                    if (!skip) {
                        return ((StatementTransaction)transactions.l(setting.d())).GetCorrectFitId();
                    }
                } else {
                    skip = !(setting.B("CorrectAction"));
                    if (!skip) {
                        skip = !(setting.T());
                        if (!skip) {
                            return ((StatementTransaction)transactions.l(setting.d())).GetCorrectAction();
                        }
                    } else {
                        return base.GetSetting(setting);
                    }// if-else
                }// if-else
            }// if-else
            return "";
        }// GetOfxPara

        /// <summary>
        /// Forwards source, level and message to listener.x when a listener exists; details is not
        /// passed on.
        /// </summary>
        public override void LogEvent(string source, int level, string message, string details)
        {
            bool noListener = listener == null;
            if (!noListener) {
                listener.x(source, level, message);
            }
        }// InformProgress

        /// <summary>
        /// Forwards code and message to listener.F when a listener exists.
        /// </summary>
        public override void OnStatusMessage(int code, string message)
        {
            bool noListener = listener == null;
            if (!noListener) { 
                listener.F(code, message); 
            }
        }// InformProgressNewText
    }// class CreditCardStatementParser
}
