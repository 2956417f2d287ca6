/*
 * Evaluates spreadsheet-style criteria against cell values, and reads parts of a workbook package
 * into lookup tables. CriteriaFactory turns a compare value or criteria text into one of four
 * ICriterion types, and each holds a shared CriteriaOperator that interprets either a match result
 * or a signed difference. SheetElementReader passes itself to a LogWriterBase as sink. Its
 * callbacks forward element names to OnElementStart and OnElementEnd overrides, and they add
 * character data to textBuffer only while collecting is set. WorkbookReader2 and
 * RelationshipsReader together map a sheet name to the part path that SheetReader opens, and
 * SheetReader hands out buffered cells one at a time; StylesReader and SharedStringsReader resolve
 * a cell's style and shared-string indexes. CellStyle and CellRange2 hold style and range values.
 */
using System;

namespace App.Failures
{
    internal sealed class CriteriaFactory
    {
        /// <summary>
        /// Typed bool, double and Sentinel values become criteria at once with the Empty operator,
        /// so they never carry a comparison. Every other value is formatted to a string, checked
        /// for a leading operator, and then tried as boolean, number and Sentinel text, in that
        /// order, before it falls back to a wildcard text criterion. For example, "&gt;=5" parses
        /// as GreaterOrEqual and, if the remaining text converts to 5, it yields
        /// NumberCriterion(GreaterOrEqual, 5).
        /// </summary>
        public static ICriterion CreateCriteria(object compareValue, bool caseInsensitive)
        {
            bool isbool = (compareValue is bool);
            if (isbool)
                return new BooleanCriterion(CriteriaOperator.Empty, (bool)compareValue);
            bool isdouble = (compareValue is double);
            if (isdouble)
                return new NumberCriterion(CriteriaOperator.Empty, (double)compareValue, caseInsensitive);
            bool iserror = (compareValue is Sentinel);
            if (iserror)
                return new ErrorCriterion(CriteriaOperator.Empty, (Sentinel)compareValue);
            // Null, strings and all other non-typed values are made into a string here, because
            // operator parsing works only on text.
            string stringValue = ValueFormatter.d(compareValue);
            CriteriaOperator op = CriteriaOperator.Parse(stringValue);
            // When an operator was found, PathUtil.K receives the symbol's length (1 for "=", 2
            // for "<>"). The string it returns is the one that the boolean, number, error and text
            // tests below receive.
            if (op != CriteriaOperator.Empty)
                stringValue = PathUtil.K(stringValue, op.GetOperand().Length);

            // The one-element arrays serve as out parameters, and index 0 is read only after the
            // conversion call returns true.
            bool[] boolResult = new bool[] {
                false
            };
            // The order matters: text that the boolean test accepts never reaches the number test,
            // and text that converts to a number is never tried as a Sentinel or as wildcard text.
            bool isboolbool = ValueFormatter.I(stringValue, boolResult, caseInsensitive, false, false, false, true);
            if (isboolbool)
                return new BooleanCriterion(op, boolResult[0]);

            double[] numberResult = new double[] {
                0
            };
            bool isdoubledouble = ValueFormatter.d((object)stringValue, numberResult, caseInsensitive, false, true, false, true, false);
            if (isdoubledouble)
                return new NumberCriterion(op, numberResult[0], caseInsensitive);
            Sentinel errorValue = Sentinel.Y(stringValue);
            // A null from Sentinel.Y means the text did not resolve to a Sentinel, so control
            // falls through to the text criterion.
            if (errorValue != null)
                return new ErrorCriterion(op, errorValue);
            // Text criteria are always built case-insensitive and anchored at the start, whatever
            // the caseInsensitive argument is; that argument reaches only the conversion calls and
            // NumberCriterion.
            return new TextCriterion(op, stringValue, true, true);
        }
    }

    /// <summary>
    /// Exactly seven instances exist, and each is a static field built through the private
    /// constructor. The switch statements compare the integer code rather than the instance, so a
    /// code must stay in step with every case label that tests it.
    /// </summary>
    internal sealed class CriteriaOperator
    {
        private int code;
        private string symbol;

        private CriteriaOperator(int op, string desc)
        {
            code = op;
            symbol = desc;
        }

        public int GetOperatorCode()
        {
            int result = code;
            return result;
        }

        public string GetOperand()
        {
            string result = symbol;
            return result;
        }

        /// <summary>
        /// Empty and Equal pass the match result through and NotEqual inverts it. Ordering
        /// operators return false, because a yes/no match has no order.
        /// </summary>
        public bool EvaluateBool(bool p1)
        {
            switch (code)
            {
                case 0:
                case 1:
                {
                    return p1;
                }
                case 2/*NOT EQUALS*/:
                {
                    return !p1;
                }
            }
            return false;
        }

        /// <summary>
        /// The argument is a difference or comparison result (cell minus criterion), and it is
        /// tested against zero. For example, a cell of 7 against "&gt;5" gives 7 - 5 = 2, and 2
        /// &gt; 0 is true. Empty behaves exactly like Equal.
        /// </summary>
        public bool EvaluateNumber(double p1)
        {
            switch (code)
            {
                case 0:
                case 1:
                {
                    return p1 == 0;
                }
                case 2/*NOT EQUALS*/:
                {
                    return p1 != 0;
                }
                case 4/*小于*/:
                {
                    return p1 < 0;
                }
                case 3/*小于等于*/:
                {
                    return p1 <= 0;
                }
                case 5/*大于*/:
                {
                    return p1 > 0;
                }
                case 6/*大于等于*/:
                {
                    return p1 >= 0;
                }
            }
            return false;
        }

