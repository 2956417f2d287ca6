/*
 * Evaluates formula expressions over query rows and routes statements through a wrapping statement
 * builder. A FormulaContext hands out a data source, value converters and an IMergeResolver;
 * DataFormulaContext builds these once from an IDatabaseEx and uses a ComparisonEvaluator as the
 * resolver. ComparisonEvaluator picks one shared category for both operands (boolean, date,
 * decimal, floating point, unsigned, integer or text), converts both into it and compares,
 * returning null for ordering and equality when an operand is null. QuantifiedComparison and
 * ArithmeticOperation are expression nodes that evaluate child IResultFactory operands per row,
 * and ArithmeticOperation picks its result type through the TypeCoercionRules precedence list.
 * DelegatingDatabaseHandle passes builder calls to an optional inner builder and, for some
 * statements, rewrites the parsed query and rebuilds the inner result locally.
 */
using System;
using System.Data; 

namespace DataProvider
{
    /// <summary>
    /// Base for the services formula evaluation asks for; the only state kept here is the
    /// result-type slot, and every service comes from a subclass accessor.
    /// </summary>
    public abstract class FormulaContext
    {
#line hidden
        /// <summary>
        /// Returns null until SetResultType has been called; the slot holds a plain reference, so
        /// the last value set is the one returned.
        /// </summary>
        public ColumnDescriptor2 GetResultType()
        {
            ColumnDescriptor2 result = this.resultType;
            return result;
        }
#line hidden
        public void SetResultType(ColumnDescriptor2 type)
        {
            this.resultType = type;
        }
#line hidden
        public abstract IDatabase GetDataSource();
#line hidden
        public abstract IMergeResolver GetEvaluator();
#line hidden
        /// <summary>
        /// GetValueConverter and GetValueAccessor share the IValueConverter type; in
        /// DataFormulaContext they are two separate ValueConverter2 instances built from different
        /// data source settings.
        /// </summary>
        public abstract IValueConverter GetValueConverter();
#line hidden
        public abstract IValueConverter GetValueAccessor();
#line hidden
        public abstract IValueReader GetConnectionInfo();
#line hidden
        private ColumnDescriptor2 resultType;
    }
    /// <summary>
    /// Builds its converters and evaluator once in the constructor, so every accessor except
    /// GetConnectionInfo returns the same instance for the life of the context.
    /// </summary>
    internal sealed class DataFormulaContext : FormulaContext
    {
#line hidden
        /// <summary>
        /// The data source must be non-null because three of its getters are called right away. The
        /// accessor is built over GetStatistics, while both the value converter and the comparison
        /// evaluator are built over GetDiagnostics, so those two read values under the same
        /// settings.
        /// </summary>
        public DataFormulaContext(IDatabaseEx dataSource, RecordList2<IResultFactory> values)
        {
            this.dataSource = dataSource;
            this.values = values;
            this.valueAccessor = new ValueConverter2(dataSource.GetStatistics());
            this.valueConverter = new ValueConverter2(dataSource.GetDiagnostics());
            // ComparisonEvaluator wraps the settings in its own ValueConverter2, so it does not
            // share the valueConverter instance created on the line above.
            this.evaluator = new ComparisonEvaluator(dataSource.GetDiagnostics());
        }
#line hidden
        public override IDatabase GetDataSource()
        {
            IDatabase result = this.dataSource;
            return result;
        }
#line hidden
        public override IMergeResolver GetEvaluator()
        {
            IMergeResolver result = this.evaluator;
            return result;
        }
#line hidden
        public override IValueConverter GetValueConverter()
        {
            IValueConverter result = this.valueConverter;
            return result;
        }
#line hidden
        public override IValueConverter GetValueAccessor()
        {
            IValueConverter result = this.valueAccessor;
            return result;
        }
#line hidden
        /// <summary>
        /// Not cached: GetCounters is asked on every call, so the caller gets whatever the data
        /// source returns at that moment.
        /// </summary>
        public override IValueReader GetConnectionInfo()
        {
            IValueReader result = this.dataSource.GetCounters();
            return result;
        }
#line hidden
        private IDatabaseEx dataSource;
#line hidden
        private RecordList2<IResultFactory> values;
#line hidden
        /// <summary>
        /// Holds the ComparisonEvaluator created in the constructor; GetEvaluator exposes it
        /// through the IMergeResolver interface.
        /// </summary>
        private IMergeResolver evaluator;
#line hidden
        private ValueConverter2 valueAccessor;
#line hidden
        private ValueConverter2 valueConverter;
    }
    /// <summary>
    /// Static table lookup that combines two integer type codes into one result code.
    /// </summary>
    internal sealed class ResultTypeMatrix
    {
#line hidden
        /// <summary>
        /// Both codes are mapped to indexes by GetTypeIndex, the left one picking the row and the
        /// right one the column. The table is symmetric, so swapping the operands never changes the
        /// result. Example: (2, 14) gives indexes 9 and 1, and ResultTypes[9][1] is 2; (11, 18)
        /// gives indexes 3 and 10, and ResultTypes[3][10] is 11.
        /// </summary>
        public static int LookupResultType(int leftType, int rightType)
        {
            int result = ResultTypeMatrix.ResultTypes[ResultTypeMatrix.GetTypeIndex(leftType)][ResultTypeMatrix.GetTypeIndex(rightType)];
            return result;
        }
#line hidden
        /// <summary>
        /// The order of these cases fixes the row and column order of ResultTypes. Adding a code
        /// means a new case, a new row, and a new entry at the same position in every existing row.
        /// </summary>
        private static int GetTypeIndex(int typeCode)
        {
            int index;
            int code = typeCode;
            switch (code)
            {
                case 16:
                    index = 0;
                    break;
                case 14:
                    index = 1;
                    break;
                case 10:
                    index = 2;
                    break;
                case 11:
                    index = 3;
                    break;
                case 12:
                    index = 4;
                    break;
                case 21:
                    index = 5;
                    break;
                case 7:
                    index = 6;
                    break;
                case 15:
                    index = 7;
                    break;
                case 8:
                    index = 8;
                    break;
                case 2:
                    index = 9;
                    break;
                case 18:
                    index = 10;
                    break;
                case 19:
                    index = 11;
                    break;
                case 20:
                    index = 12;
                    break;
                // Every unlisted code, negative ones included, lands on index 13, so the lookup in
                // LookupResultType can never go out of range.
                default:
                    index = 13;
                    break;
            }
            return index;
        }
#line hidden
        /// <summary>
        /// Row i and column i belong to the code GetTypeIndex maps to index i; each row has 14
        /// entries. Row 0 lists the codes in index order, so pairing code 16 with any listed code
        /// returns the other code. Row 13 and column 13 hold 8 throughout, so an unknown code on
        /// either side always yields 8.
        /// </summary>
        private static readonly int[][] ResultTypes = new int[][] { new int[] { 16, 14, 10, 11, 12, 21, 7, 15, 8, 2, 18, 19, 20, 8 }, new int[] { 14, 14, 10, 11, 12, 21, 7, 15, 8, 2, 18, 19, 20, 8 }, new int[] { 10, 10, 10, 11, 12, 21, 7, 15, 8, 10, 18, 19, 20, 8 }, new int[] { 11, 11, 11, 11, 12, 21, 7, 15, 8, 11, 11, 19, 20, 8 }, new int[] { 12, 12, 12, 12, 12, 21, 7, 15, 8, 12, 12, 12, 20, 8 }, new int[] { 21, 21, 21, 21, 21, 21, 7, 15, 8, 21, 21, 21, 21, 8 }, new int[] { 7, 7, 7, 7, 7, 7, 7, 15, 8, 7, 7, 7, 7, 8 }, new int[] { 15, 15, 15, 15, 15, 15, 15, 15, 8, 15, 15, 15, 15, 8 }, new int[] { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 }, new int[] { 2, 2, 10, 11, 12, 21, 7, 15, 8, 2, 18, 19, 20, 8 }, new int[] { 18, 18, 18, 11, 12, 21, 7, 15, 8, 18, 18, 19, 20, 8 }, new int[] { 19, 19, 19, 19, 12, 21, 7, 15, 8, 19, 19, 19, 20, 8 }, new int[] { 20, 20, 20, 20, 20, 21, 7, 15, 8, 20, 20, 20, 20, 8 }, new int[] { 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8 } };
    }
    /// <summary>
    /// Decides between two type codes by their position in a fixed precedence list.
    /// </summary>
    internal sealed class TypeCoercionRules
    {
#line hidden
        /// <summary>
        /// Scans Precedence from the front and answers whether candidateType appears strictly
        /// before currentType. Example: current 12, candidate 8: entries 5 and 17 match neither,
        /// then 8 matches the candidate, so true; with the arguments swapped the same entry matches
        /// current first, so false.
        /// </summary>
        public static bool MatchesTypeRule(int currentType, int candidateType)
        {
            int index = 0;
            while (index < TypeCoercionRules.Precedence.Length)
            {
                int typeCode = TypeCoercionRules.Precedence[index];
                // The current code is tested before the candidate in each step, so equal codes
                // return false and the caller keeps the type it already has.
                bool isCurrent = typeCode == currentType;
                if (isCurrent)
                {
                    return false;
                }
                bool isCandidate = typeCode == candidateType;
                if (isCandidate)
                {
                    return true;
                }
                index++;
            }
            // Reached only when neither code is in the list; a candidate that is listed still wins
            // over an unlisted current code, because the scan returns true as soon as it finds the
            // candidate.
            return false;
        }
#line hidden
        /// <summary>
        /// Earlier entries win. Moving an entry changes which operand's column descriptor
        /// ArithmeticOperation.GetColumn adopts, and so which Compute method it uses.
        /// </summary>
        private static readonly int[] Precedence = new int[] { 5, 17, 8, 15, 7, 21, 20, 12, 19, 11, 18, 10, 2, 14, 3, 16, 6, 1, 1, 1, 1, 9 };
    }
    /// <summary>
    /// Resolves comparison operators between two boxed values by first choosing a shared comparison
    /// category and then converting both operands through one ValueConverter2.
    /// </summary>
    internal sealed class ComparisonEvaluator : IMergeResolver
    {
#line hidden
        /// <summary>
        /// Equal, NotEqual and the four ordering kinds return null when either operand is null; In,
        /// NotIn, Contains, Like, Is and IsNot always return a bool; any other kind returns false.
        /// </summary>
        public object Compare(object left, object right, ComparisonKind kind)
        {
            object result;
            switch (kind)
            {
                case ComparisonKind.Equal:
                    result = this.AreEqual(left, right);
                    break;
                case ComparisonKind.NotEqual:
                    {
                        // A null result from AreEqual is passed through unchanged, so an unknown
                        // comparison stays unknown instead of becoming true.
                        object equal = this.AreEqual(left, right);
                        bool isUnknown = equal == null;
                        if (isUnknown)
                        {
                            result = equal;
                        }
                        else
                        {
                            result = !((bool)equal);
                        }
                    }
                    break;
                case ComparisonKind.Greater:
                    result = this.IsGreater(left, right, false);
                    break;
                case ComparisonKind.GreaterOrEqual:
                    result = this.IsGreater(left, right, true);
                    break;
                case ComparisonKind.Less:
                    result = this.IsLess(left, right, false);
                    break;
                case ComparisonKind.LessOrEqual:
                    result = this.IsLess(left, right, true);
                    break;
                case ComparisonKind.In:
                    result = this.IsInList(left, right);
                    break;
                case ComparisonKind.NotIn:
                    // Plain negation, so a right side that is not an object[], or a list with no
                    // equal item (including a null left operand), makes NotIn true.
                    result = !this.IsInList(left, right);
                    break;
                case ComparisonKind.Contains:
                    result = this.ContainsText(left, right);
                    break;
                case ComparisonKind.Like:
                    result = this.IsLike(left, right);
                    break;
                case ComparisonKind.Is:
                    // Is does not go through GetComparisonCategory; it only handles null and bool
                    // on the right side.
                    result = this.IsSame(left, right);
                    break;
                case ComparisonKind.IsNot:
                    result = !this.IsSame(left, right);
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Every read in this class goes through the converter created here, so all comparisons
        /// share the same conversion settings.
        /// </summary>
        public ComparisonEvaluator(ValueConverter3 settings)
        {
            this.converter = new ValueConverter2(settings);
        }
#line hidden
        /// <summary>
        /// Tests both operands against a fixed priority list and returns on the first match: bool
        /// gives 2, a DateTimeParser whose Eb() is 1 gives 5, any other DateTimeParser gives 4,
        /// decimal 6, double or float 3, ulong 7, other integer types 2, and anything else 1. One
        /// side's type therefore decides the category for both. Example: int 5 against double 2.5
        /// gives 3, and decimal against double gives 6.
        /// </summary>
        private int GetComparisonCategory(object left, object right)
        {
            int category;
            // The flag is true when neither operand is a bool; when either is, the category is 2,
            // so booleans are compared through ReadLong like integers.
            bool hasBoolean = !this.IsBoolean(left) && !this.IsBoolean(right);
            if (!hasBoolean)
            {
                category = 2;
            }
            else
            {
                // This narrower date test must run before the general IsDate test, because every
                // value it accepts is also a DateTimeParser and would otherwise get category 4.
                bool hasDateCopy = !this.IsDateCopyKind(left) && !this.IsDateCopyKind(right);
                if (!hasDateCopy)
                {
                    category = 5;
                }
                else
                {
                    bool hasDate = !this.IsDate(left) && !this.IsDate(right);
                    if (!hasDate)
                    {
                        category = 4;
                    }
                    else
                    {
                        bool hasDecimal = !this.IsDecimal(left) && !this.IsDecimal(right);
                        if (!hasDecimal)
                        {
                            category = 6;
                        }
                        else
                        {
                            // Floating point is checked after decimal, so a decimal paired with a
                            // double is compared as decimal rather than as double.
                            bool hasFloatingPoint = !this.IsFloatingPoint(left) && !this.IsFloatingPoint(right);
                            if (!hasFloatingPoint)
                            {
                                category = 3;
                            }
                            else
                            {
                                bool hasUnsigned = !this.IsUnsignedLong(left) && !this.IsUnsignedLong(right);
                                if (!hasUnsigned)
                                {
                                    category = 7;
                                }
                                else
                                {
                                    bool hasInteger = !this.IsInteger(left) && !this.IsInteger(right);
                                    if (!hasInteger)
                                    {
                                        category = 2;
                                    }
                                    else
                                    {
                                        category = 1;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return category;
        }
#line hidden
        private bool IsUnsignedLong(object value)
        {
            bool result = value is ulong;
            return result;
        }
#line hidden
        private bool IsInteger(object value)
        {
            // ulong is left out on purpose here: it already got category 7 and is compared through
            // the unsigned path instead of ReadLong.
            bool result = value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long;
            return result;
        }
#line hidden
        private bool IsFloatingPoint(object value)
        {
            bool result = value is double || value is float;
            return result;
        }
#line hidden
        private bool IsDecimal(object value)
        {
            bool result = value is decimal;
            return result;
        }
#line hidden
        private bool IsDateCopyKind(object value)
        {
            // The type test runs before the cast, so Eb() is only called on DateTimeParser values.
            bool result = value is DateTimeParser && ((DateTimeParser)value).Eb() == 1;
            return result;
        }
#line hidden
        private bool IsDate(object value)
        {
            bool result = value is DateTimeParser;
            return result;
        }
#line hidden
        private bool IsBoolean(object value)
        {
            bool result = value is bool;
            return result;
        }
#line hidden
        /// <summary>
        /// Returns null when either operand is null, otherwise a bool from the branch of the
        /// category chosen by GetComparisonCategory. Both operands go through the same converter
        /// call, so differently boxed numbers compare by value: int 7 and long 7 both read as 7 in
        /// category 2 and are equal.
        /// </summary>
        private object AreEqual(object left, object right)
        {
            object result;
            bool bothPresent = left != null && right != null;
            if (bothPresent)
            {
                int category = this.GetComparisonCategory(left, right);
                bool isText = category == 1;
                if (isText)
                {
                    string leftText = this.converter.ReadString(left, "");
                    string rightText = this.converter.ReadString(right, "");
                    // Text equality is delegated to StringUtil.tN on the two converted strings.
                    result = StringUtil.tN(leftText, rightText);
                }
                else
                {
                    bool isLong = category == 2;
                    if (isLong)
                    {
                        long leftLong = this.converter.ReadLong(left, 0);
                        long rightLong = this.converter.ReadLong(right, 0);
                        result = leftLong == rightLong;
                    }
                    else
                    {
                        bool isDecimal = category == 6;
                        if (isDecimal)
                        {
                            decimal leftDecimal = this.converter.ToDecimal(left, 0);
                            decimal rightDecimal = this.converter.ToDecimal(right, 0);
                            result = leftDecimal == rightDecimal;
                        }
                        else
                        {
                            bool isUnsigned = category == 7;
                            if (isUnsigned)
                            {
                                // Code 20 is passed as the target type, and the result is unboxed
                                // to ulong for the comparison.
                                ulong leftUnsigned = (ulong)this.converter.ConvertTo(left, 20, 0, 0UL);
                                ulong rightUnsigned = (ulong)this.converter.ConvertTo(right, 20, 0, 0UL);
                                result = leftUnsigned == rightUnsigned;
                            }
                            else
                            {
                                bool isDouble = category == 3;
                                if (isDouble)
                                {
                                    double leftDouble = this.converter.ReadDouble(left, 0.0);
                                    double rightDouble = this.converter.ReadDouble(right, 0.0);
                                    result = leftDouble == rightDouble;
                                }
                                else
                                {
                                    bool isDateCopy = category == 5;
                                    if (isDateCopy)
                                    {
                                        // Category 5 converts with ToDateCopy and category 4 with
                                        // ToDate; both then compare the long values returned by
                                        // s().
                                        DateTimeParser leftDate = this.converter.ToDateCopy(left, null);
                                        DateTimeParser rightDate = this.converter.ToDateCopy(right, null);
                                        // A failed date conversion gives false rather than null,
                                        // so NotEqual then returns true for the same pair.
                                        bool missingDate = leftDate == null || rightDate == null;
                                        if (missingDate)
                                        {
                                            result = false;
                                        }
                                        else
                                        {
                                            long leftTicks = leftDate.s();
                                            long rightTicks = rightDate.s();
                                            result = leftTicks == rightTicks;
                                        }
                                    }
                                    else
                                    {
                                        bool isDate = category == 4;
                                        if (isDate)
                                        {
                                            DateTimeParser leftDate = this.converter.ToDate(left, null);
                                            DateTimeParser rightDate = this.converter.ToDate(right, null);
                                            bool missingDate = leftDate == null || rightDate == null;
                                            if (missingDate)
                                            {
                                                result = false;
                                            }
                                            else
                                            {
                                                long leftTicks = leftDate.s();
                                                long rightTicks = rightDate.s();
                                                result = leftTicks == rightTicks;
                                            }
                                        }
                                        else
                                        {
                                            result = left == right;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Same category dispatch as AreEqual, with orEqual choosing between strict and inclusive
        /// comparison. Null operands give null. Category 5 has no branch here, so it falls into the
        /// final else and returns false, as does a date that fails to convert.
        /// </summary>
        private object IsGreater(object left, object right, bool orEqual)
        {
            object result;
            bool bothPresent = left != null && right != null;
            if (bothPresent)
            {
                int category = this.GetComparisonCategory(left, right);
                bool isText = category == 1;
                if (isText)
                {
                    string leftText = this.converter.ReadString(left, "");
                    string rightText = this.converter.ReadString(right, "");
                    if (orEqual)
                    {
                        // string.CompareTo uses culture-sensitive ordering, so text order follows
                        // the current culture and not raw character codes.
                        result = leftText.CompareTo(rightText) >= 0;
                    }
                    else
                    {
                        result = leftText.CompareTo(rightText) > 0;
                    }
                }
                else
                {
                    bool isLong = category == 2;
                    if (isLong)
                    {
                        long leftLong = this.converter.ReadLong(left, 0);
                        long rightLong = this.converter.ReadLong(right, 0);
                        if (orEqual)
                        {
                            result = leftLong >= rightLong;
                        }
                        else
                        {
                            result = leftLong > rightLong;
                        }
                    }
                    else
                    {
                        bool isDecimal = category == 6;
                        if (isDecimal)
                        {
                            decimal leftDecimal = this.converter.ToDecimal(left, 0);
                            decimal rightDecimal = this.converter.ToDecimal(right, 0);
                            if (orEqual)
                            {
                                result = leftDecimal >= rightDecimal;
                            }
                            else
                            {
                                result = leftDecimal > rightDecimal;
                            }
                        }
                        else
                        {
                            bool isUnsigned = category == 7;
                            if (isUnsigned)
                            {
                                ulong leftUnsigned = (ulong)this.converter.ConvertTo(left, 20, 0, 0UL);
                                ulong rightUnsigned = (ulong)this.converter.ConvertTo(right, 20, 0, 0UL);
                                if (orEqual)
                                {
                                    result = leftUnsigned >= rightUnsigned;
                                }
                                else
                                {
                                    result = leftUnsigned > rightUnsigned;
                                }
                            }
                            else
                            {
                                bool isDouble = category == 3;
                                if (isDouble)
                                {
                                    double leftDouble = this.converter.ReadDouble(left, 0.0);
                                    double rightDouble = this.converter.ReadDouble(right, 0.0);
                                    if (orEqual)
                                    {
                                        result = leftDouble >= rightDouble;
                                    }
                                    else
                                    {
                                        result = leftDouble > rightDouble;
                                    }
                                }
                                else
                                {
                                    bool isDate = category == 4;
                                    if (isDate)
                                    {
                                        DateTimeParser leftDate = this.converter.ToDate(left, null);
                                        DateTimeParser rightDate = this.converter.ToDate(right, null);
                                        bool bothDates = leftDate != null && rightDate != null;
                                        if (bothDates)
                                        {
                                            long leftTicks = leftDate.s();
                                            long rightTicks = rightDate.s();
                                            if (orEqual)
                                            {
                                                result = leftTicks >= rightTicks;
                                            }
                                            else
                                            {
                                                result = leftTicks > rightTicks;
                                            }
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Mirror of IsGreater with the operators reversed, including the same null, category 5 and
        /// failed-date outcomes; changes to either method have to be made in both to keep the pair
        /// consistent.
        /// </summary>
        private object IsLess(object left, object right, bool orEqual)
        {
            object result;
            bool bothPresent = left != null && right != null;
            if (bothPresent)
            {
                int category = this.GetComparisonCategory(left, right);
                bool isText = category == 1;
                if (isText)
                {
                    string leftText = this.converter.ReadString(left, "");
                    string rightText = this.converter.ReadString(right, "");
                    if (orEqual)
                    {
                        result = leftText.CompareTo(rightText) <= 0;
                    }
                    else
                    {
                        result = leftText.CompareTo(rightText) < 0;
                    }
                }
                else
                {
                    bool isLong = category == 2;
                    if (isLong)
                    {
                        long leftLong = this.converter.ReadLong(left, 0);
                        long rightLong = this.converter.ReadLong(right, 0);
                        if (orEqual)
                        {
                            result = leftLong <= rightLong;
                        }
                        else
                        {
                            result = leftLong < rightLong;
                        }
                    }
                    else
                    {
                        bool isDecimal = category == 6;
                        if (isDecimal)
                        {
                            decimal leftDecimal = this.converter.ToDecimal(left, 0);
                            decimal rightDecimal = this.converter.ToDecimal(right, 0);
                            if (orEqual)
                            {
                                result = leftDecimal <= rightDecimal;
                            }
                            else
                            {
                                result = leftDecimal < rightDecimal;
                            }
                        }
                        else
                        {
                            bool isUnsigned = category == 7;
                            if (isUnsigned)
                            {
                                ulong leftUnsigned = (ulong)this.converter.ConvertTo(left, 20, 0, 0UL);
                                ulong rightUnsigned = (ulong)this.converter.ConvertTo(right, 20, 0, 0UL);
                                if (orEqual)
                                {
                                    result = leftUnsigned <= rightUnsigned;
                                }
                                else
                                {
                                    result = leftUnsigned < rightUnsigned;
                                }
                            }
                            else
                            {
                                bool isDouble = category == 3;
                                if (isDouble)
                                {
                                    double leftDouble = this.converter.ReadDouble(left, 0.0);
                                    double rightDouble = this.converter.ReadDouble(right, 0.0);
                                    if (orEqual)
                                    {
                                        result = leftDouble <= rightDouble;
                                    }
                                    else
                                    {
                                        result = leftDouble < rightDouble;
                                    }
                                }
                                else
                                {
                                    bool isDate = category == 4;
                                    if (isDate)
                                    {
                                        DateTimeParser leftDate = this.converter.ToDate(left, null);
                                        DateTimeParser rightDate = this.converter.ToDate(right, null);
                                        bool bothDates = leftDate != null && rightDate != null;
                                        if (bothDates)
                                        {
                                            long leftTicks = leftDate.s();
                                            long rightTicks = rightDate.s();
                                            if (orEqual)
                                            {
                                                result = leftTicks <= rightTicks;
                                            }
                                            else
                                            {
                                                result = leftTicks < rightTicks;
                                            }
                                        }
                                        else
                                        {
                                            result = false;
                                        }
                                    }
                                    else
                                    {
                                        result = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Only category 1 reaches the substring test, so a numeric, bool or date operand on either
        /// side gives false. Example: "abc" contains "b" is true, while "123" against int 2 is
        /// category 2 and returns false. string.Contains is ordinal and case-sensitive.
        /// </summary>
        private bool ContainsText(object left, object right)
        {
            int category = this.GetComparisonCategory(left, right);
            bool isText = category == 1;
            if (isText)
            {
                string leftText = this.converter.ReadString(left, "");
                string rightText = this.converter.ReadString(right, "");
                bool contains = leftText.Contains(rightText);
                return contains;
            }
            return false;
        }
#line hidden
        /// <summary>
        /// The right operand is the pattern; it goes through StringUtil.Su before
        /// WildcardMatcher.IsMatch. Non-text categories return false without matching.
        /// </summary>
        private bool IsLike(object left, object right)
        {
            int category = this.GetComparisonCategory(left, right);
            bool isText = category == 1;
            if (isText)
            {
                string leftText = this.converter.ReadString(left, "");
                string pattern = this.converter.ReadString(right, "");
                bool matches = WildcardMatcher.IsMatch(leftText, StringUtil.Su(pattern));
                return matches;
            }
            return false;
        }
#line hidden
        /// <summary>
        /// The right side must be an object[]; any other value, null included, gives false. Items
        /// are compared in order with AreEqual and the scan stops at the first true. Example: left
        /// 3 with right {1, 3} is false for the first item and true for the second, so the result
        /// is true.
        /// </summary>
        private bool IsInList(object left, object right)
        {
            bool isList = right is object[];
            if (isList)
            {
                object[] items = (object[])right;
                int index = 0;
                while (index < items.Length)
                {
                    object item = items[index];
                    object equal = this.AreEqual(left, item);
                    // A null result from AreEqual counts as no match, so a null on either side
                    // never matches.
                    bool found = equal != null && (bool)equal;
                    if (found)
                    {
                        return true;
                    }
                    index++;
                }
            }
            return false;
        }
#line hidden
        /// <summary>
        /// A null right side matches only a null left; a bool right side compares both operands
        /// after ReadBool; any other right side, such as 5, gives false even when the left is 5.
        /// </summary>
        private bool IsSame(object left, object right)
        {
            bool result;
            bool rightIsNull = right == null;
            if (rightIsNull)
            {
                result = left == null;
            }
            else
            {
                bool rightIsBoolean = right is bool;
                if (rightIsBoolean)
                {
                    bool leftFlag = this.converter.ReadBool(left, false);
                    bool rightFlag = this.converter.ReadBool(right, false);
                    result = leftFlag == rightFlag;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Built once in the constructor and used for every operand conversion in this class.
        /// </summary>
        private readonly ValueConverter2 converter;
    }
    /// <summary>
    /// Expression node comparing one operand against either a single other operand or a list of
    /// operands, evaluated once per row.
    /// </summary>
    internal sealed class QuantifiedComparison : SchemaValueProvider
    {
#line hidden
        /// <summary>
        /// After either constructor exactly one of other and values is set, and ShouldSkip checks
        /// each of them only when it is non-null.
        /// </summary>
        public QuantifiedComparison(IResultFactory operand, ComparisonKind kind, IResultFactory other)
        {
            this.operand = operand;
            this.kind = kind;
            this.other = other;
            this.values = null;
        }
#line hidden
        public QuantifiedComparison(IResultFactory operand, ComparisonKind kind, RecordList2<IResultFactory> values)
        {
            this.operand = operand;
            this.kind = kind;
            this.other = null;
            this.values = values;
        }
#line hidden
        /// <summary>
        /// The operand is evaluated once per call. For In and NotIn each list entry is evaluated
        /// lazily, in order, and compared with Equal through context.GetCache(); entries after the
        /// first match are not evaluated. Any other kind evaluates other and passes the pair and
        /// the kind to Compare, which may return null.
        /// </summary>
        public override object GetValue(EngineContextBase context, ResultSet row)
        {
            object value = this.operand.GetValue(context, row);
            bool isIn = this.kind == ComparisonKind.In;
            object result;
            if (isIn)
            {
                int index = 0;
                while (index < this.values.Length())
                {
                    object equal = context.GetCache().Compare(value, this.values.GetAt(index).GetValue(context, row), ComparisonKind.Equal);
                    // An unknown (null) comparison counts as not equal, so a null operand makes In
                    // return false and NotIn return true rather than null.
                    bool found = equal != null && (bool)equal;
                    if (found)
                    {
                        return true;
                    }
                    index++;
                }
                result = false;
            }
            else
            {
                bool isNotIn = this.kind == ComparisonKind.NotIn;
                if (isNotIn)
                {
                    int index = 0;
                    while (index < this.values.Length())
                    {
                        object equal = context.GetCache().Compare(value, this.values.GetAt(index).GetValue(context, row), ComparisonKind.Equal);
                        bool found = equal != null && (bool)equal;
                        if (found)
                        {
                            // NotIn stops at the first equal entry; an empty list yields true.
                            return false;
                        }
                        index++;
                    }
                    result = true;
                }
                else
                {
                    object otherValue = this.other.GetValue(context, row);
                    result = context.GetCache().Compare(value, otherValue, this.kind);
                }
            }
            return result;
        }
#line hidden
        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            // The descriptor is the fixed ColumnDescriptor2.P whatever the operand types are.
            ColumnDescriptor2 result = ColumnDescriptor2.P;
            return result;
        }
#line hidden
        /// <summary>
        /// Returns true only when the operand, the other operand when present and every list entry
        /// all report true; the first false stops the checks. An empty list counts as all ready.
        /// </summary>
        public override bool ShouldSkip()
        {
            bool operandReady = this.operand.ShouldSkip();
            if (operandReady)
            {
                bool otherReady = this.other == null || this.other.ShouldSkip();
                if (otherReady)
                {
                    bool hasValues = this.values != null;
                    if (hasValues)
                    {
                        int index = 0;
                        while (index < this.values.Length())
                        {
                            bool valueReady = this.values.GetAt(index).ShouldSkip();
                            if (!valueReady)
                            {
                                return false;
                            }
                            index++;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
#line hidden
        private readonly IResultFactory operand;
#line hidden
        private readonly IResultFactory other;
#line hidden
        private readonly RecordList2<IResultFactory> values;
#line hidden
        private readonly ComparisonKind kind;
    }
    /// <summary>
    /// Expression node applying an arithmetic or concatenation operator to two child operands, with
    /// the result type chosen by GetColumn.
    /// </summary>
    internal sealed class ArithmeticOperation : SchemaValueProvider
    {
#line hidden
        public ArithmeticOperation(IResultFactory left, OperatorKind operatorKind, IResultFactory right)
        {
            this.left = left;
            this.operatorKind = operatorKind;
            this.right = right;
        }
#line hidden
        /// <summary>
        /// The left operand is evaluated first; if it is null, the right one is never evaluated and
        /// the result is null. Concat always joins strings, Add also joins strings when the result
        /// code is 16, and every other case dispatches on the result code. Example: code 11 with 7
        /// + 5 computes 12 through ComputeLong and boxes it as int.
        /// </summary>
        public override object GetValue(EngineContextBase context, ResultSet row)
        {
            object leftValue = this.left.GetValue(context, row);
            bool leftMissing = leftValue == null;
            object result;
            if (leftMissing)
            {
                result = null;
            }
            else
            {
                object rightValue = this.right.GetValue(context, row);
                bool rightMissing = rightValue == null;
                if (rightMissing)
                {
                    result = null;
                }
                else
                {
                    IValueConverter reader = context.GetReader();
                    bool isConcat = OperatorKind.Concat == this.operatorKind;
                    if (isConcat)
                    {
                        result = reader.ReadString(leftValue, "") + reader.ReadString(rightValue, "");
                    }
                    else
                    {
                        // GetColumn caches its descriptor, so the code chosen on the first
                        // evaluation applies to every later row.
                        ColumnDescriptor2 column = this.GetColumn(context);
                        bool isTextAddition = OperatorKind.Add == this.operatorKind && 16 == column.cjl;
                        if (isTextAddition)
                        {
                            result = reader.ReadString(leftValue, "") + reader.ReadString(rightValue, "");
                        }
                        else
                        {
                            switch (column.cjl)
                            {
                                case 20:
                                    result = this.ComputeUnsigned(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 12:
                                    result = this.ComputeLong(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 19:
                                    // The narrowing casts keep only the low bits unless overflow
                                    // checking is enabled. Example: code 2 with 200 + 100 computes
                                    // 300 as ulong and boxes 44 as byte.
                                    result = (uint)this.ComputeUnsigned(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 11:
                                    result = (int)this.ComputeLong(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 18:
                                    result = (ushort)this.ComputeUnsigned(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 10:
                                    result = (short)this.ComputeLong(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 2:
                                    result = (byte)this.ComputeUnsigned(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 14:
                                    result = (sbyte)this.ComputeLong(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 8:
                                    result = this.ComputeDouble(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 15:
                                    result = (float)this.ComputeDouble(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                case 7:
                                // Codes 7 and 21 both use decimal arithmetic and both box a
                                // decimal.
                                case 21:
                                    result = this.ComputeDecimal(context, leftValue, rightValue, this.operatorKind);
                                    break;
                                default:
                                    // Result codes with no case throw whatever ErrorFactory5.d
                                    // returns, so adding a type to the coercion rules also needs a
                                    // case here.
                                    throw ErrorFactory5.d("Formula", "Unable to evaluate the expression.", new object[0]);
                            }
                        }
                    }
                }
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Starts from the left operand's descriptor and switches to the right one when
        /// MatchesTypeRule finds the right code earlier in Precedence. Example: left code 12 and
        /// right code 8: 8 comes first, so the right descriptor wins and GetValue uses
        /// ComputeDouble. The result is stored on the first call, and later calls ignore their
        /// context.
        /// </summary>
        public override ColumnDescriptor2 GetColumn(EngineContextBase context)
        {
            bool notResolved = this.resultType == null;
            ColumnDescriptor2 result;
            if (notResolved)
            {
                this.resultType = this.left.GetColumn(context);
                ColumnDescriptor2 rightType = this.right.GetColumn(context);
                bool promote = TypeCoercionRules.MatchesTypeRule(this.resultType.cjl, rightType.cjl);
                if (promote)
                {
                    this.resultType = rightType;
                }
            }
            result = this.resultType;
            return result;
        }
#line hidden
        public override bool ShouldSkip()
        {
            // Both operands must report true; the right one is not asked when the left one is
            // false.
            bool result = this.left.ShouldSkip() && this.right.ShouldSkip();
            return result;
        }
#line hidden
        /// <summary>
        /// Both values are read through ReadLong. Division truncates toward zero and the remainder
        /// takes the sign of the dividend: -7 / 2 is -3 and -7 % 2 is -1. Division or modulo by
        /// zero throws DivideByZeroException.
        /// </summary>
        private long ComputeLong(EngineContextBase context, object leftValue, object rightValue, OperatorKind operation)
        {
            IValueConverter reader = context.GetReader();
            long leftNumber = reader.ReadLong(leftValue, 0);
            long rightNumber = reader.ReadLong(rightValue, 0);
            bool isAdd = (OperatorKind.Add) == operation;
            long result;
            if (isAdd)
            {
                result = rightNumber + leftNumber;
            }
            else
            {
                bool isSubtract = (OperatorKind.Subtract) == operation;
                if (isSubtract)
                {
                    result = leftNumber - rightNumber;
                }
                else
                {
                    bool isModulo = (OperatorKind.Modulo) == operation;
                    if (isModulo)
                    {
                        result = leftNumber % rightNumber;
                    }
                    else
                    {
                        bool isMultiply = (OperatorKind.Multiply) == operation;
                        if (isMultiply)
                        {
                            result = leftNumber * rightNumber;
                        }
                        else
                        {
                            bool isDivide = (OperatorKind.Divide) == operation;
                            if (isDivide)
                            {
                                result = leftNumber / rightNumber;
                            }
                            else
                            {
                                throw ErrorFactory5.d("Formula", "Unable to evaluate the expression.", new object[0]);
                            }
                        }
                    }
                }
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Both values are converted to code 20 and unboxed to ulong. Division or modulo by zero
        /// throws DivideByZeroException, and without overflow checking 3 - 5 wraps to
        /// 18446744073709551614.
        /// </summary>
        private ulong ComputeUnsigned(EngineContextBase context, object leftValue, object rightValue, OperatorKind operation)
        {
            IValueConverter reader = context.GetReader();
            ulong leftNumber = (ulong)reader.ConvertTo(leftValue, 20, 0, 0);
            ulong rightNumber = (ulong)reader.ConvertTo(rightValue, 20, 0, 0);
            bool isAdd = (OperatorKind.Add) == operation;
            ulong result;
            if (isAdd)
            {
                result = rightNumber + leftNumber;
            }
            else
            {
                bool isSubtract = (OperatorKind.Subtract) == operation;
                if (isSubtract)
                {
                    result = leftNumber - rightNumber;
                }
                else
                {
                    bool isModulo = (OperatorKind.Modulo) == operation;
                    if (isModulo)
                    {
                        result = leftNumber % rightNumber;
                    }
                    else
                    {
                        bool isMultiply = (OperatorKind.Multiply) == operation;
                        if (isMultiply)
                        {
                            result = leftNumber * rightNumber;
                        }
                        else
                        {
                            bool isDivide = (OperatorKind.Divide) == operation;
                            if (isDivide)
                            {
                                result = leftNumber / rightNumber;
                            }
                            else
                            {
                                throw ErrorFactory5.d("Formula", "Unable to evaluate the expression.", new object[0]);
                            }
                        }
                    }
                }
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Double arithmetic never throws here: 1.0 / 0.0 is positive infinity, 0.0 / 0.0 is NaN,
        /// and % keeps the sign of the dividend, so 7.5 % 2 is 1.5.
        /// </summary>
        private double ComputeDouble(EngineContextBase context, object leftValue, object rightValue, OperatorKind operation)
        {
            IValueConverter reader = context.GetReader();
            double leftNumber = reader.ReadDouble(leftValue, 0.0);
            double rightNumber = reader.ReadDouble(rightValue, 0.0);
            bool isAdd = (OperatorKind.Add) == operation;
            double result;
            if (isAdd)
            {
                result = rightNumber + leftNumber;
            }
            else
            {
                bool isSubtract = (OperatorKind.Subtract) == operation;
                if (isSubtract)
                {
                    result = leftNumber - rightNumber;
                }
                else
                {
                    bool isModulo = (OperatorKind.Modulo) == operation;
                    if (isModulo)
                    {
                        result = leftNumber % rightNumber;
                    }
                    else
                    {
                        bool isMultiply = (OperatorKind.Multiply) == operation;
                        if (isMultiply)
                        {
                            result = leftNumber * rightNumber;
                        }
                        else
                        {
                            bool isDivide = (OperatorKind.Divide) == operation;
                            if (isDivide)
                            {
                                result = leftNumber / rightNumber;
                            }
                            else
                            {
                                throw ErrorFactory5.d("Formula", "Unable to evaluate the expression.", new object[0]);
                            }
                        }
                    }
                }
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Decimal arithmetic always checks overflow, so out-of-range results throw
        /// OverflowException, and a zero divisor throws DivideByZeroException for both / and %. The
        /// branch order differs from the other Compute methods but maps the same operators.
        /// </summary>
        private decimal ComputeDecimal(EngineContextBase context, object leftValue, object rightValue, OperatorKind operation)
        {
            IValueConverter reader = context.GetReader();
            decimal leftNumber = reader.ToDecimal(leftValue, 0);
            decimal rightNumber = reader.ToDecimal(rightValue, 0);
            bool isAdd = (OperatorKind.Add) == operation;
            decimal result;
            if (isAdd)
            {
                result = leftNumber + rightNumber;
            }
            else
            {
                bool isSubtract = (OperatorKind.Subtract) == operation;
                if (isSubtract)
                {
                    result = leftNumber - rightNumber;
                }
                else
                {
                    bool isMultiply = (OperatorKind.Multiply) == operation;
                    if (isMultiply)
                    {
                        result = leftNumber * rightNumber;
                    }
                    else
                    {
                        bool isDivide = (OperatorKind.Divide) == operation;
                        if (isDivide)
                        {
                            result = leftNumber / rightNumber;
                        }
                        else
                        {
                            bool isModulo = (OperatorKind.Modulo) == operation;
                            if (isModulo)
                            {
                                result = leftNumber % rightNumber;
                            }
                            else
                            {
                                throw ErrorFactory5.d("Formula", "Unable to evaluate the expression.", new object[0]);
                            }
                        }
                    }
                }
            }
            return result;
        }
#line hidden
        private readonly IResultFactory left;
#line hidden
        private readonly IResultFactory right;
#line hidden
        private readonly OperatorKind operatorKind;
#line hidden
        /// <summary>
        /// Null until GetColumn first runs, and kept for the life of the node after that.
        /// </summary>
        private ColumnDescriptor2 resultType;
    }
    /// <summary>
    /// Wraps an optional inner statement builder. When inner is null, calls become no-ops or return
    /// fallback values, and CreateTable can rewrite select statements locally before or after
    /// delegating.
    /// </summary>
    internal class DelegatingDatabaseHandle : IStatementBuilder
    {
#line hidden
        /// <summary>
        /// The database must be an IDatabaseEx, or the cast throws InvalidCastException. The
        /// local-rewrite flag is read once here with a default of false and never refreshed.
        /// </summary>
        public DelegatingDatabaseHandle(IDatabase database, IStatementBuilder inner)
        {
            this.dataSource = (IDatabaseEx)database;
            this.inner = inner;
            this.forceLocalRewrite = this.dataSource.GetBoolValue("", false);
        }
#line hidden
        /// <summary>
        /// With no inner builder this handle counts as the root.
        /// </summary>
        public bool IsRoot()
        {
            bool result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.IsRoot();
            }
            else
            {
                result = true;
            }
            return result;
        }
#line hidden
        public void SetAutoCommit(bool autoCommit)
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.SetAutoCommit(autoCommit);
            }
        }
#line hidden
        public void BeginTransaction()
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.BeginTransaction();
            }
        }
#line hidden
        public void Commit()
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.Commit();
            }
        }
#line hidden
        public void Rollback()
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.Rollback();
            }
        }
#line hidden
        /// <summary>
        /// With no inner builder the depth is 0, because transaction calls are not recorded here.
        /// </summary>
        public int GetTransactionDepth()
        {
            int result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetTransactionDepth();
            }
            else
            {
                result = 0;
            }
            return result;
        }
#line hidden
        public void SetTimeout(int timeout)
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.SetTimeout(timeout);
            }
        }
#line hidden
        /// <summary>
        /// Deliberately empty and not passed to the inner builder.
        /// </summary>
        public void Reset3()
        {
        }
#line hidden
        /// <summary>
        /// The metadata getters return empty arrays without an inner builder, except GetIndexes and
        /// GetProcedures, which return null, so their callers must test for null.
        /// </summary>
        public ProviderEntry[] GetDatabases()
        {
            ProviderEntry[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetDatabases();
            }
            else
            {
                result = new ProviderEntry[0];
            }
            return result;
        }
#line hidden
        public FieldGroup[] GetSchemas(string catalog)
        {
            FieldGroup[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetSchemas(catalog);
            }
            else
            {
                result = new FieldGroup[0];
            }
            return result;
        }
#line hidden
        public ColumnKey[] GetTables(string catalog, string schema, string table, string[] tableTypes)
        {
            ColumnKey[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetTables(catalog, schema, table, tableTypes);
            }
            else
            {
                result = new ColumnKey[0];
            }
            return result;
        }
#line hidden
        public ConnectionSettings5[] GetColumns(string catalog, string schema, string table, string column)
        {
            ConnectionSettings5[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetColumns(catalog, schema, table, column);
            }
            else
            {
                result = new ConnectionSettings5[0];
            }
            return result;
        }
#line hidden
        public ConnectionDescriptor[] GetIndexes(string catalog, string schema, string table)
        {
            ConnectionDescriptor[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetIndexes(catalog, schema, table);
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        public ColumnDescriptor3[] GetProcedures(string catalog, string schema, string procedure, int kind)
        {
            ColumnDescriptor3[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetProcedures(catalog, schema, procedure, kind);
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        public ParameterDescriptor[] GetKeys(string catalog, string schema, string table)
        {
            ParameterDescriptor[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetKeys(catalog, schema, table);
            }
            else
            {
                result = new ParameterDescriptor[0];
            }
            return result;
        }
#line hidden
        public SchemaEntry[] GetSequences(string catalog, string schema, string table)
        {
            SchemaEntry[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetSequences(catalog, schema, table);
            }
            else
            {
                result = new SchemaEntry[0];
            }
            return result;
        }
#line hidden
        public SchemaEntry[] GetTriggers(string catalog, string schema, string table)
        {
            SchemaEntry[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetTriggers(catalog, schema, table);
            }
            else
            {
                result = new SchemaEntry[0];
            }
            return result;
        }
#line hidden
        public ColumnInfo2[] GetUniqueKeys(string catalog, string schema, string table)
        {
            ColumnInfo2[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetUniqueKeys(catalog, schema, table);
            }
            else
            {
                result = new ColumnInfo2[0];
            }
            return result;
        }
#line hidden
        public ColumnInfo2[] GetConstraints(string catalog, string schema, string table)
        {
            ColumnInfo2[] result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.GetConstraints(catalog, schema, table);
            }
            else
            {
                result = new ColumnInfo2[0];
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Without an inner builder no handle is created and null is returned; BeginScope behaves
        /// the same way.
        /// </summary>
        public EvdeFenStatement CreateTableHandle(NamedItem item)
        {
            EvdeFenStatement result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.CreateTableHandle(item);
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        public DescriptorSet BeginScope(EvdeFenStatement statement)
        {
            DescriptorSet result;
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                result = this.inner.BeginScope(statement);
            }
            else
            {
                result = null;
            }
            return result;
        }
#line hidden
        /// <summary>
        /// Chooses between plain delegation and local processing. Statements that pass the
        /// pass-through test go straight to the inner builder. Compound sources go to
        /// CreateCompoundTable. Select statements get aliases rewritten and parameters bound, are
        /// run by the inner builder, may be requeried, and are wrapped in a QueryBuilder result.
        /// Anything else returns the inner result unchanged.
        /// </summary>
        public ResultSet CreateTable(EvdeFenStatement statement, TypedValueList parameters, int flags)
        {
            NamedItem item = statement.ww();
            // Pass-through holds when the item index is not 1, or when the local-rewrite flag is
            // off, statement.wV() is false and the target node is not a RawStatement. Example:
            // index 1 with a RawStatement target is processed locally, whatever the flag says.
            bool passThrough = item.GetIndex() != 1 || !this.forceLocalRewrite && !statement.wV() && !(item.GetTarget().GetNode() is RawStatement);
            if (passThrough)
            {
                // When pass-through holds but there is no inner builder, execution falls through
                // to the local path instead of returning.
                bool hasInner = this.inner != null;
                if (hasInner)
                {
                    return this.inner.CreateTable(statement, parameters, flags);
                }
            }
            ParsedStatement parsed = item.GetTarget();
            // Compound sources are checked before any alias rewrite or parameter binding and are
            // handled entirely by CreateCompoundTable.
            bool isCompound = parsed.AsSelect() is CompoundSource;
            if (isCompound)
            {
                return this.CreateCompoundTable(statement, parameters, flags);
            }
            ParsedStatement rewritten = parsed;
            bool hasSelect = parsed.AsSelect() != null;
            if (hasSelect)
            {
                // The rewrite and binding must happen before the inner builder runs, because the
                // rewritten target is installed on the statement's item and the same statement is
                // then passed to the inner builder.
                rewritten = this.RewriteFunctionAliases(parsed);
                // Parameter binding is skipped when SchemaFlags.U holds for flags; the rewritten
                // target is installed either way.
                bool skipBinding = SchemaFlags.U(flags);
                if (!skipBinding)
                {
                    ConnectionHelper.BindParameters(rewritten, parameters, this.dataSource.GetTypeInfo());
                }
                // When RewriteFunctionAliases found nothing to change, rewritten is the original
                // target and this assignment leaves the item as it was.
                statement.ww().SetTarget(rewritten);
            }
            ResultSet innerResult = null;
            bool hasInnerHandle = this.inner != null;
            if (hasInnerHandle)
            {
                // innerResult stays null without an inner builder, and the QueryBuilder below is
                // then given null as its inner result.
                innerResult = this.inner.CreateTable(statement, parameters, flags);
            }
            try
            {
                // The decisions below use the original parsed target, while the inner builder
                // received the rewritten one.
                bool isSelect = parsed.AsSelect() != null;
                if (isSelect)
                {
                    // A requery is tried when B() holds on the select of either the rewritten or
                    // the original statement.
                    bool needsRequery = (rewritten.AsSelect() != null && rewritten.AsSelect().B()) || (parsed.AsSelect() != null && parsed.AsSelect().B());
                    if (needsRequery)
                    {
                        ParsedStatement requery = QueryRewriter.RewriteQuery(parsed, innerResult);
                        // The requeried statement replaces parsed only when it is not Equal to it,
                        // so an equal rewrite keeps the original instance.
                        bool unchanged = requery.Equals(parsed);
                        if (!unchanged)
                        {
                            parsed = requery;
                        }
                    }
                    bool isSelectStatement = parsed.GetNode() is SelectStatement;
                    if (isSelectStatement)
                    {
                        // ColumnItem entries are replaced in place in the list returned by
                        // GetColumns with a ColumnExpression built from column.l(); other columns
                        // are left as they are.
                        ItemList2<SqlNode> columns = parsed.GetNode().GetColumns();
                        int index = 0;
                        while (index < columns.GetCount())
                        {
                            SqlNode column = columns.GetAt(index);
                            bool isColumnItem = column is ColumnItem;
                            if (isColumnItem)
                            {
                                columns.SetAt(index, new ColumnExpression(column.l()));
                            }
                            index++;
                        }
                    }
                    // The final result is a QueryBuilder over the inner result, driven by the
                    // select node, with case handling taken from the IgnoreCase setting, which
                    // defaults to false.
                    return new QueryBuilder(this.dataSource, innerResult).A(new FormulaBuilder(), parsed.GetNode(), this.dataSource.GetBoolSetting(ConnectionOption.IgnoreCase, false)).U();
                }
                return innerResult;
            }
            catch (Exception)
            {
                bool hasResult = innerResult != null;
                if (hasResult)
                {
                    try
                    {
                        innerResult.RP();
                    }
                    catch (Exception)
                    {
                    }
                }
                throw;
            }
        }
#line hidden
        public void Open()
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.Open();
            }
        }
#line hidden
        public void Initialize()
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.Initialize();
            }
        }
#line hidden
        public void Close()
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.Close();
            }
        }
#line hidden
        public IStatementBuilder GetInner()
        {
            IStatementBuilder result = this.inner;
            return result;
        }
#line hidden
        public void Attach(EvdeFenStatement statement)
        {
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                this.inner.Attach(statement);
            }
        }
#line hidden
        /// <summary>
        /// Works on a clone so the caller's statement is never modified. If any visitor reports a
        /// change, the clone is normalized under a ReplacementNode flagged for the FunctionAlias
        /// stage and returned; otherwise the original statement is returned and the clone is
        /// dropped.
        /// </summary>
        public ParsedStatement RewriteFunctionAliases(ParsedStatement statement)
        {
            ParsedStatement copy = (ParsedStatement)statement.Clone2();
            // The factory, the substitutor, the finder and the flattener are created outside the
            // try, so failures while building them are not wrapped in DetailedException.
            INodeFactory factory = this.dataSource.GetQueryPlan(copy.GetNode());
            ReferenceSubstitutor substitutor = new ReferenceSubstitutor(copy.AsSelect().GetColumns());
            ColumnFinder finder = new ColumnFinder(copy, this.dataSource.GetBoolSetting(ConnectionOption.IgnoreCase, false));
            SubqueryFlattener flattener = new SubqueryFlattener(factory, copy);
            try
            {
                // All three visitors run in this order on the same clone, and their results are
                // combined only afterwards, so a change found by an early visitor does not skip
                // the later ones.
                bool substituted = substitutor.VisitNode(copy);
                bool found = finder.VisitNode(copy);
                bool flattened = flattener.VisitNode(copy);
                bool changed = substituted || found || flattened;
                if (changed)
                {
                    ReplacementNode replacement = new ReplacementNode();
                    replacement.U(StageKind.FunctionAlias, true);
                    copy.Normalize(replacement.U(), null);
                    return copy;
                }
                return statement;
            }
            catch (Exception error)
            {
                // Failures from the visitors or from Normalize are rethrown as a DetailedException
                // tagged FuncAliasContext, with the message built by StringUtil.xB and the
                // original error kept as the inner exception.
                throw new DetailedException("FuncAliasContext", StringUtil.xB(error), error);
            }
        }
#line hidden
        /// <summary>
        /// Runs the statement on the inner builder first, then builds a derived table whose columns
        /// mirror the inner result's column descriptors, and wraps it in a QueryBuilder over that
        /// inner result.
        /// </summary>
        private ResultSet CreateCompoundTable(EvdeFenStatement statement, TypedValueList parameters, int flags)
        {
            ResultSet innerResult = null;
            NamedItem item = statement.ww();
            ParsedStatement parsed = item.GetTarget();
            bool hasInner = this.inner != null;
            if (hasInner)
            {
                innerResult = this.inner.CreateTable(statement, parameters, flags);
            }
            ItemList2<SqlNode> columns = new ItemList2<SqlNode>();
            // Rc() supplies one descriptor per result column, and one column expression is built
            // for each, in the same order.
            ConnectionSettings5[] sourceColumns = innerResult.Rc();
            int index = 0;
            while (index < sourceColumns.Length)
            {
                ConnectionSettings5 sourceColumn = sourceColumns[index];
                // When StringUtil.vO holds for the display name, the expression uses only the
                // password and unit-name accessors; otherwise a qualified name made of host,
                // database and display name is placed in front of them.
                SqlNode expression = StringUtil.vO(sourceColumn.GetDisplayName()) ? new ColumnExpression(sourceColumn.GetPassword(), sourceColumn.GetUnitName()) : new ColumnExpression(QualifiedName.BeginWithParts(sourceColumn.GetHost(), sourceColumn.GetDatabase(), sourceColumn.GetDisplayName()).U(), sourceColumn.GetPassword(), sourceColumn.GetUnitName());
                // Each expression keeps its source descriptor in a ColumnSourceHolder, so the
                // derived column stays linked to the inner result column it came from.
                expression.U(new ColumnSourceHolder(sourceColumn));
                columns.Add(expression);
                index++;
            }
            ColumnSchemaRow derived = new DerivedTable((SqlDialect)null);
            derived.SetColumns(columns);
            QualifiedName source = parsed.GetNode().GetSourceTable();
            QualifiedName alias = null;
            bool hasSource = source != null;
            if (!hasSource)
            {
                // Without a source table the derived table is named DUMMY; otherwise it gets a
                // clone of the source name, so it does not share the parsed statement's instance.
                alias = QualifiedName.Begin("DUMMY").U();
            }
            else
            {
                alias = (QualifiedName)source.Clone2();
            }
            derived.yu(alias);
            // Case handling is passed as true here, while CreateTable passes the IgnoreCase
            // setting.
            ResultSet result = new QueryBuilder(this.dataSource, innerResult).A(new FormulaBuilder(), derived, true).U();
            return result;
        }
#line hidden
        /// <summary>
        /// Protected internal, so subclasses and code in the same assembly can read or replace the
        /// inner builder after construction.
        /// </summary>
        protected internal IStatementBuilder inner;
#line hidden
        /// <summary>
        /// Stored as IDatabaseEx through the constructor cast; used for settings, type info, query
        /// plans and QueryBuilder construction.
        /// </summary>
        protected internal IDatabaseEx dataSource;
#line hidden
        /// <summary>
        /// Fixed at construction; when true, every statement whose item index is 1 takes the local
        /// path in CreateTable.
        /// </summary>
        private bool forceLocalRewrite;
    }
}
