/*
 * Infers a column's data type by narrowing a set of candidate flags as values are passed to
 * Analyze one at a time. The constructor enables the candidates, and later values can only clear
 * them, except SetTypeName, which resets the flags to one chosen type. Analyze scans the
 * characters for the numeric and boolean candidates and confirms borderline integer and double
 * lengths with TryParse. It passes any remaining date candidates to DetectDate, which shares one
 * locked static parser with every other detector. GetTypeName reports the first flag still set in
 * a fixed priority order, and SetCulture and SetDateFormats only affect values analyzed after they
 * are called.
 */
using System;
using System.Globalization;
namespace CodeMessages
{
    ///
    /// <summary>
    /// Column schema definition
    /// </summary>
    ///
    internal class ColumnTypeDetector 
    {
        /// <summary>
        /// Candidate type flags. Analyze only ever turns them off, so a column keeps a type only
        /// while every analyzed value so far has fit it.
        /// </summary>
        private bool isBoolean =false;
        private bool isCurrency =false;
        private bool isDate =false;
        private bool isDatetime =false;
        private bool isDouble =false;
        private bool isInteger =false;
        /// <summary>
        /// Stays true until Analyze receives a value for which StringUtil.SB is false, so a column
        /// that only ever gets such values reports "unknown".
        /// </summary>
        private bool isUnknown =true;
        /// <summary>
        /// Accepted only as the first character of a numeric value, so "-42" can stay an integer
        /// while "4-2" cannot.
        /// </summary>
        private char negativeSign = '-';
        private char[] separators ={'/','-',':', ' '};
        private string culture = (CultureInfo.InvariantCulture).ToString ();
        ///
        /// <summary>
        /// Decimal separator of the current culture, kept so it is not looked up for every character
        /// </summary>
        ///
        private char decimalSeparator;
        /// <summary>
        /// Column name. Equals and GetHashCode use it alone as the detector's identity.
        /// </summary>
        private string name;
        /// <summary>
        /// An empty array makes DetectDate fall back to DateTime.TryParse instead of trying
        /// explicit formats.
        /// </summary>
        private string[] dateFormats ={};
        /// <summary>
        /// Shared by every detector, which is why DetectDate locks on it before using it.
        /// </summary>
        private static DateParser dateParser = new DateParser();
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="name">
        /// Column name
        /// </param>
        ///
        public ColumnTypeDetector(string name):this(name,true,true,true,true,true,true)
        {}
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="name">
        /// Column name
        /// </param>
        /// <param name="useBool">
        /// True to enable boolean evaluation
        /// </param>
        /// <param name="useCurrency">
        /// True to enable currency evaluation
        /// </param>
        /// <param name="useDate">
        /// True to enable date evaluation
        /// </param>
        /// <param name="useDatetime">
        /// True to enable datetime evaluation
        /// </param>
        /// <param name="useDouble">
        /// True to enable double evaluation
        /// </param>
        /// <param name="useInt">
        /// True to enable integer evaluation
        /// </param>
        ///
        public ColumnTypeDetector(string name,bool useBool,bool useCurrency,bool useDate,bool useDatetime,bool useDouble,bool useInt)
        {
            this.name = name;
            isBoolean= useBool;
            isCurrency=useCurrency;
            isDate=useDate;
            isDatetime=useDatetime;
            isDouble=useDouble;
            isInteger=useInt;
            // Starts with the invariant culture's separator until SetCulture replaces it.
            decimalSeparator=System.Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
        }
        ///
        ///<summary>
        /// Set the formatting preference for dates and datetimes (culture must be passed down from the CREATE statement
        ///</summary>
        ///
        /// <param name="culture">
        /// Culture we need date formatting for
        /// </param>
        ///
        public void SetCulture(string culture)
        {
            // A culture for which StringUtil.SB is true falls back to the invariant culture, both
            // for date parsing and for the decimal separator.
            if(StringUtil.SB(culture))
            {
                this.culture = System.Globalization.CultureInfo.InvariantCulture.ToString();
            }
            else
            {
                this.culture = culture;
            }
            // Convert.ToChar on a string throws unless the string is exactly one character, so a
            // culture with a multi-character decimal separator fails here.
            decimalSeparator = System.Convert.ToChar(System.Globalization.CultureInfo.GetCultureInfo(this.culture).NumberFormat.NumberDecimalSeparator);
        }
        ///
        ///<summary>
        /// Sets the list of acceptable datetime formats
        ///</summary>
        ///
        /// <param name="formats">
        /// Array of datetime formats
        /// </param>
        ///
        public void SetDateFormats(string[] formats)
        {
            // The array is stored by reference, and it only affects values analyzed after this
            // call.
            dateFormats =formats;
        }
        ///
        ///<summary>
        /// Attempt to update the column definition with the specified value
        ///</summary>
        ///
        /// <param name="value">
        /// Column value to evaluate
        /// </param>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string Analyze(string value)
        {
            // Values for which StringUtil.SB is true leave every flag unchanged, isUnknown
            // included.
            if(!StringUtil.SB(value))
            {
                isUnknown=false;
                bool sawCurrency=false;
                bool sawDecimal=false;
                if(isInteger || isDouble || isBoolean || isCurrency)
                {
                    for(int index=0; index<value.Length; index++)
                    {
                        char ch= value[index];
                        // Only the first ASCII letter is examined. It rules out every numeric
                        // candidate, and the loop stops there.
                        if(((ch>='A') && (ch<='Z')) || ((ch>='a') && (ch<='z')))
                        {
                            isInteger=false;
                            isDouble=false;
                            isCurrency = false;
                            if(isBoolean)
                            {
                                if(ch=='t' || ch=='T' || ch=='f' || ch=='F')
                                {
                                    // A value whose first letter is t or f stays boolean only if
                                    // it is one character long or JsonUtil.E returns true for
                                    // "true" or "false". For example, "t" keeps the flag while
                                    // "tax" clears it.
                                    if(value.Length>1 && !JsonUtil.E(value,"true") && !JsonUtil.E(value,"false"))
                                    {
                                        isBoolean=false;
                                    }
                                }
                                else
                                {
                                    isBoolean = false;		
                                }
                            }
                            break;
                        }
                        // Any non-letter before the first letter rules out boolean, so a value
                        // starting with a digit is never boolean.
                        isBoolean=false;
                        if(isCurrency || isInteger || isDouble)
                        {
                            if(!(ch>='0' && ch<='9'))
                            {
                                // One decimal separator rules out integer. A second one rules out
                                // double and currency too, so with the invariant culture "1.2.3"
                                // ends up a string.
                                if(ch==decimalSeparator)
                                {
                                    isInteger=false;
                                    if(sawDecimal)
                                    {
                                        isCurrency = false;
                                        isDouble=false;
                                    }
                                    else
                                    {
                                        sawDecimal=true;
                                    }
                                }
                                else if(System.Char.GetUnicodeCategory(ch)==System.Globalization.UnicodeCategory.CurrencySymbol)
                                {
                                    // A currency symbol rules out integer and double. A second one
                                    // rules out currency as well, so "$5" stays currency but "$5$"
                                    // does not.
                                    isInteger=false;
                                    isDouble=false;
                                    if(sawCurrency)
                                    {
                                        isCurrency = false;
                                    }
                                    else
                                    {
                                        sawCurrency=true;
                                    }
                                }
                                else if(!(ch==negativeSign && index==0))
                                {
                                    // Any other non-digit, including a minus sign after the first
                                    // position, clears all three numeric candidates.
                                    isInteger=false;
                                    isDouble=false;
                                    isCurrency=false;
                                }
                            }
                            // Anything past twelve characters cannot be an int. Shorter borderline
                            // lengths are checked after the loop.
                            if(index>11)
                            {
                                isInteger=false;
                            }
                        }
                    }
                }
                if(isInteger)
                {
                    // int.MaxValue has 10 digits, so only a value of exactly that length (11 with
                    // a leading minus) needs int.TryParse. For example, "2147483648" fails and is
                    // demoted, while "1234567890" passes.
                    int maxLength=((value[0]==negativeSign)?(11):(10));
                    if(value.Length==maxLength)
                    {
                        int parsedInteger;
                        isInteger= int.TryParse(value,out parsedInteger);		
                    }
                    else if(value.Length>maxLength)
                    {
                        isInteger=false;
                    }
                }
                if(!isInteger)
                {
                    if(isDouble)
                    {
                        // Only values of 20 or more characters (21 with a leading minus) are
                        // confirmed with double.TryParse. Shorter ones rely on the character scan
                        // alone.
                        int minLength=((value[0]==negativeSign)?(21):(20));
                        if(value.Length>=minLength)
                        {
                            double parsedDouble;
                            isDouble=double.TryParse(value,out parsedDouble);
                        }
                    }
                    else if(isBoolean || isCurrency)
                    {
                        // A surviving boolean or currency candidate rules out dates. Dates are
                        // never examined while integer or double is still possible.
                        isDate=false;
                        isDatetime=false;
                    }
                    else if(isDate || isDatetime)
                    {
                        this.DetectDate(value,dateFormats);
                    }
                }
            }
            return this.GetTypeName();
        }