        /// <summary>
        /// At most two leading characters are read, and the two-character forms are tested before
        /// the one-character form: "&gt;=" before "&gt;", and "&lt;=" or "&lt;&gt;" before "&lt;".
        /// Any other first character yields Empty, so the whole text stays the operand. Only the
        /// first character decides "=", so "=&gt;" parses as Equal, and "&lt;" alone gives Less.
        /// </summary>
        public static CriteriaOperator Parse(string t)
        {
            int length = t.Length;
            if (length == 0)
                return CriteriaOperator.Empty;
            char ca0 = t[0];
            switch (ca0)
            {
                case '=':
                return CriteriaOperator.Equal;
                case '>':
                {
                    if (length > 1 && t[1] == '=')
                        return CriteriaOperator.GreaterOrEqual;
                    return CriteriaOperator.Greater;
                }
                case '<':
                {
                    if (length > 1)
                    {
                        ca0 = t[1];
                        switch (ca0)
                        {
                            case '=':
                            return CriteriaOperator.LessOrEqual;
                            case '>':
                            return CriteriaOperator.NotEqual;
                        }
                    }
                    return CriteriaOperator.Less;
                }
            }
            return CriteriaOperator.Empty;
        }

        /// <summary>
        /// Code 0 shares the equality branches of both Evaluate methods, and the factory skips the
        /// PathUtil.K step for it because its symbol is empty.
        /// </summary>
        public static CriteriaOperator Empty = new CriteriaOperator(0, "");

        public static CriteriaOperator Equal = new CriteriaOperator(1, "=");

        public static CriteriaOperator NotEqual = new CriteriaOperator(2, "<>");

        public static CriteriaOperator LessOrEqual = new CriteriaOperator(3, "<=");

        public static CriteriaOperator Less = new CriteriaOperator(4, "<");

        public static CriteriaOperator Greater = new CriteriaOperator(5, ">");

        public static CriteriaOperator GreaterOrEqual = new CriteriaOperator(6, ">=");
    }

    /// <summary>
    /// Compares a cell with a fixed number using the signed difference, cell value minus criterion
    /// value.
    /// </summary>
    internal sealed class NumberCriterion : ICriterion
    {
        private bool caseInsensitive;

        private CriteriaOperator op;

        private double value;

        public NumberCriterion(CriteriaOperator op, double d, bool ci)
        {
            this.op = op;
            value = d;
            caseInsensitive = ci;
        }

        /// <summary>
        /// String cells get special handling before conversion. With Empty or Equal they fall
        /// through and may still match if the string converts. NotEqual returns true without
        /// converting, and ordering operators return false. For example, with a criterion of "=10",
        /// a cell of 10.0 gives a difference of 0 and matches.
        /// </summary>
        public bool Matches(object pCell)
        {
            double[] numberResult = new double[] {
                0
            };
            bool pcellstring = (pCell is string);
            if (pcellstring)
                switch (op.GetOperatorCode())
                {
                    case 0:
                    case 1:
                        break;
                    case 2/*NOT EQUALS*/:
                        return true;
                    default:
                        return false;
                }
            bool converted = ValueFormatter.d(pCell, numberResult, caseInsensitive, false, true, false, true, false);
            // A failed conversion means no match under every operator, NotEqual included, for any
            // cell that is not a string.
            if (!converted)
                return false;
            return op.EvaluateNumber(numberResult[0] - value);
        }
    }

    /// <summary>
    /// Stores the bool as 0 or 1 so that comparisons can reuse EvaluateNumber. For example, a
    /// criterion of FALSE with "&gt;" matches TRUE cells, because 1 - 0 = 1 &gt; 0.
    /// </summary>
    internal sealed class BooleanCriterion : ICriterion
    {
        private CriteriaOperator op;

        private int value;

        public BooleanCriterion(CriteriaOperator o, bool value)
        {
            op = o;
            this.value = value?1:0;
        }

        public bool Matches(object cell)
        {
            // Only cells that are real bool values can match; a string cell such as "TRUE" returns
            // false here.
            bool paBool = (cell is bool);
            if (paBool)
            {
                bool b = (bool)cell;
                int o = b?1:0;
                return op.EvaluateNumber(o - value);
            }
            return false;
        }
    }

    /// <summary>
    /// Compares Sentinel cells by the integers that their e() member returns, and never matches a
    /// non-Sentinel cell.
    /// </summary>
    internal sealed class ErrorCriterion : ICriterion
    {
        private CriteriaOperator op;

        private int errorCode;

        public ErrorCriterion(CriteriaOperator op, Sentinel value)
        {
            this.op = op;
            errorCode = value.e();
        }

