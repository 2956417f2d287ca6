/*
 * Implements query functions as FunctionBase subclasses, from LDQUARTER through
 * SMALLDATETIMEFROMPARTS. Each class passes its function name and three numbers to the
 * FunctionBase constructor and overrides Evaluate, which takes the evaluation context and the
 * argument array and returns a boxed result. Most Evaluate methods first call L with the
 * arguments, return null when g reports true for a required argument, and read values through the
 * FunctionBase.ValueCast helpers. Bad arguments raise the exception built by
 * ResourceMessages2.CreateException under "Function". LEAST also overrides BuildExpression to pick
 * a result type code, RAND reports itself non-deterministic, and the only static fields are
 * LOCATE's combiner and MONTHNAME's name table.
 */
using QueryEngine;

# pragma warning disable 1591

namespace QueryEngine
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Linq;
    
    
    /// <summary>
    /// LDQUARTER starts from the value lx gives for the first argument, optionally moves it by a
    /// number of quarters, moves it again by an amount derived from B(), and returns a new
    /// DateTimeValue built from p(), B() and FQ() of the result.
    /// </summary>
    class LastDayOfQuarterFunction : FunctionBase
    {
        
        public LastDayOfQuarterFunction() : 
                base("LDQUARTER", 6, 1, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            // DateTimeValue.S() is passed as lx's second argument here, where MINUTE, MONTH and
            // the other date functions pass new DateTimeValue().
            DateTimeValue date = FunctionBase.ValueCast.lx(args[0], DateTimeValue.S());
            if ((args.Length >= 2))
            {
                int quarterOffset = FunctionBase.ValueCast.lP(args[1], 0);
                // The quarter count is multiplied by 3 before it goes to Y, so an offset of 1
                // passes 3 and an offset of -2 passes -6. This runs before the step below, so that
                // step reads B() after the offset has been applied.
                date.Y((quarterOffset * 3));
            }
            // 2 - ((B() - 1) % 3) cycles 2, 1, 0 as B() runs 1, 2, 3 and repeats from 4: B() = 5
            // gives 2 - (4 % 3) = 1, and B() = 12 gives 2 - 2 = 0.
            date.Y((2 - ((date.B() - 1) 
                        % 3)));
            // A fresh DateTimeValue is built from p(), B() and FQ() of the adjusted value, so the
            // returned object is a different instance from date.
            object result = new DateTimeValue(date.p(), date.B(), date.FQ());
            return result;
        }
    }
    
    /// <summary>
    /// LEAST returns the argument that the context's comparer ranks lowest. Its BuildExpression
    /// chooses the declared result type from the type codes of the argument providers.
    /// </summary>
    class LeastFunction2 : FunctionBase
    {
        
        public LeastFunction2() : 
                base("LEAST", -99, 1, -1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            // A single argument is returned as given, with no g check and no comparison.
            if ((args.Length == 1))
            {
                result = args[0];
            }
            else
            {
                // The scan starts at the first argument, so the null check below covers every
                // position, the first one included.
                object least = args[0];
                IValueComparer comparer = context.GetComparer();
                int index = 0;
                for (
                ; (index < args.Length); 
                index = (index + 1))
                {
                    object candidate = args[index];
                    // Any argument for which g reports true ends the scan at once and makes the
                    // whole call return null, even if a lower value was already found.
                    if (this.g(candidate))
                    {
                        return null;
                    }
                    // The candidate replaces the running minimum only when Compare returns true
                    // for (candidate, least, AtomKind.LessThan). When Compare returns false for
                    // equal values, the earlier argument stays in place.
                    if (comparer.Compare(candidate, least, AtomKind.LessThan))
                    {
                        least = candidate;
                    }
                }
                result = least;
            }
            return result;
        }
        
        /// <summary>
        /// Builds one type code per argument. It uses GetItem's v() when GetItem is non-null,
        /// otherwise GetHandle's X() when that is non-null; otherwise the slot keeps the 0 it got
        /// when the array was created. The code chosen by GetResultType goes into a new
        /// ExtendedDescriptor, with oK() passed twice, and that descriptor is wrapped in the
        /// ConnectionContext returned as the provider.
        /// </summary>
        public override IProvider BuildExpression(IProvider[] arguments)
        {
            int[] types = new int[arguments.Length];
            for (int index = 0; (index < arguments.Length); index = (index + 1))
            {
                if ((arguments[index].GetItem() != null))
                {
                    types[index] = arguments[index].GetItem().v();
                }
                else
                {
                    if ((arguments[index].GetHandle() != null))
                    {
                        types[index] = arguments[index].GetHandle().X();
                    }
                }
            }
            int resultType = LeastFunction2.GetResultType(types);
            ExtendedDescriptor descriptor = new ExtendedDescriptor(-1, "", "", "", "", this.oK(), this.oK(), resultType, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            IProvider provider = new ConnectionContext(descriptor, null);
            return provider;
        }
        
        /// <summary>
        /// When every code is in AllNumeric's set, returns the first of 7, 8, 15, 12, 11 that is
        /// present, so {11, 8} gives 8 and {12, 15} gives 15. A set holding only 10s matches none
        /// of these and falls to 16. Otherwise 6, 5 or 17 is returned only when every code equals
        /// that value, and any other mix ends at 16. An empty array counts as all numeric, finds no
        /// preferred code and also gives 16.
        /// </summary>
        private static int GetResultType(int[] types)
        {
            int defaultType = 16;
            if (LeastFunction2.AllNumeric(types))
            {
                int[] preferredTypes = new int[] { 7, 8, 15, 12, 11 };
                foreach (int preferred in preferredTypes)
                {
                    if ((Array.IndexOf(types, preferred) >= 0))
                    {
                        return preferred;
                    }
                }
            }
            else
            {
                if (LeastFunction2.AllOfType(types, 6))
                {
                    return 6;
                }
                if (LeastFunction2.AllOfType(types, 5))
                {
                    return 5;
                }
                if (LeastFunction2.AllOfType(types, 17))
                {
                    return 17;
                }
                if ((Array.IndexOf(types, 16) >= 0))
                {
                    return 16;
                }
            }
            return defaultType;
        }
        
        /// <summary>
        /// Accepts the six codes 12, 7, 15, 8, 11 and 10. Code 10 counts as numeric here but is
        /// absent from GetResultType's preferred list.
        /// </summary>
        private static bool AllNumeric(int[] types)
        {
            foreach (int type in types)
            {
                if (!(((type == 12) 
                            || ((type == 7) 
                            || ((type == 15) 
                            || ((type == 8) 
                            || ((type == 11) 
                            || (type == 10))))))))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// True when every code equals expected, and also for an empty array. GetResultType only
        /// reaches this for non-empty arrays, because an empty one already passes AllNumeric.
        /// </summary>
        private static bool AllOfType(int[] types, int expected)
        {
            foreach (int type in types)
            {
                if ((type != expected))
                {
                    return false;
                }
            }
            return true;
        }
    }
    
    /// <summary>
    /// LEFT passes the first argument's text to C with 0 and a count taken from the second
    /// argument. Null arguments give null and a negative count is an error.
    /// </summary>
    class LeftFunction : FunctionBase
    {
        
        public LeftFunction() : 
                base("LEFT", 16, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], null);
                int count = -1;
                count = FunctionBase.ValueCast.lP(args[1], 0);
                // Zero is allowed and passes 0 as the end to C; only a negative count raises the
                // error.
                if ((count < 0))
                {
                    throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The count value requires a positive number.", new object[0]), new object[0]);
                }
                // Math.Min caps the end position at text.Length, so a text of length 4 with count
                // 10 passes 0 and 4 to C.
                result = StringUtil2.C(text, 0, Math.Min(text.Length, count));
            }
            return result;
        }
    }
    
    /// <summary>
    /// LEN returns 0 when StringUtil.yv reports true for the text, otherwise the .NET string
    /// length. That length counts UTF-16 code units, so a character outside the Basic Multilingual
    /// Plane counts as 2.
    /// </summary>
    class LengthFunction : FunctionBase
    {
        
        public LengthFunction() : 
                base("LEN", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], null);
                if (StringUtil.yv(text))
                {
                    result = 0;
                }
                else
                {
                    result = text.Length;
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// LOCATE passes the text and the search string, plus an optional start, to the shared
    /// ArgumentCombiner's lw. It turns the string lw returns into a one-based position.
    /// </summary>
    class LocateFunction : FunctionBase
    {
        
        public LocateFunction() : 
                base("LOCATE", 11, 2, 3)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                string search = FunctionBase.ValueCast.ll(args[0], null);
                string text = FunctionBase.ValueCast.ll(args[1], null);
                string position;
                if ((args.Length == 2))
                {
                    ArgumentCombiner combiner = LocateFunction.Combiner;
                    string source = text;
                    position = combiner.lw(source, new string[] {
                                search});
                }
                else
                {
                    // The third argument is taken as one-based and lowered by 1 before
                    // string.Concat turns it into text, so a start of 1 reaches lw as "0".
                    int start = (FunctionBase.ValueCast.lP(args[2], 0) - 1);
                    ArgumentCombiner combiner = LocateFunction.Combiner;
                    string source = text;
                    position = combiner.lw(source, new string[] {
                                search,
                                string.Concat(start)});
                }
                // lP reads lw's string with -1 as its second argument, and 1 is added, so a
                // returned "0" becomes 1 and a "-1" becomes 0.
                result = (FunctionBase.ValueCast.lP(position, -1) + 1);
            }
            return result;
        }
        
        /// <summary>
        /// One static ArgumentCombiner is shared by every LocateFunction instance and every call.
        /// </summary>
        private static ArgumentCombiner Combiner = new ArgumentCombiner();
    }
    
    /// <summary>
    /// LOG passes Math.Log(value) / Math.Log(2.7182818284590451) to S. The divisor is about 1, so
    /// the quotient is the natural log of the value to double precision.
    /// </summary>
    class LogFunction : FunctionBase
    {
        
        public LogFunction() : 
                base("LOG", 8, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                // Math.Log gives negative infinity for 0 and NaN for a negative value; this method
                // passes both on to S without a check.
                double value = FunctionBase.ValueCast.lm(args[0], 1);
                double logBase = 2.7182818284590451;
                result = this.S((Math.Log(value) 
                                / Math.Log(logBase)));
            }
            return result;
        }
    }
    
    /// <summary>
    /// LOG10 passes Math.Log10 of the first argument to S: 1000 gives 3, 0 gives negative infinity
    /// and a negative value gives NaN.
    /// </summary>
    class Log10Function : FunctionBase
    {
        
        public Log10Function() : 
                base("LOG10", 8, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                double value = FunctionBase.ValueCast.lm(args[0], 1);
                result = this.S(Math.Log10(value));
            }
            return result;
        }
    }
    
    /// <summary>
    /// LOWER returns the lower-cased text of the first argument, or null when g reports true for
    /// it.
    /// </summary>
    class LowerFunction : FunctionBase
    {
        
        public LowerFunction() : 
                base("LOWER", 16, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                // ToLower() without a culture argument uses the current culture, so the result can
                // differ between cultures, for example for 'I' under Turkish casing rules.
                result = FunctionBase.ValueCast.ll(args[0], "").ToLower();
            }
            return result;
        }
    }
    
    /// <summary>
    /// LTRIM makes no g check, unlike most string functions here. It returns whatever StringUtil.vA
    /// gives for the text that ll produces, with null as ll's second argument.
    /// </summary>
    class LeftTrimFunction : FunctionBase
    {
        
        public LeftTrimFunction() : 
                base("LTRIM", 16, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result = StringUtil.vA(FunctionBase.ValueCast.ll(args[0], null));
            return result;
        }
    }
    
    /// <summary>
    /// MAKEDATE builds a date from a year and a day number within that year. It returns null for
    /// out-of-range parts instead of raising an error.
    /// </summary>
    class MakeDateFunction : FunctionBase
    {
        
        public MakeDateFunction() : 
                base("MAKEDATE", 5, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                // Both parts go through string.Concat, which gives the argument's ToString() text,
                // then through StringUtil.Qj with -1. A -1 result is caught by the range test
                // below, because it is below 1 for the day and below 0 for the year.
                int year = StringUtil.Qj(string.Concat(args[0]), -1);
                int dayOfYear = StringUtil.Qj(string.Concat(args[1]), -1);
                if (((dayOfYear < 1) 
                            || ((year < 0) 
                            || (year > 9999))))
                {
                    result = null;
                }
                else
                {
                    // Two-digit years are widened: 0 to 69 become 2000 to 2069, and 70 to 99
                    // become 1970 to 1999, so 5 becomes 2005 and 85 becomes 1985. The second test
                    // cannot match a year the first one changed, because that year is already 2000
                    // or more. Years 100 to 9999 are used as given.
                    if ((year < 70))
                    {
                        year = (year + 2000);
                    }
                    if (((year >= 70) 
                                && (year <= 99)))
                    {
                        year = (year + 1900);
                    }
                    DateTimeValue maxDate = new DateTimeValue(9999, 12, 31);
                    DateTimeValue date = new DateTimeValue(year, 1, 1);
                    // dayOfYear - 1 is compared with what maxDate.X(date, 0) returns for the
                    // 9999-12-31 value against January 1 of the year. A larger value gives null
                    // instead of a date.
                    if (((dayOfYear - 1) 
                                > maxDate.X(date, 0)))
                    {
                        result = null;
                    }
                    else
                    {
                        // The January 1 value is changed in place by t with dayOfYear - 1, so day
                        // 1 passes 0 and day 32 passes 31; that same object is returned.
                        date.t((dayOfYear - 1));
                        result = date;
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// MASK builds its result from three pieces: the part C takes from the text before startIndex,
    /// maskLength copies of the mask character, and the part S takes from text.Length - endIndex.
    /// Both indexes default to 0.
    /// </summary>
    class MaskFunction : FunctionBase
    {
        
        public MaskFunction() : 
                base("MASK", 16, 2, 4)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], null);
                if (StringUtil.yv(text))
                {
                    result = null;
                }
                else
                {
                    string maskCharacter = FunctionBase.ValueCast.ll(args[1], null);
                    if (StringUtil.yv(maskCharacter))
                    {
                        result = null;
                    }
                    else
                    {
                        // An empty mask character has already produced null above, so a string
                        // longer than one character is the only error case here.
                        if ((maskCharacter.Length > 1))
                        {
                            throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("The value for mask_character must be a single character", new object[0]), new object[0]);
                        }
                        int startIndex = 0;
                        if ((args.Length > 2))
                        {
                            startIndex = FunctionBase.ValueCast.lP(args[2], 0);
                            if ((startIndex < 0))
                            {
                                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must provide a positive number for {0} index.", new object[] {
                                                "start"}), new object[0]);
                            }
                        }
                        int endIndex = 0;
                        if ((args.Length > 3))
                        {
                            endIndex = FunctionBase.ValueCast.lP(args[3], 0);
                            if ((endIndex < 0))
                            {
                                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must provide a positive number for {0} index.", new object[] {
                                                "end"}), new object[0]);
                            }
                        }
                        // For text "123456789" with start 2 and end 3, maskLength is 9 - 3 - 2 =
                        // 4. The mask character goes to NV four times after the C part from 0 to
                        // 2, and the S part from index 6 follows. If start plus end reaches the
                        // text length, maskLength is below 1 and the text comes back unchanged.
                        int maskLength = ((text.Length - endIndex) 
                                    - startIndex);
                        if ((maskLength < 1))
                        {
                            result = text;
                        }
                        else
                        {
                            TextBuilder builder = new TextBuilder(StringUtil2.C(text, 0, startIndex));
                            int index = 0;
                            for (
                            ; (index < maskLength); 
                            index = (index + 1))
                            {
                                builder.NV(maskCharacter);
                            }
                            // With endIndex 0 no tail is passed to NV. text.Length - endIndex
                            // cannot fall below startIndex here, because maskLength is at least 1.
                            if ((endIndex > 0))
                            {
                                builder.NV(StringUtil2.S(text, (text.Length - endIndex)));
                            }
                            result = builder.ToString();
                        }
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// MINUTE returns FE() of the value lx gives for the first argument, with a fresh DateTimeValue
    /// as lx's second argument.
    /// </summary>
    class MinuteFunction : FunctionBase
    {
        
        public MinuteFunction() : 
                base("MINUTE", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                DateTimeValue date = FunctionBase.ValueCast.lx(args[0], new DateTimeValue());
                result = date.FE();
            }
            return result;
        }
    }
    
    /// <summary>
    /// MOD picks its arithmetic type by checking double, then float, then long, then short, and
    /// falls back to int for any other pair. The C# % operator keeps the sign of the dividend, so
    /// -7 % 3 is -1 and 7 % -3 is 1.
    /// </summary>
    class ModFunction2 : FunctionBase
    {
        
        public ModFunction2() : 
                base("MOD", -99, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                // One double argument is enough for both values to go through lm, so an int 7 and
                // a double 2.5 give 7.0 % 2.5 = 2.0. For double and float, a zero divisor yields
                // NaN rather than an exception.
                if (((args[0] is double) 
                            || (args[1] is double)))
                {
                    double dividend = FunctionBase.ValueCast.lm(args[0], 0);
                    double divisor = FunctionBase.ValueCast.lm(args[1], 0);
                    result = (dividend % divisor);
                }
                else
                {
                    if (((args[0] is float) 
                                || (args[1] is float)))
                    {
                        float dividend = FunctionBase.ValueCast.ls(args[0], 0);
                        float divisor = FunctionBase.ValueCast.ls(args[1], 0);
                        result = (dividend % divisor);
                    }
                    else
                    {
                        // For long, short and int, a zero divisor makes the % operator throw
                        // DivideByZeroException.
                        if (((args[0] is long) 
                                    || (args[1] is long)))
                        {
                            long dividend = FunctionBase.ValueCast.lr(args[0], 0);
                            long divisor = FunctionBase.ValueCast.lr(args[1], 0);
                            result = (dividend % divisor);
                        }
                        else
                        {
                            if (((args[0] is short) 
                                        || (args[1] is short)))
                            {
                                short dividend = FunctionBase.ValueCast.lH(args[0], 0);
                                short divisor = FunctionBase.ValueCast.lH(args[1], 0);
                                // short % short is computed as int in C#, so this branch boxes an
                                // int, not a short.
                                result = (dividend % divisor);
                            }
                            else
                            {
                                // Every other pair, decimal or string arguments included, is read
                                // through lP as int.
                                int dividend = FunctionBase.ValueCast.lP(args[0], 0);
                                int divisor = FunctionBase.ValueCast.lP(args[1], 0);
                                result = (dividend % divisor);
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// MONTH returns B() of the value lx gives for the first argument, with a fresh DateTimeValue
    /// as lx's second argument.
    /// </summary>
    class MonthFunction : FunctionBase
    {
        
        public MonthFunction() : 
                base("MONTH", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                DateTimeValue date = FunctionBase.ValueCast.lx(args[0], new DateTimeValue());
                result = date.B();
            }
            return result;
        }
    }
    
    /// <summary>
    /// MONTHNAME indexes the static English name table with B() - 1, so 1 gives "January" and 12
    /// gives "December".
    /// </summary>
    class MonthNameFunction : FunctionBase
    {
        
        static string[] MonthNames = new string[] {
                "January",
                "February",
                "March",
                "April",
                "May",
                "June",
                "July",
                "August",
                "September",
                "October",
                "November",
                "December"};

        public MonthNameFunction() : 
                base("MONTHNAME", 16, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            object result;
            // L is not called here, unlike most functions in this set. Null is returned when g
            // reports true or when the length of ll's text for the argument is 0.
            if ((this.g(args[0]) 
                        || (FunctionBase.ValueCast.ll(args[0], null).Length <= 0)))
            {
                result = null;
            }
            else
            {
                DateTimeValue date;
                // A DateTimeValue argument is used directly. Any other value goes through lx with
                // null as its second argument, and a null from lx gives a null name without a
                // table lookup.
                if ((args[0] is DateTimeValue))
                {
                    date = ((DateTimeValue)(args[0]));
                }
                else
                {
                    date = FunctionBase.ValueCast.lx(args[0], null);
                }
                result = (date == null) ? null : MonthNameFunction.MonthNames[(date.B() - 1)];
            }
            return result;
        }
    }
    
    /// <summary>
    /// NCHAR turns a code into a one-character string, so 65 gives "A". Codes outside 0 to 65535,
    /// the range of a .NET char, give null.
    /// </summary>
    class NCharFunction : FunctionBase
    {
        
        public NCharFunction() : 
                base("NCHAR", 16, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                // When g reports true, the result is a string holding the single character '\0',
                // not null.
                result = string.Concat('\0');
            }
            else
            {
                int code = FunctionBase.ValueCast.lP(args[0], -1);
                if (((code < 0) 
                            || (code > 65535)))
                {
                    result = null;
                }
                else
                {
                    result = string.Concat(((char)(code)));
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// NEGATE flips the sign of a boxed short, int, long, double, float or decimal; any other type
    /// raises the "Invalid dataTypes" error.
    /// </summary>
    class NegateFunction2 : FunctionBase
    {
        
        public NegateFunction2() : 
                base("NEGATE", -99, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                if ((args[0] is short))
                {
                    short shortValue = ((short)(args[0]));
                    // Unary minus on a short yields an int in C#, so a short 5 comes back as the
                    // int -5.
                    result = (-shortValue);
                }
                else
                {
                    if ((args[0] is int))
                    {
                        int intValue = ((int)(args[0]));
                        result = (-intValue);
                    }
                    else
                    {
                        if ((args[0] is long))
                        {
                            long longValue = ((long)(args[0]));
                            result = (-longValue);
                        }
                        else
                        {
                            if ((args[0] is double))
                            {
                                double doubleValue = ((double)(args[0]));
                                // Subtracting from 0 makes both 0.0 and -0.0 come back as positive
                                // zero; the float branch below does the same.
                                result = (0 - doubleValue);
                            }
                            else
                            {
                                if ((args[0] is float))
                                {
                                    float floatValue = ((float)(args[0]));
                                    result = (0 - floatValue);
                                }
                                else
                                {
                                    if ((args[0] is decimal))
                                    {
                                        decimal decimalValue = ((decimal)(args[0]));
                                        // Decimal subtraction keeps the operand's scale, so 1.50m
                                        // comes back as -1.50m.
                                        decimal zero = new decimal(0);
                                        result = (zero - decimalValue);
                                    }
                                    else
                                    {
                                        throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Invalid dataTypes for Function NEGATE.", new object[0]), new object[0]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// OCTET_LENGTH counts the UTF-8 bytes of the text: "abc" gives 3, "é" gives 2, and a character
    /// outside the Basic Multilingual Plane gives 4.
    /// </summary>
    class OctetLengthFunction : FunctionBase
    {
        
        public OctetLengthFunction() : 
                base("OCTET_LENGTH", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], "");
                try
                {
                    result = System.Text.Encoding.UTF8.GetByteCount(text);
                }
                catch (System.Exception )
                {
                    throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("It doesn\'t support to convert the \'{0}\' to \'{1}\'.", new object[] {
                                    args[0].GetType().ToString(),
                                    "BINARY"}), new object[0]);
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// PATINDEX handles only patterns that begin or end with '%'. It turns the pattern into a .NET
    /// regular expression, searches the second argument, and returns the one-based index of the
    /// first match, or 0.
    /// </summary>
    class PatIndexFunction : FunctionBase
    {
        
        public PatIndexFunction() : 
                base("PATINDEX", 11, 1, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            // Null also comes back when only one argument is given, so the pattern alone never
            // produces a number.
            if ((this.g(args[0]) 
                        || (FunctionBase.ValueCast.ll(args[0], null).Length <= 0)
                        || (args.Length < 2) || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                string pattern = FunctionBase.ValueCast.ll(args[0], null);
                bool leadingWildcard = false;
                bool trailingWildcard = false;
                if (pattern.StartsWith("%"))
                {
                    leadingWildcard = true;
                }
                if (pattern.EndsWith("%"))
                {
                    trailingWildcard = true;
                }
                // The wildcards become anchors: "%ab%" is searched unanchored as "ab", "%ab"
                // becomes "ab$" and must match at the end, and "ab%" becomes "^ab" and must match
                // at the start. A pattern with no '%' at either end returns 0 without any regex
                // work.
                if ((leadingWildcard 
                            && trailingWildcard))
                {
                    pattern = StringUtil2.C(pattern, 1, (pattern.Length - 1));
                }
                else
                {
                    if ((leadingWildcard 
                                && !trailingWildcard))
                    {
                        pattern = (StringUtil2.S(pattern, 1) + "$");
                    }
                    else
                    {
                        if ((!leadingWildcard 
                                    && trailingWildcard))
                        {
                            pattern = ("^" + StringUtil2.C(pattern, 0, (pattern.Length - 1)));
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
                // For example, "%a_c%" is trimmed to "a_c", and the loop emits an escaped "a",
                // then ".", then an escaped "c", giving "a.c". Against "xxabcx" that matches at
                // index 2, so the result is 3.
                TextBuilder builder = new TextBuilder();
                bool inSet = false;
                int index = 0;
                for (
                ; (index < pattern.Length); 
                index = (index + 1))
                {
                    char character = pattern[index];
                    // '_' is turned into ".", exactly one character. The added anchors and "[...]"
                    // sets are copied as written; every other character, including a '%' inside
                    // the pattern, is escaped so it matches literally.
                    if (inSet)
                    {
                        builder.NV(character);
                        // Inside a set, every character is copied unescaped until the closing ']',
                        // which is copied and ends the set.
                        inSet = character != ']';
                    }
                    else if ((character == '_'))
                    {
                        builder.NV(".");
                    }
                    else if (character == '[' || (index == 0 && !leadingWildcard)
                        || (index == pattern.Length - 1 && !trailingWildcard))
                    {
                        builder.NV(character);
                        inSet = character == '[';
                    }
                    else
                    {
                        builder.NV(Regex.Escape(character.ToString()));
                    }
                }
                pattern = builder.ToString();
                // RegexOptions.Singleline lets the '.' produced from '_' match a newline too.
                Regex regex = new Regex(pattern, RegexOptions.Singleline);
                System.Text.RegularExpressions.Match match = regex.Match(FunctionBase.ValueCast.ll(args[1], null));
                if (match.Success)
                {
                    // match.Index is zero-based, so 1 is added: a match at the start of the text
                    // gives 1, and 0 is left to mean no match.
                    result = (match.Index + 1);
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// PI returns the same double constant on every call and ignores the context.
    /// </summary>
    class PiFunction : FunctionBase
    {
        
        public PiFunction() : 
                base("PI", 8, 0, 0)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result = 3.1415926535897931;
            return result;
        }
    }
    
    /// <summary>
    /// POSITION returns the one-based position of the first argument inside the second, or 0 when
    /// it is absent.
    /// </summary>
    class PositionFunction : FunctionBase
    {
        
        public PositionFunction() : 
                base("POSITION", 11, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[1], null);
                string search = FunctionBase.ValueCast.ll(args[0], null);
                // string.IndexOf(string, int) compares using the current culture, and an empty
                // search string yields 0, so an empty first argument returns 1.
                result = (text.IndexOf(search, 0) + 1);
            }
            return result;
        }
    }
    
    /// <summary>
    /// POWER returns Math.Pow of the two arguments as a double, so 2 and 10 give 1024. A negative
    /// base with a fractional exponent gives NaN, and results too large for a double become
    /// infinity instead of failing.
    /// </summary>
    class PowerFunction : FunctionBase
    {
        
        public PowerFunction() : 
                base("POWER", 8, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                double baseValue = FunctionBase.ValueCast.lm(args[0], 0);
                double exponent = FunctionBase.ValueCast.lm(args[1], 0);
                result = Math.Pow(baseValue, exponent);
            }
            return result;
        }
    }
    
    /// <summary>
    /// QUARTER maps B() values 1-3, 4-6, 7-9 and 10-12 to 1 through 4, so 5 gives 2 and 10 gives 4.
    /// </summary>
    class QuarterFunction : FunctionBase
    {
        
        public QuarterFunction() : 
                base("QUARTER", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                DateTimeValue date = FunctionBase.ValueCast.lx(args[0], new DateTimeValue());
                int month = date.B();
                // A value of 0 or less, or above 12, raises the same "Month is not a valid value."
                // error from one of the two branches below.
                if ((month > 0))
                {
                    if ((month <= 3))
                    {
                        result = 1;
                    }
                    else
                    {
                        if ((month <= 6))
                        {
                            result = 2;
                        }
                        else
                        {
                            if ((month <= 9))
                            {
                                result = 3;
                            }
                            else
                            {
                                if ((month <= 12))
                                {
                                    result = 4;
                                }
                                else
                                {
                                    throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// QUOTENAME wraps a name of 1 to 128 characters in delimiters, doubling any character inside
    /// it that equals the closing delimiter; longer or empty names give null.
    /// </summary>
    class QuoteNameFunction : FunctionBase
    {
        
        public QuoteNameFunction() : 
                base("QUOTENAME", 16, 1, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || ((FunctionBase.ValueCast.ll(args[0], null).Length <= 0) 
                        || (FunctionBase.ValueCast.ll(args[0], null).Length > 128))))
            {
                result = null;
            }
            else
            {
                string name = FunctionBase.ValueCast.ll(args[0], null);
                char quote;
                // The delimiter is ']' when there is no second argument, when g reports true for
                // it, or when its text is empty. Otherwise only its first character is used, so
                // "abc" gives 'a'.
                if (((args.Length <= 1) 
                            || (this.g(args[1]) 
                            || (FunctionBase.ValueCast.ll(args[1], null).Length <= 0))))
                {
                    quote = ']';
                }
                else
                {
                    quote = FunctionBase.ValueCast.ll(args[1], null)[0];
                }
                // '[' and ']' lead to the same result: ']' closes and '[' opens. Any other
                // character, such as '"', goes on both sides.
                if ((quote == '['))
                {
                    quote = ']';
                }
                TextBuilder builder = new TextBuilder();
                if ((quote == ']'))
                {
                    builder.NV('[');
                }
                else
                {
                    builder.NV(quote);
                }
                int index = 0;
                for (
                ; (index < name.Length); 
                index = (index + 1))
                {
                    char character = name[index];
                    // Only the closing delimiter is doubled: with the default, a ']' in the name
                    // is passed to NV twice, while a '[' is passed once.
                    if ((character == quote))
                    {
                        builder.NV(character).NV(character);
                    }
                    else
                    {
                        builder.NV(character);
                    }
                }
                builder.NV(quote);
                result = builder.ToString();
            }
            return result;
        }
    }
    
    /// <summary>
    /// RADIANS multiplies the first argument by a fixed factor, so 180 gives about 3.14159 and 90
    /// gives about 1.5708.
    /// </summary>
    class RadiansFunction : FunctionBase
    {
        
        public RadiansFunction() : 
                base("RADIANS", 8, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                double degrees = FunctionBase.ValueCast.lm(args[0], 0);
                result = (degrees * 0.017453292519943295);
            }
            return result;
        }
    }
    
    /// <summary>
    /// RAND returns System.Random.NextDouble, which is at least 0 and below 1. The generator is
    /// seeded either from Clock.O() or from the first argument.
    /// </summary>
    class RandFunction : FunctionBase
    {
        
        public RandFunction() : 
                base("RAND", 8, 0, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((args.Length == 0))
            {
                result = this.NextFromClock();
            }
            else
            {
                int seed = FunctionBase.ValueCast.lP(args[0], 0);
                // Each call builds a new System.Random from the seed, so the same seed always
                // returns the same first value; RAND(5) repeats on every call.
                result = this.NextFromSeed(seed);
            }
            return result;
        }
        
        /// <summary>
        /// Reports false even when a seed argument makes the value repeatable.
        /// </summary>
        public override bool IsDeterministic()
        {
            bool deterministic = false;
            return deterministic;
        }
        
        private double NextFromClock()
        {
            long seed = Clock.O();
            double value = this.NextFromSeed(seed);
            return value;
        }
        
        private double NextFromSeed(long seed)
        {
            // The long seed is narrowed with an (int) cast. In an unchecked context that keeps the
            // low 32 bits, so seeds that differ only above bit 31 give the same value.
            System.Random random = new System.Random(((int)(seed)));
            double value = random.NextDouble();
            return value;
        }
    }
    
    /// <summary>
    /// REPLACE returns null when g reports true for any argument, or when StringUtil.yv reports
    /// true for the text. When yv reports true for the search string, the third argument's text is
    /// returned in place of the original.
    /// </summary>
    class ReplaceFunction : FunctionBase
    {
        
        public ReplaceFunction() : 
                base("REPLACE", 16, 3, 3)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || (this.g(args[1]) || this.g(args[2]))))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], null);
                if (StringUtil.yv(text))
                {
                    result = null;
                }
                else
                {
                    string search = FunctionBase.ValueCast.ll(args[1], null);
                    if (StringUtil.yv(search))
                    {
                        result = FunctionBase.ValueCast.ll(args[2], null);
                    }
                    else
                    {
                        // Otherwise StringUtil.Fd receives the text, the search string and the
                        // replacement text, and its result is returned.
                        text = StringUtil.Fd(text, search, FunctionBase.ValueCast.ll(args[2], null));
                        result = text;
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// REPLICATE passes the text to NV count times. When g reports true for the first argument the
    /// result is an empty string, not null, and a count below 1 gives null.
    /// </summary>
    class ReplicateFunction : FunctionBase
    {
        
        public ReplicateFunction() : 
                base("REPLICATE", 16, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = "";
            }
            else
            {
                int count = 0;
                // Only the first argument goes through g; the count is read by lP with 0 as its
                // second argument.
                count = FunctionBase.ValueCast.lP(args[1], 0);
                if ((count < 1))
                {
                    result = null;
                }
                else
                {
                    TextBuilder builder = new TextBuilder();
                    string text = FunctionBase.ValueCast.ll(args[0], null);
                    // count is counted down to 0, so a count of 3 makes three NV calls before the
                    // builder's string is returned.
                    for (
                    ; (count > 0); 
                    count = (count - 1))
                    {
                        builder.NV(text);
                    }
                    result = builder.ToString();
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// REVERSE builds a TextBuilder from the text, calls u() on it and returns ToString() of what
    /// u() returns.
    /// </summary>
    class ReverseFunction : FunctionBase
    {
        
        public ReverseFunction() : 
                base("REVERSE", 16, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                TextBuilder builder = new TextBuilder(FunctionBase.ValueCast.ll(args[0], null));
                result = builder.u().ToString();
            }
            return result;
        }
    }
    
    /// <summary>
    /// RIGHT works like LEFT from the other end: null for a g argument, an error for a negative
    /// count, and a count larger than the text is capped.
    /// </summary>
    class RightFunction : FunctionBase
    {
        
        public RightFunction() : 
                base("RIGHT", 16, 2, 2)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if ((this.g(args[0]) 
                        || this.g(args[1])))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], null);
                int count = -1;
                count = FunctionBase.ValueCast.lP(args[1], 0);
                // A count of zero passes text.Length as the start; only negative counts fail.
                if ((count < 0))
                {
                    throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("You must provide a positive number for the characters to count.", new object[0]), new object[0]);
                }
                // C gets a start of text.Length - count, floored at 0, and an end of text.Length:
                // length 5 with count 2 passes 3 and 5, and count 9 passes 0 and 5.
                result = StringUtil2.C(text, Math.Max(0, (text.Length - count)), text.Length);
            }
            return result;
        }
    }
    
    /// <summary>
    /// ROUND rounds a double half away from zero, or truncates toward zero when a non-zero third
    /// argument is given. The number of places comes from the second argument and may be negative
    /// to work on tens, hundreds and so on.
    /// </summary>
    class RoundFunction : FunctionBase
    {
        
        public RoundFunction() : 
                base("ROUND", 8, 1, 3)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                string text = FunctionBase.ValueCast.ll(args[0], null);
                // decimals is the count of characters after the first '.', so "12.3400" counts 4
                // and "12" counts 0.
                int pointIndex = text.IndexOf('.');
                int decimals = 0;
                if ((pointIndex > -1))
                {
                    decimals = StringUtil2.S(text, (pointIndex + 1)).Length;
                }
                double value = FunctionBase.ValueCast.lm(args[0], 0);
                int length = 0;
                if ((args.Length > 1))
                {
                    length = FunctionBase.ValueCast.lP(args[1], 0);
                }
                bool truncate = false;
                if ((args.Length > 2))
                {
                    int mode = FunctionBase.ValueCast.lP(args[2], 0);
                    if ((mode != 0))
                    {
                        truncate = true;
                    }
                }
                // The first argument is rounded to the number of decimals it was written with,
                // taken from its text, before the requested length is applied; text in exponent
                // notation (e.g. "1E-05") skips this first pass. This clears binary
                // noise from the double, e.g. "2.675" is rounded to 3 places first, so the later
                // rounding to 2 places works on a cleaned value.
                double rounded = text.IndexOfAny(new char[] { 'E', 'e' }) > -1 ? value : this.RoundTo(decimals, value);
                // For ROUND(12.36, 1), 123.6 + 0.5 floors to 124, giving 12.4. With a non-zero
                // third argument, TruncateTo floors 123.6 to 123 instead, giving 12.3.
                if (truncate)
                {
                    rounded = this.TruncateTo(length, rounded);
                }
                else
                {
                    rounded = this.RoundTo(length, rounded);
                }
                result = rounded;
            }
            return result;
        }
        
        /// <summary>
        /// Digits 0 rounds to a whole number. Positive digits scale up by 10^digits, round and
        /// scale back; negative digits scale down first. For example, RoundTo(-2, 1250) rounds 12.5
        /// to 13, then multiplies by 100 to give 1300.
        /// </summary>
        private double RoundTo(int digits, double value)
        {
            double result;
            if ((digits == 0))
            {
                result = this.RoundHalfAwayFromZero(value);
            }
            else
            {
                if ((digits > 0))
                {
                    double factor = Math.Pow(10, digits);
                    result = (this.RoundHalfAwayFromZero((value * factor)) 
                                / factor);
                }
                else
                {
                    double factor = Math.Pow(10, Math.Abs(digits));
                    result = (this.RoundHalfAwayFromZero((value / factor)) 
                                * factor);
                }
            }
            return result;
        }
        
        /// <summary>
        /// Rounds the magnitude with Floor(x + 0.5) and restores the sign, so ties move away from
        /// zero. 2.5 gives 3 and -2.5 gives -3, where Math.Round's default would give 2 and -2.
        /// </summary>
        private double RoundHalfAwayFromZero(double value)
        {
            int sign;
            if ((value < 0))
            {
                sign = -1;
            }
            else
            {
                sign = 1;
            }
            value = Math.Abs(value);
            double result = (sign * Math.Floor((value + 0.5)));
            return result;
        }
        
        /// <summary>
        /// Floors the magnitude and restores the sign, which truncates toward zero. TruncateTo(1,
        /// -7.89) floors 78.9 to 78 and gives -7.8, and TruncateTo(-1, 57) floors 5.7 to 5 and
        /// gives 50.
        /// </summary>
        private double TruncateTo(int digits, double value)
        {
            int sign;
            if ((value < 0))
            {
                sign = -1;
            }
            else
            {
                sign = 1;
            }
            value = Math.Abs(value);
            double factor;
            double result;
            if ((digits == 0))
            {
                result = (sign * Math.Floor(value));
            }
            else
            {
                if ((digits > 0))
                {
                    factor = Math.Pow(10, digits);
                    result = ((sign * Math.Floor((value * factor))) 
                                    / factor);
                }
                else
                {
                    factor = Math.Pow(10, Math.Abs(digits));
                    result = ((sign * Math.Floor((value / factor))) 
                                    * factor);
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// RTRIM makes no g check, unlike most string functions here. It returns whatever StringUtil.Gn
    /// gives for the text that ll produces, with null as ll's second argument.
    /// </summary>
    class RightTrimFunction : FunctionBase
    {
        
        public RightTrimFunction() : 
                base("RTRIM", 16, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result = StringUtil.Gn(FunctionBase.ValueCast.ll(args[0], null));
            return result;
        }
    }
    
    /// <summary>
    /// SECOND returns FS() of the value lx gives for the first argument, with a fresh DateTimeValue
    /// as lx's second argument.
    /// </summary>
    class SecondFunction : FunctionBase
    {
        
        public SecondFunction() : 
                base("SECOND", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                DateTimeValue date = FunctionBase.ValueCast.lx(args[0], new DateTimeValue());
                result = date.FS();
            }
            return result;
        }
    }
    
    /// <summary>
    /// SIGN returns the int 0, -1 or 1 for the double that lm gives. A NaN fails both comparisons
    /// and so gives 1.
    /// </summary>
    class SignFunction : FunctionBase
    {
        
        public SignFunction() : 
                base("SIGN", 11, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                double value = FunctionBase.ValueCast.lm(args[0], 1);
                if ((value == 0))
                {
                    result = 0;
                }
                else
                {
                    if ((value < 0))
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 1;
                    }
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// SIN passes the value to Math.Sin, which takes radians, so 0 gives 0 and a value near 1.5708
    /// gives about 1.
    /// </summary>
    class SineFunction : FunctionBase
    {
        
        public SineFunction() : 
                base("SIN", 8, 1, 1)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            object result;
            if (this.g(args[0]))
            {
                result = null;
            }
            else
            {
                double value = FunctionBase.ValueCast.lm(args[0], 0);
                result = Math.Sin(value);
            }
            return result;
        }
    }
    
    /// <summary>
    /// SMALLDATETIMEFROMPARTS reads five parts through lP, each in its own try block so the error
    /// names the part that failed. It then builds a DateTimeValue with seconds fixed at 0. No g
    /// check is made, and an exception from the DateTimeValue constructor itself is not rewrapped.
    /// </summary>
    class SmallDateTimeFromPartsFunction : FunctionBase
    {
        
        public SmallDateTimeFromPartsFunction() : 
                base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
        {
        }
        
        public override object Evaluate(EvaluationContextBase context, object[] args)
        {
            this.L(args);
            int year;
            try
            {
                year = FunctionBase.ValueCast.lP(args[0], 0);
            }
            catch (System.Exception)
            {
                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Year is not a valid value.", new object[0]), new object[0]);
            }
            int month;
            try
            {
                month = FunctionBase.ValueCast.lP(args[1], 0);
            }
            catch (System.Exception)
            {
                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Month is not a valid value.", new object[0]), new object[0]);
            }
            int day;
            try
            {
                day = FunctionBase.ValueCast.lP(args[2], 0);
            }
            catch (System.Exception)
            {
                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Day is not a valid value.", new object[0]), new object[0]);
            }
            int hour;
            try
            {
                hour = FunctionBase.ValueCast.lP(args[3], 0);
            }
            catch (System.Exception)
            {
                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Hour is not a valid value.", new object[0]), new object[0]);
            }
            int minute;
            try
            {
                minute = FunctionBase.ValueCast.lP(args[4], 0);
            }
            catch (System.Exception)
            {
                throw ResourceMessages2.CreateException("Function", ResourceMessages2.FormatMessage("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            object result = new DateTimeValue(year, month, day, hour, minute, 0);
            return result;
        }
    }
}