        /// <summary>
        /// Narrows the date candidates by parsing the value. It only ever clears isDate or
        /// isDatetime and never sets them.
        /// </summary>
        private void DetectDate(string value, string[] formats)
        {
            // The lock serializes use of the static parser across all detectors and threads.
            lock (dateParser)
            {
                if(formats.Length>0)
                {
                    foreach(string format in formats)
                    {
                        // Any exception, including a failed culture lookup or parse, moves on to
                        // the next format. Only when every format throws does control reach the
                        // code after the lock that clears both date flags.
                        try
                        {
                            CultureInfo dateCulture = ( !(StringUtil.SB(this.culture))) ? ( CultureInfo.GetCultureInfo (this.culture)) : ( CultureInfo.InvariantCulture);
                            DateParser parsed= dateParser.P(value,format,false,true,true,dateCulture,true);
                            // The first format that parses ends the search. If any of t(), w() or
                            // q() on the result is nonzero, isDate is cleared, so the column can
                            // only remain a datetime.
                            if(!((parsed.t()==0 && parsed.w()==0 && parsed.q()==0)))
                            {
                                isDate=false;
                            }
                            return;                      
                        }
                        catch (System.Exception)
                        {}
                    }
                }
                else
                {
                    System.DateTime parsedDate;
                    // With no formats given, DateTime.TryParse uses this.culture.
                    CultureInfo dateCulture = ( !(StringUtil.SB(this.culture))) ? ( CultureInfo.GetCultureInfo (this.culture)) : ( CultureInfo.InvariantCulture);
                    if(System.DateTime.TryParse(value,dateCulture,DateTimeStyles.None,out parsedDate))
                    {
                        // A parsed value with a nonzero hour, minute or second rules out a plain
                        // date and leaves datetime. A value at midnight keeps both.
                        if(!((parsedDate.Hour==0 && parsedDate.Minute==0 && parsedDate.Second==0)))
                        {
                            isDate=false;
                        }
                        return;
                    }
                }
            }
            // Reached when no format parsed or TryParse failed. With the numeric, boolean and
            // currency flags already off, the column now reports "string".
            isDate=false;
            isDatetime=false;
        }
        ///
        ///<summary>
        /// Get the current DataType
        ///</summary>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string GetTypeName()
        {
            string result;
            // Flags are tested in a fixed priority. For example, "42" is still both an integer and
            // a double candidate and reports "integer", and a midnight value that keeps both date
            // flags reports "date".
            if(isUnknown)
            {
                result="unknown";
            }
            else if(isInteger)
            {
                result="integer";
            }
            else if(isDouble)
            {	
                result="double";
            }
            else if(isCurrency)
            {
                result="currency";
            }
            else if(isBoolean)
            {
                result="boolean";
            }
            else if(isDate)
            {
                result="date";
            }
            else if(isDatetime)
            {
                result="datetime";
            }
            else
            {
                result="string";
            }
            return result;
        }
        ///
        ///<summary>
        /// Set the column data type and all following values will be formatted to match
        ///</summary>
        ///
        /// <param name="dataType">Data type (boolean, currency, double, date, datetime, integer, unknown, or string)</param>
        ///
        public void SetTypeName(string dataType)
        {
            // Clears every flag first, so exactly one type remains, or none for "string". Matching
            // is case-insensitive through ToLower.
            isUnknown=false;
            isCurrency =false;
            isInteger=false;
            isDouble=false;
            isDate=false;
            isDatetime=false;
            isBoolean=false;
            string lowered=dataType.ToLower();
            if(lowered.Equals("string"))
            {
                // All flags stay false, which GetTypeName reports as "string".
                return;
            }
            if(lowered.Equals("integer"))
            {
                isInteger=true;
            }
            else if(lowered.Equals("double"))
            {
                isDouble=true;
            }
            else if(lowered.Equals("date"))
            {
                isDate=true;
            }
            else if(lowered.Equals("datetime"))
            {
                isDatetime=true;
            }
            else if(lowered.Equals("boolean"))
            {
                isBoolean=true;
            }
            else if(lowered.Equals("currency"))
            {
                isCurrency=true;
            }
            else
            {
                // Any unrecognized name reports "unknown". A later Analyze call on a value for
                // which StringUtil.SB is false clears isUnknown, and with every other flag off the
                // column becomes "string".
                isUnknown=true;
            }
        }
        ///
        ///<summary>
        /// Get the hashcode
        ///</summary>
        ///
        /// <returns>
        /// int
        /// </returns>
        ///
        public override int GetHashCode()
        {
            // Uses the column name, as Equals does, so equal detectors share a hash code.
            int result = (this.name==null)?(0):(this.name.GetHashCode());
            return result;
        }
        ///
        ///<summary>
        /// See if we're the same as the specified obj
        ///</summary>
        ///
        /// <param name="obj">
        /// Instance to compare w/
        /// </param>
        ///
        /// <returns>
        /// bool
        /// </returns>
        ///
        public override bool Equals(object obj)
        {
            bool result;
            // Equality depends only on the column name, matching GetHashCode. The argument is cast
            // to ColumnTypeDetector.
            if(((ColumnTypeDetector)obj).GetColumnName().Equals(this.name))
            {
                result=true;
            }
            else
            {
                result=false;
            }
            return result;
        }
        ///
        ///<summary>
        /// Get the column name
        ///</summary>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string GetColumnName()
        {
            string result= this.name;
            return result;
        }
    }
}