        public bool Matches(object pCell)
        {
            bool pcellerror = (pCell is Sentinel);
            if (pcellerror)
            {
                // If the criterion's code equals that of Sentinel.n or Sentinel.J, or if the cell
                // is one of those two instances, there is no match under any operator, NotEqual
                // included. The criterion side is checked by code and the cell side by reference.
                if ((errorCode == Sentinel.n.e() || errorCode == Sentinel.J.e() || (pCell == Sentinel.J || pCell == Sentinel.n)))
                {
                    return false;
                }
                int o = ((Sentinel)pCell).e();
                // The sign of the code difference decides ordering operators in the same way as
                // for numbers.
                return op.EvaluateNumber(o - errorCode);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Matches string cells either with a wildcard regex or with a plain string comparison. The
    /// pattern is lowercased at construction when caseInsensitive is set, and Matches and
    /// IndexOfMatch lowercase the cell text to fit it.
    /// </summary>
    internal sealed class TextCriterion : ICriterion
    {
        private CriteriaOperator op;
        private string pattern;

        private System.Text.RegularExpressions.Regex regex;
        private bool anchorStart;
        private bool caseInsensitive;

        public TextCriterion(CriteriaOperator op, string value, bool caseInsensitive, bool anchorStart)
        {
            this.op = op;
            this.caseInsensitive = caseInsensitive;
            if (caseInsensitive)
                value = value.ToLower();
            pattern = value;
            this.anchorStart = anchorStart;
            // Only Empty, Equal and NotEqual try for a regex, so ordering operators always compare
            // with CompareTo, and "*" and "?" stay literal for them.
            switch (op.GetOperatorCode())
            {
                case 0:
                case 1:
                case 2/*NOT EQUALS*/:
                    regex = BuildRegex();
                    break;
            }
        }

        /// <summary>
        /// Builds regex text from the pattern: "?" gives ".", "*" gives ".*", "~" before "*" or "?"
        /// gives an escaped literal, and regex metacharacters are escaped. For example, "a*b.c"
        /// becomes "^a.*b\.c". Only the start is anchored, so IsMatch also accepts longer text:
        /// "^a." matches "abc". When no wildcard or escaped wildcard occurs, it returns null so
        /// that plain text uses string comparison.
        /// </summary>
        private System.Text.RegularExpressions.Regex BuildRegex()
        {
            XmlBuilder sbT = new XmlBuilder();
            if (anchorStart)
            {
                sbT.Bn("^");
            }
            bool flag = false;
            char c;
            for (int i = 0; i < pattern.Length; i++)
            {
                c = pattern[i];
                switch (c)
                {
                    case '?':
                        flag = true;
                        sbT.Bn('.');
                        break;
                    case '*':
                        flag = true;
                        sbT.Bn(".*");
                        break;
                    // When "~" precedes "*" or "?", i++ consumes that character. Before any other
                    // character, or at the end, the "~" is kept as is, and the next character is
                    // handled on its own in the next iteration.
                    case '~':
                        if ((i + 1) < pattern.Length)
                        {
                            c = pattern[i + 1];
                            switch (c)
                            {
                                case '*':
                                case '?':
                                    flag = true;
                                    sbT.Bn("\\").Bn(c);
                                    i++;
                                    break;
                                default:
                                    sbT.Bn("~");
                                    break;
                            }
                        }
                        else
                        {
                            sbT.Bn("~");
                        }
                        break;
                    case '.':
                    case '$':
                    case '^':
                    case '{':
                    case '[':
                    case '(':
                    case ')':
                    case '|':
                    case '+':
                    case '\\':
                    case ']':
                    case '}':
                    case '/':
                        sbT.Bn("\\").Bn(c);
                        break;
                    default:
                        sbT.Bn(c);
                        break;
                }
            }

            // flag is also set for "~*" and "~?", so a pattern that holds only escaped wildcards
            // still gets a regex, one that matches the literal character.
            if (flag)
            {
                // Singleline lets "." and ".*" cross newlines inside the cell text.
                return new System.Text.RegularExpressions.Regex(sbT.ToString(), System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null cell matches only under Empty or Equal, and only when the pattern is empty. A
        /// non-string cell never matches. When the cell and the pattern are both empty, Empty and
        /// NotEqual match but Equal does not. So criterion "" matches an empty string, and "="
        /// (Equal with an empty pattern) matches a null cell but not an empty string.
        /// </summary>
        public bool Matches(object pCell)
        {
            if (pCell == null)
            {
                switch (op.GetOperatorCode())
                {
                    case 0:
                    case 1:
                    {
                        return pattern.Length == 0;
                    }
                    default:
                    {
                        return false;
                    }
                }
            }
            bool celltypestring = (pCell is string);
            if (!celltypestring)
                return false;

            string s = (string)pCell;
            if (caseInsensitive)
                s = s.ToLower();
            if ((s.Length == 0 && pattern.Length == 0))
            {
                switch (op.GetOperatorCode())
                {
                    case 0:
                    {
                        return true;
                    }
                    case 1:
                    {
                        return false;
                    }
                    case 2/*NOT EQUALS*/:
                    {
                        return true;
                    }
                    default:
                    {
                        return false;
                    }
                }
            }
            // The regex match result goes through EvaluateBool, so NotEqual inverts it.
            if (regex != null)
                return op.EvaluateBool(regex.IsMatch(s));
            // String.CompareTo gives a negative, zero or positive culture-aware result, and only
            // its sign matters. For example, the cell "a" against "<b" gives a negative value, so
            // the cell matches.
            return op.EvaluateNumber((double)s.CompareTo(pattern));
        }

        /// <summary>
        /// Returns -1 when ValueFormatter.HL(s) is true or pos is outside the string. Without a
        /// regex it returns s.IndexOf(pattern, pos); with a regex it returns the index of the first
        /// match found from pos.
        /// </summary>
        public int IndexOfMatch(string s, int pos)
        {
            if ((ValueFormatter.HL(s) || pos < 0 || pos >= s.Length))
                return -1;
            if (caseInsensitive)
                s = s.ToLower();
            if (regex == null)
                return s.IndexOf(pattern, pos);

            System.Text.RegularExpressions.MatchCollection matches = regex.Matches(s, pos);
            if (matches.Count <= 0)
                return -1;

            return matches[0].Index;
        }
    }

    /// <summary>
    /// Base for the package part readers. The constructor registers the object as its reader's sink
    /// and builds a StringLookup over the object and fields, which subclasses query with context.jB
    /// and an attribute name. textBuffer collects character data only while collecting is true.
    /// Each subclass turns collecting on and off around the elements whose text it wants.
    /// </summary>
    internal abstract class SheetElementReader : IPathWriter, IContentSink
    {
        protected internal LogWriterBase reader;

        protected internal StringLookup context;

        protected internal XmlBuilder textBuffer;

        protected internal object state;

        protected internal bool collecting;

        protected internal SheetElementReader(LogWriterBase reader, object fields)
        {
            this.reader = reader;
            // The sink is registered before any subclass constructor calls reader.Start, so
            // callbacks can reach this object once reading begins.
            this.reader.SetSink(this);
            state = fields;
            context = new StringLookup(this, fields);
            context.jj("CacheContent=false");
            context.jj("CheckPendingException=false");
            context.L(false);
            context.M(false);
            textBuffer = new XmlBuilder();
            collecting = false;
        }

        /// <summary>
        /// Calls reader.Finish. SheetReader calls reader.Finish directly and uses its bool result
        /// as the condition that ends its read loops.
        /// </summary>
        public virtual void FinishReading()
        {
            reader.Finish();
        }

        public void AddLiteral(string propertyName)
        {
            context.jy(propertyName);
        }

        public virtual void OnElementStart(string name, bool isStart)
        {
        }

        public virtual void OnElementEnd(string name, bool isStart)
        {
        }

        /// <summary>
        /// These interface callbacks are ignored. Only WritePathFlagged, WritePathRecord, WritePath
        /// and WriteRoot drive the subclasses.
        /// </summary>
        public void WriteFolder(string prefix)
        {
        }

        public void WriteFile(string uri)
        {
        }

        public void WritePathIndexed(int flags, string name)
        {
        }

        public void WritePathList(string name, string[] pairs)
        {
        }

        public void WriteLink(string val)
        {
        }

        public void WriteTarget(string value)
        {
        }

        public void WritePathPair(string name, string value)
        {
        }

        public void WritePathNamed(string prefix, string uri)
        {
        }

        /// <summary>
        /// For a name with a colon such as "x:sheet", offset is 1 and PathUtil.K receives 2.
        /// Overrides test names with Equals against literals such as "sheet" or "row", so the name
        /// they receive must match those literals exactly.
        /// </summary>
        public void WritePathFlagged(string namespaceURI, string localName, string qName, bool isEmptyElement)
        {
            int offset = localName.IndexOf(":");
            if (offset >= 0)
            {
                localName = PathUtil.K(localName, offset + 1);
            }
            this.OnElementStart(localName, isEmptyElement);
        }

        public void WritePathRecord(string namespaceURI, string localName, string qName, bool isEmptyElement)
        {
            int offset = localName.IndexOf(":");
            if (offset >= 0)
            {
                localName = PathUtil.K(localName, offset + 1);
            }
            this.OnElementEnd(localName, isEmptyElement);
        }

        /// <summary>
        /// Text arriving while collecting is false is dropped, so only text inside elements that a
        /// subclass opted into is kept.
        /// </summary>
        public virtual void WritePath(string value)
        {
            if (collecting)
                textBuffer.Bn(value);
        }

        public virtual void WriteRoot(string value)
        {
            if (collecting)
                textBuffer.Bn(value);
        }

        /// <summary>
        /// Disposes the lookup first and then calls reader.Start with no arguments.
        /// </summary>
        public void Release()
        {
            context.Dispose();
            reader.Start();
        }
    }

    /// <summary>
    /// Reads the workbook part into three parallel lists (uppercased sheet names, sheet ids and
    /// relation ids) that share one index per sheet element. It also registers non-hidden defined
    /// names with a FormulaEngine configured to use this object. The interface members below return
    /// fixed limits or do nothing.
    /// </summary>
    internal class WorkbookReader2 : SheetElementReader, SheetHost, ConfigRecord, WriterBase
    {
        private RowSource<string> sheetNames;

        private RowSource<string> sheetIds;

        private RowSource<string> relationIds;

        private FormulaEngine engine;

        private string definedName;

        private string localSheetId;

        private string hiddenFlag;

        private bool date1904 = false;

        public WorkbookReader2(LogWriterBase reader, object fields) : base(reader, fields)
        {
            base.reader.Start("xl/workbook.xml");
            sheetNames = new RowSource<string>();
            sheetIds = new RowSource<string>();
            relationIds = new RowSource<string>();
            engine = new FormulaEngine(this);
            engine.StrictErrors = true;
            engine.SetConfig(this);
        }

        /// <summary>
        /// Names are stored uppercased, so this lookup ignores case: "Sheet1" and "SHEET1" find the
        /// same entry. Error 553 is thrown when StringUtil2.TU reports the argument and when no
        /// sheet has that name.
        /// </summary>
        public string GetRelationId(string p1)
        {
            if (StringUtil2.TU(p1))
            {
                throw new ProcessingException(553, "You must specify a sheet name");
            }
            int offset = sheetNames.IndexOf(p1.ToUpper());
            if (offset > -1)
            {
                return this.relationIds.U(offset);
            }
            else
            {
                throw new ProcessingException(553, "Sheet not exist: " + p1);
            }
        }

        public override void OnElementStart(string name, bool isStart)
        {
            if (name.Equals("sheet"))
            {
                // Each sheet element adds exactly one entry to each of the three lists, and this
                // keeps position i in every list pointing to the same sheet.
                sheetNames.Add(CellUtil.xk(base.context.jB("name")).ToUpper());
                sheetIds.Add(base.context.jB("sheetId"));
                relationIds.Add(base.context.jB("id"));
            }
            else if (name.Equals("workbookPr"))
            {
                // The literals "1" and "true" are accepted. Besides setting the flag, this marks
                // the formula engine as suspended.
                if ("1".Equals(base.context.jB("date1904")) || "true".Equals(base.context.jB("date1904")))
                {
                    this.date1904 = true;
                    engine.IsSuspended = true;
                }
            }
            else if (name.Equals("definedName"))
            {
                // The attributes are stored until the matching end element, and collecting is
                // turned on so that the name's formula text builds up in textBuffer.
                definedName = base.context.jB("name");
                localSheetId = base.context.jB("localSheetId");
                hiddenFlag = base.context.jB("hidden");
                collecting = true;
            }
        }

        public override void OnElementEnd(string name, bool start)
        {
            if (name.Equals("definedName"))
            {
                // Only the literal "1" skips registration, so a hidden value of "true" is still
                // registered.
                if (!"1".Equals(hiddenFlag))
                {
                    engine.DefineName(CellUtil.xk(definedName), CellUtil.xk(this.textBuffer.ToString()), true, localSheetId);
                }
                // Turning collecting off keeps text outside definedName elements from joining the
                // next formula.
                collecting = false;
                textBuffer.x(0);
            }
        }

        public string ResolveDefinedName(string p1)
        {
            string ret = engine.GetNameFormula(p1);
            return ret;
        }

        public bool GetDate1904()
        {
            bool result = this.date1904;
            return result;
        }

        /// <summary>
        /// Returns -1 when the name is unknown or when converting the stored id throws. The name is
        /// uppercased to match the stored form.
        /// </summary>
        public int GetSheetId(string sheetName)
        {
            int offset = sheetNames.IndexOf(sheetName.ToUpper());
            try
            {
                if (offset > -1)
                {
                    return StringUtil2.pu(sheetIds.U(offset), -1);
                }
            }
            catch (System.Exception)
            {
            }
            return -1;
        }

        public string GetSheetNameById(int p1)
        {
            // string.Concat turns the int into its decimal text, for example 3 into "3", because
            // ids are stored as the attribute strings. The uppercased name is returned, or "" when
            // nothing matches.
            int offset = sheetIds.IndexOf(string.Concat(p1));
            if (offset > -1)
            {
                return sheetNames.U(offset);
            }
            else
            {
                return "";
            }
        }

        public string GetSheetNameAt(int p1)
        {
            // The lists grow together, so checking the index against sheetIds.O() also bounds the
            // read from sheetNames.
            if ((p1 >= 0 && p1 < sheetIds.O()))
            {
                return sheetNames.U(p1);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// These limits ignore the sheet argument. The same numbers appear in CellRange2.ParseInto
        /// and in SheetReader's column clamp.
        /// </summary>
        public int GetMaxRows(int p1)
        {
            return 1048575;
        }

        public int GetMaxColumns(int p1)
        {
            return 16383;
        }

        /// <summary>
        /// Cell access and list updates are stubs here: reads return null and writes have no
        /// effect.
        /// </summary>
        public object GetCell(int p1, int p2, int p3)
        {
            return null;
        }

        public void SetCellText(int p1, int p2, int p3, string p4)
        {
        }

        public void SetCellNumber(int p1, int p2, int p3, int p4)
        {
        }

        public object GetRowValues(object[] p1)
        {
            return null;
        }

        public void SetListValues(string p1, string p2, string[] p3)
        {
        }
    }

    /// <summary>
    /// Reads one sheet part, whose path comes from the workbook's relation id and the relationships
    /// map. Cells are buffered as CellRecord objects when each "c" element ends. MoveNext feeds
    /// them out one at a time, and reader.Finish is called for more whenever the buffer runs out.
    /// Getters need a current cell, which requires a true MoveNext first.
    /// </summary>
    internal class SheetReader : SheetElementReader
    {
        internal sealed class CellRecord
        {
            /// <summary>
            /// RowIndex is zero-based and taken from the row's r attribute minus 1. ColumnIndex is
            /// whatever CellUtil.s returns for the cell's r attribute.
            /// </summary>
            public int RowIndex;

            public int ColumnIndex;

            public string Value;

            /// <summary>
            /// Defaults to "n" when the cell has no t attribute; StyleIndex keeps the raw s
            /// attribute text.
            /// </summary>
            public string DataType;

            public string StyleIndex;
        }

        private string cellType;

        private string cellStyle;

        private string dimension;

        private ObjectList columnStyles;

        private string sheetName;

        private int currentRow = -1;

        private int currentColumn = -1;

        private ObjectList cells = new ObjectList();

        private SheetReader.CellRecord currentCell = null;

        /// <summary>
        /// Starting at -1 makes the first MoveNext look at index 0, including cells already
        /// buffered by WaitForReference.
        /// </summary>
        private int position = -1;

        private int phoneticState = 0;

        public SheetReader(LogWriterBase reader, object fields, string sheetName, WorkbookReader2 workbook, RelationshipsReader tgt) : base(reader, fields)
        {
            string name = ResolveSheetPath(sheetName, workbook, tgt);
            base.reader.Start(name);
            columnStyles = new ObjectList();
            this.sheetName = sheetName;
        }

        /// <summary>
        /// Returns the next buffered cell if one remains. Otherwise it starts a new buffer at
        /// position 0 and keeps calling reader.Finish until end callbacks have added a cell or
        /// Finish returns false. After a false return, currentCell is null, so the getters throw
        /// 551.
        /// </summary>
        public bool MoveNext()
        {
            position++;
            if (position < cells.O())
            {
                currentCell = (SheetReader.CellRecord)cells.c(position);
                return true;
            }
            else
            {
                cells = new ObjectList();
                position = 0;
                while (cells.O() <= 0 && base.reader.Finish())
                {
                }
                if (cells.O() > 0)
                {
                    currentCell = (SheetReader.CellRecord)cells.c(position);
                    return true;
                }
                else
                {
                    currentCell = null;
                    return false;
                }
            }
        }

        public string GetSheetId()
        {
            string name = this.sheetName;
            return name;
        }

        public int GetColumnIndex()
        {
            EnsureCurrentCell();
            int column = currentCell.ColumnIndex;
            return column;
        }

        public int GetRowIndex()
        {
            EnsureCurrentCell();
            int row = currentCell.RowIndex;
            return row;
        }

        /// <summary>
        /// Only "n" cells are examined. Their style comes from the cell's s attribute, or else from
        /// the column style stored for their column index. A style index that fails to convert
        /// falls back to format 0. If CellUtil.xJ accepts the format code, "date" is returned;
        /// otherwise the stored DataType is returned.
        /// </summary>
        public string GetCellStyleFormat(StylesReader styles)
        {
            EnsureCurrentCell();
            if ("n".Equals(currentCell.DataType))
            {
                string formatID = null;
                if (!StringUtil2.TU(currentCell.StyleIndex))
                {
                    try
                    {
                        formatID = styles.GetFormatCode(StringUtil2.pu(currentCell.StyleIndex, 0));
                    }
                    catch (System.Exception)
                    {
                        formatID = styles.GetFormatCode(0);
                    }
                }
                else if (currentCell.ColumnIndex < columnStyles.O())
                {
                    object o = columnStyles.a(currentCell.ColumnIndex);
                    if (o != null)
                    {
                        formatID = styles.GetFormatCode((int)o);
                    }
                }
                if (!StringUtil2.TU(formatID) && CellUtil.xJ(formatID))
                {
                    return "date";
                }
            }
            return currentCell.DataType;
        }

        /// <summary>
        /// Shared-string cells ("s") look up their text by index, and index text that fails to
        /// convert falls back to entry 0. Every other type returns the raw value.
        /// </summary>
        public string GetStringValue(SharedStringsReader sst)
        {
            EnsureCurrentCell();
            if ("s".Equals(currentCell.DataType) && !StringUtil2.TU(currentCell.Value))
            {
                try
                {
                    return sst.GetText(StringUtil2.pu(currentCell.Value, 0));
                }
                catch (System.Exception)
                {
                    return sst.GetText(0);
                }
            }
            return currentCell.Value;
        }

        /// <summary>
        /// Same lookup as GetStringValue, but through GetRichText.
        /// </summary>
        public string GetDisplayText(SharedStringsReader sst)
        {
            EnsureCurrentCell();
            if ("s".Equals(currentCell.DataType) && !StringUtil2.TU(currentCell.Value))
            {
                try
                {
                    return sst.GetRichText(StringUtil2.pu(currentCell.Value, 0));
                }
                catch (System.Exception)
                {
                    return sst.GetRichText(0);
                }
            }
            return currentCell.Value;
        }

        public override void OnElementStart(string name, bool start)
        {
            if (name.Equals("row"))
            {
                try
                {
                    // r is taken as one-based, so r="1" gives row 0. Any failure, a missing or
                    // non-numeric attribute included, is wrapped in a ProcessingException.
                    currentRow = StringUtil2.pu(context.jB("r"), 0) - 1;
                }
                catch (System.Exception e)
                {
                    throw new ProcessingException(e);
                }
            }
            else if (name.Equals("c"))
            {
                // textBuffer.x(0) is called for each new cell before its value text arrives, and
                // OnElementEnd later tests the buffer to decide whether to keep the cell.
                base.textBuffer.x(0);
                currentColumn = CellUtil.s(context.jB("r"));
                this.cellType = context.jB("t");
                if (StringUtil2.TU(this.cellType))
                {
                    this.cellType = "n";
                }
                cellStyle = context.jB("s");
            }
            else if (name.Equals("v"))
            {
                collecting = true;
            }
            else if (name.Equals("dimension"))
            {
                dimension = context.jB("ref");
            }
            else if (name.Equals("col"))
            {
                string style = context.jB("style");
                string min = context.jB("min");
                string max = context.jB("max");
                if ((!style.Equals("") && !min.Equals("") && !max.Equals("")))
                {
                    int maxInt = Math.Min(int.Parse(max), 16383 + 1);
                    int minInt = Math.Max(int.Parse(min), 1);
                    int styleInt = int.Parse(style);
                    for (int i = minInt - 1; i < maxInt; i++)
                    {
                        CellUtil.Y(columnStyles, i);
                        columnStyles.R(styleInt, i);
                    }
                }
            }
            else if (name.Equals("rPh"))
            {
                // While inside rPh, t elements are not collected, so that run's text stays out of
                // the cell value. The state is reset at the rPh end and at each cell end.
                phoneticState = 1;
            }
            else if (name.Equals("t") && phoneticState != 1)
            {
                collecting = true;
            }
            else if (name.Equals("extLst"))
            {
                collecting = true;
            }
        }

        public override void OnElementEnd(string name, bool start)
        {
            if (name.Equals("v") || name.Equals("t") || name.Equals("extLst"))
            {
                collecting = false;
            }
            else if (name.Equals("rPh"))
            {
                phoneticState = 0;
            }
            else if (name.Equals("c"))
            {
                // A cell is recorded only when textBuffer.L() is positive; otherwise no CellRecord
                // is made and MoveNext never sees the cell.
                if (textBuffer.L() > 0)
                {
                    SheetReader.CellRecord cell = new SheetReader.CellRecord();
                    cell.RowIndex = currentRow;
                    cell.ColumnIndex = currentColumn;
                    cell.Value = CellUtil.xk(textBuffer.ToString());
                    cell.DataType = this.cellType;
                    cell.StyleIndex = cellStyle;
                    cells.Add(cell);
                }
                // These resets keep one cell's type and style from carrying into the next.
                phoneticState = 0;
                cellStyle = null;
                this.cellType = null;
            }
        }

        /// <summary>
        /// Pulls input until the dimension element has been seen or the input ends, and returns
        /// null if it never appears. Cells read along the way stay buffered for MoveNext.
        /// </summary>
        public string WaitForReference()
        {
            while (dimension == null && base.reader.Finish())
            {
            }
            return dimension;
        }

        /// <summary>
        /// Despite its name, styleId indexes columnStyles, so it is a zero-based column index. The
        /// result is null when that column has no stored style.
        /// </summary>
        public string GetColumnStyleText(int styleId, StylesReader styles)
        {
            if (styleId < columnStyles.O())
            {
                object format = columnStyles.a(styleId);
                if (format != null)
                {
                    string fm = styles.GetFormatCode((int)format);
                    return CellUtil.xq(fm);
                }
            }
            return null;
        }

        private void EnsureCurrentCell()
        {
            if (currentCell == null)
            {
                throw new ProcessingException(551, "CurrentCell is null, please read first");
            }
        }

        /// <summary>
        /// Two lookups: the sheet name gives a relation id through the workbook, and that id gives
        /// the part path through the relationships reader. Error 553 is thrown when StringUtil2.TU
        /// reports the id.
        /// </summary>
        private string ResolveSheetPath(string simpleSheetName, WorkbookReader2 workbook, RelationshipsReader relationship)
        {
            string sheetId = workbook.GetRelationId(simpleSheetName);
            if (StringUtil2.TU(sheetId))
            {
                throw new ProcessingException(553, "The sheetId could not be found in workbook: " + simpleSheetName + ".");
            }
            return relationship.ResolveTarget(sheetId);
        }
    }

    /// <summary>
    /// Hands every element start and end to a SharedStringTable and reattaches the lookup first
    /// each time. Each start turns collecting on, and each end passes the gathered text and then
    /// calls textBuffer.x(0). So for &lt;si&gt;&lt;t&gt;a&lt;/t&gt;&lt;/si&gt;, OnEndElement
    /// receives "a" for t and "" for si.
    /// </summary>
    internal class SharedStringsReader : SheetElementReader
    {
        private SharedStringTable strings;

        public SharedStringsReader(LogWriterBase reader, object fields) : base(reader, fields)
        {
            base.reader.Start("xl/sharedStrings.xml");
            strings = new SharedStringTable();
        }

        public string GetText(int index)
        {
            string ret = strings.GetItem(index).L;
            return ret;
        }

        public string GetRichText(int index)
        {
            string ret = strings.GetItem(index).x();
            return ret;
        }

        public void ReleaseString(int index)
        {
            strings.SetCharset(index);
        }

        public override void OnElementStart(string name, bool start)
        {
            strings.AttachStringLookup(context);
            strings.OnStartElement(name);
            collecting = true;
        }

        public override void OnElementEnd(string name, bool start)
        {
            strings.AttachStringLookup(context);
            strings.OnEndElement(name, this.textBuffer.ToString());
            collecting = false;
            this.textBuffer.x(0);
        }
    }

    /// <summary>
    /// Maps relationship ids, uppercased so that lookups ignore case, to their Target attribute.
    /// </summary>
    internal class RelationshipsReader : SheetElementReader
    {
        private IndexedValues targets;

        public RelationshipsReader(LogWriterBase reader, object fields) : base(reader, fields)
        {
            base.reader.Start("xl/_rels/workbook.xml.rels");
            targets = new IndexedValues();
        }

        public override void OnElementStart(string name, bool start)
        {
            if (name.Equals("Relationship"))
                targets.h(context.jB("Id").ToUpper(), context.jB("Target"));
        }

        /// <summary>
        /// A Target that starts with "/" goes through PathUtil.K with 1. A relative target gets the
        /// "xl/" prefix, so "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml". An unknown
        /// id throws 553.
        /// </summary>
        public string ResolveTarget(string id)
        {
            if (targets.ContainsKey(id.ToUpper()))
            {
                string ret = (string)targets.d(id.ToUpper());
                if (ret.StartsWith("/"))
                {
                    return PathUtil.K(ret, 1);
                }
                else
                {
                    return "xl/" + ret;
                }
            }
            else
            {
                throw new ProcessingException(553, "Cannot find the target in workbook.xml.rels: " + id + ".");
            }
        }
    }

    /// <summary>
    /// Reads custom number formats, keyed by numFmtId, and the numFmtId of each xf in cellXfs in
    /// document order, so a style index is that xf's position. section is 1 inside numFmts and 2
    /// inside cellXfs. xf elements in any other section are ignored because section is 0 there.
    /// </summary>
    internal class StylesReader : SheetElementReader
    {
        private IndexedValues numberFormats;

        private ObjectList cellFormats;

        private int section = 0;

        public StylesReader(LogWriterBase reader, object fields) : base(reader, fields)
        {
            base.reader.Start("xl/styles.xml");
            numberFormats = new IndexedValues();
            cellFormats = new ObjectList();
        }

        public override void OnElementStart(string name, bool start)
        {
            if (name.Equals("cellXfs"))
            {
                section = 2;
            }
            else if (name.Equals("numFmts"))
            {
                section = 1;
            }
            else if (section == 1 && name.Equals("numFmt"))
            {
                numberFormats.h(context.jB("numFmtId"), context.jB("formatCode"));
            }
            else if (section == 2 && name.Equals("xf"))
            {
                cellFormats.e(context.jB("numFmtId"));
            }
        }

        public override void OnElementEnd(string name, bool start)
        {
            if (name.Equals("cellXfs"))
            {
                section = 0;
            }
            else if (name.Equals("numFmts"))
            {
                section = 0;
            }
        }

        /// <summary>
        /// Maps style index to numFmtId, then to a custom formatCode if one is defined, or else to
        /// StyleSheet.GetBuiltInFormatCode. For example, an xf with numFmtId "164" listed in
        /// numFmts returns that code, while "14" with no custom entry goes to the built-in table.
        /// </summary>
        public string GetFormatCode(int index)
        {
            string xfNumFmt = (string)cellFormats.a(index);
            if (StringUtil2.TU(xfNumFmt))
            {
                return null;
            }
            else if (numberFormats.ContainsKey(xfNumFmt))
            {
                return (string)numberFormats.d(xfNumFmt);
            }
            else
            {
                string enumFmt = StyleSheet.GetBuiltInFormatCode(xfNumFmt);
                return enumFmt;
            }
        }
    }

    /// <summary>
    /// Six pairs of info strings and indexes (font, fill, border, number format, protection and
    /// alignment). Clone copies those twelve fields but not reserved, and IsSameAs compares the
    /// same twelve and ignores reserved.
    /// </summary>
    internal class CellStyle
    {
        public CellStyle Clone()
        {
            CellStyle copy = new CellStyle();
            copy.fontInfo = fontInfo;
            copy.fontIndex = fontIndex;
            copy.fillInfo = fillInfo;
            copy.fillIndex = fillIndex;
            copy.borderInfo = borderInfo;
            copy.borderIndex = borderIndex;
            copy.numberFormatInfo = numberFormatInfo;
            copy.numberFormatIndex = numberFormatIndex;
            copy.protectionInfo = protectionInfo;
            copy.protectionIndex = this.protectionIndex;
            copy.alignmentInfo = alignmentInfo;
            copy.alignmentIndex = alignmentIndex;
            return copy;
        }

        public bool IsSameAs(CellStyle conditionResult)
        {
            return fontIndex == conditionResult.fontIndex && fontInfo.Equals(conditionResult.fontInfo) && fillIndex == conditionResult.fillIndex && fillInfo.Equals(conditionResult.fillInfo) && borderIndex == conditionResult.borderIndex && borderInfo.Equals(conditionResult.borderInfo) && numberFormatIndex == conditionResult.numberFormatIndex && numberFormatInfo.Equals(conditionResult.numberFormatInfo) && protectionInfo.Equals(conditionResult.protectionInfo) && this.protectionIndex == conditionResult.protectionIndex && alignmentInfo.Equals(conditionResult.alignmentInfo) && alignmentIndex == conditionResult.alignmentIndex;
        }

        public string fontInfo = "auto=;indexed=;rgb=;tint=;theme=";

        public int fontIndex = 0;

        public string fillInfo = "auto=;indexed=;rgb=;tint=;theme=";

        public int fillIndex = 0;

        public string borderInfo = "auto=;indexed=;rgb=;tint=;theme=";

        public int borderIndex = 0;

        public string numberFormatInfo = "auto=;indexed=;rgb=;tint=;theme=";

        public int numberFormatIndex = 0;

        public string protectionInfo = "auto=;indexed=;rgb=;tint=;theme=";

        public int protectionIndex = 0;

        public string alignmentInfo = "auto=;indexed=;rgb=;tint=;theme=";

        public int alignmentIndex = 0;

        public int reserved = 0;

        /// <summary>
        /// One shared instance with public fields, so a write to it is seen by every user of
        /// Default; Clone gives an independent copy.
        /// </summary>
        public static CellStyle Default = new CellStyle();
    }

    /// <summary>
    /// A range stored as inclusive first and last rows and columns, with -1 for unset. mergeState
    /// marks whole-row-span (1) and whole-column-span (2) ranges.
    /// </summary>
    internal class CellRange2
    {
        private static int FindColon(string t)
        {
            int length = t.Length;
            for (int i = 0; i < length; i++)
            {
                if (t[i] == ':')
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Splits at the first colon and throws 502 when StringUtil2.TU reports the input or either
        /// half. CellUtil.x returns a long: its upper 32 bits go to the row fields and its low 32
        /// bits to the column fields, despite the local names. Each pair is ordered min then max,
        /// so reversed ranges are normalized. A single reference leaves mergeState at 0.
        /// </summary>
        public static void ParseInto(string bl, CellRange2 ca)
        {
            string symbol = null;
            if (StringUtil2.TU(bl))
                throw new ProcessingException(502, "Cell name is null or empty");
            int pos = -1;
            ca.mergeState = 0;
            if ((pos = FindColon(bl)) != -1)
            {
                symbol = PathUtil.N(bl, 0, pos);
                string symbol2 = PathUtil.K(bl, pos + 1);
                if (StringUtil2.TU(symbol) || StringUtil2.TU(symbol2))
                {
                    throw new ProcessingException(502, "Invalid cell name: " + bl + ".");
                }
                long c = CellUtil.x(symbol);
                int row = (int)c;
                int col = (int)((c >> 32) & 4294967295L);
                c = CellUtil.x(symbol2);
                int row2 = (int)c;
                int col2 = (int)((c >> 32) & 4294967295L);
                ca.firstRow = col < col2 ? col : col2;
                ca.lastRow = col > col2 ? col : col2;
                ca.firstColumn = row < row2 ? row : row2;
                ca.lastColumn = row > row2 ? row : row2;
                if (((ca.firstRow == 0 && ca.lastRow == 1048575) || (ca.firstRow == -1 && ca.lastRow == -1)))
                {
                    ca.mergeState = 1;
                }
                // The column test runs second, so a range that spans both full rows and full
                // columns ends with mergeState 2.
                if (((ca.firstColumn == 0 && ca.lastColumn == 16383) || (ca.firstColumn == -1 && ca.lastColumn == -1)))
                {
                    ca.mergeState = 2;
                }
            }
            else
            {
                symbol = bl;
                long column = CellUtil.x(symbol);
                ca.firstColumn = ca.lastColumn = (int)column;
                ca.lastRow = ca.firstRow = (int)((column >> 32) & 4294967295L);
            }
        }

        public int firstRow = -1;

        public int firstColumn = -1;

        public int lastColumn = -1;

        public int lastRow = -1;

        public int mergeState = 0;

        private CellRange2()
        {
        }

        public CellRange2(int cStart, int rStart) : this(cStart, rStart, cStart, rStart, 0)
        {
        }

        public CellRange2(int cStart, int rStart, int cEnd, int rEnd) : this(cStart, rStart, cEnd, rEnd, 0)
        {
        }

        /// <summary>
        /// cStart and cEnd fill the row fields, and rStart and rEnd fill the column fields. For
        /// example, new CellRange2(3, 7) gives firstRow = lastRow = 3 and firstColumn = lastColumn
        /// = 7.
        /// </summary>
        public CellRange2(int cStart, int rStart, int cEnd, int rEnd, int flag)
        {
            firstRow = cStart;
            firstColumn = rStart;
            lastColumn = rEnd;
            lastRow = cEnd;
            mergeState = flag;
        }

        /// <summary>
        /// The count is inclusive: rows 2 through 5 give 4, and an unset range (-1 to -1) gives 1.
        /// </summary>
        public int GetRowCount()
        {
            int length = lastRow - firstRow + 1;
            return length;
        }

        public int GetColumnCount()
        {
            int width = lastColumn - firstColumn + 1;
            return width;
        }

        public bool IsUnbounded()
        {
            return firstRow == -1 && lastRow == -1 && firstColumn == -1 && lastColumn == -1;
        }

        public bool IsSingleCell()
        {
            return firstRow == lastRow && lastColumn == firstColumn;
        }

        /// <summary>
        /// Throws 502 for an all -1 range. Otherwise it passes row before column to CellUtil.h for
        /// a single cell, or to CellUtil.M for a range.
        /// </summary>
        public string ToReference()
        {
            if (this.IsUnbounded())
            {
                throw new ProcessingException(502, "The cell name is invalid.");
            }
            if (this.IsSingleCell())
            {
                return CellUtil.h(firstRow, firstColumn);
            }
            else
            {
                return CellUtil.M(firstRow, firstColumn, lastRow, lastColumn);
            }
        }

        /// <summary>
        /// Built by the private constructor with all fields at -1, so IsUnbounded is true for it
        /// and ToReference throws.
        /// </summary>
        public static CellRange2 Empty = new CellRange2();
    }
}
