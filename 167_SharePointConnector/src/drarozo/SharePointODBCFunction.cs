/*
 * Implements a set of named functions, one class per function, each deriving from ud and passing
 * its name and three numbers to the base constructor. Each class overrides Ha, which takes a
 * context and an argument array, calls o on the arguments before reading them, and then converts
 * them through E. Most of them return null when U is true for a required argument. Results are
 * strings, doubles, ints, fT values or null, and invalid input is reported by throwing what ABB.w
 * returns. A few classes keep private static helpers or static fields that only their own Ha uses.
 */
using System;

namespace drarozo
{
/// <summary>
/// Wraps the first argument in a delimiter pair chosen by the optional second argument, and doubles
/// every closing delimiter found inside the text.
/// </summary>
internal class QuoteNameFunction : ud
{
    public QuoteNameFunction() : base("QUOTENAME", 16, 1, 2)
    {
    }

    public override object Ha(GBr context, object[] args)
    {
        o(args);
        // Null is returned when U is true for the text, when its text is empty, or when it is
        // longer than 128 characters.
        if (U(args[0]) || E.ln(args[0], null).Length == 0 || (E.ln(args[0], null).Length > 128))
            return null;
        string inputstr = E.ln(args[0], null);
        // The default is ']', which gives bracket quoting when the second argument is absent,
        // U-true or empty.
        char beginbracket = ']';
        if ((args.Length > 1) && (!U(args[1])) && (E.ln(args[1], null).Length > 0))
            beginbracket = E.ln(args[1], null)[0];
        BBZ quotedstr = new BBZ();
        // For a paired delimiter, either half is accepted. beginbracket is turned into the closing
        // half because that is the character doubled inside and appended at the end. The opening
        // half is written first.
        if ((beginbracket == '[') || (beginbracket == ']'))
        {
            if (beginbracket == '[')
                beginbracket = ']';
            if (beginbracket == ']')
                quotedstr.jE('[');
            else
                quotedstr.jE(beginbracket);
        }
        else
        {
            if ((beginbracket == '<') || (beginbracket == '>'))
            {
                if (beginbracket == '<')
                    beginbracket = '>';
                if (beginbracket == '>')
                    quotedstr.jE('<');
                else
                    quotedstr.jE(beginbracket);
            }
            else
            {
                if ((beginbracket == '(') || (beginbracket == ')'))
                {
                    if (beginbracket == '(')
                        beginbracket = ')';
                    if (beginbracket == ')')
                        quotedstr.jE('(');
                    else
                        quotedstr.jE(beginbracket);
                }
                else
                {
                    if ((beginbracket == '{') || (beginbracket == '}'))
                    {
                        if (beginbracket == '{')
                            beginbracket = '}';
                        if (beginbracket == '}')
                            quotedstr.jE('{');
                        else
                            quotedstr.jE(beginbracket);
                    }
                    else
                    {
                        // Quote characters are the same on both sides. Any character outside the
                        // accepted set makes the function return null.
                        if (beginbracket == '\'')
                            quotedstr.jE('\'');
                        else if (beginbracket == '"')
                            quotedstr.jE('"');
                        else if (beginbracket == '`')
                            quotedstr.jE('`');
                        else
                            return null;
                    }
                }
            }
        }
        // Each occurrence of the closing delimiter is written twice. For example, "a]b" with the
        // default gives "[a]]b]".
        for (int i=0; i<inputstr.Length; i++)
        {
            char ch = inputstr[i];
            if (ch == beginbracket)
                quotedstr.jE(ch).jE(ch);
            else
                quotedstr.jE(ch);
        }
        quotedstr.jE(beginbracket);
        return quotedstr.ToString();
    }
}

internal class RadiansFunction : ud
    {
        public RadiansFunction() : base("RADIANS", 8, 1, 1)
        {

        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return null;
			double	dbval = E.lv(args[0], 0.0);
            // Multiplies by a fixed degrees-to-radians factor, so 180 yields about 3.14159.
            return dbval * 0.017453292519943295;
        }
    }

    internal class RandFunction : ud
    {
        public RandFunction() : base("RAND", 8, 0, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o( args );

			// With no argument, the seed comes from BBG.V(). With an argument, that value becomes
			// the seed, so equal arguments give equal results.
			if ( args.Length == 0 )
				return	FromClock();
			
			int degree = E.lf( args[0], 0 );
			return	FromSeed(degree);
        }
	    
		public override bool Xj()
		{
			return false;
		}
		
		private double FromClock()
		{
			return	FromSeed( BBG.V() );
		}

		private double FromSeed(long lseed)
		{
			// A new generator is built on every call. The cast from long to int keeps only the low
			// 32 bits in the default unchecked context, and NextDouble returns a value in [0, 1).
			System.Random rand = new System.Random( (int)lseed );

			return	(double)( rand.NextDouble() );
		}
    }

    internal class ReplaceFunction : ud
    {
        public ReplaceFunction() : base("REPLACE", 16, 3, 3)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			// Null is returned when U is true for any of the three arguments.
			if ( U(args[0]) || U(args[1] ) || U(args[2]) )
				return null;	
			string	src = E.ln(args[0], null);
			// When lT.ks is true for the source, null is returned. When it is true for the search
			// text, the replacement text is returned unchanged.
			if ( lT.ks(src) ) 
				return	null;
			string	oldtxt = E.ln(args[1], null);
			if ( lT.ks(oldtxt) )
				return	E.ln(args[2], null);
			
			src = lT.DT(src, oldtxt, E.ln(args[2], null) );
			return	src;
        }
    }

    internal class ReplicateFunction : ud
    {
        public ReplicateFunction() : base("REPLICATE", 16, 2, 2)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            object ret;
            o(args);
			// Unlike most functions here, U on the first argument yields an empty string, not
			// null.
			if ( U(args[0]) )
				return "";
			int	reps = 0;
			reps = E.lf(args[1], 0);
			// A count below 1, including the fallback 0 from E.lf, gives null.
			if ( reps < 1 )
				return	null;
			
			BBZ	s = new BBZ();
			string	src = E.ln(args[0], null);
			// The source is appended reps times, so "ab" with 2 builds "abab".
			for (; reps > 0; reps--)
				s.jE(src);

			ret = s.ToString();
            return ret;
        }
    }

    internal class ReverseFunction : ud
    {
        public ReverseFunction() : base("REVERSE", 16, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			BBZ	s = new BBZ( E.ln(args[0], null) );
			return	s.L().ToString();
        }
    }

    internal class RightFunction : ud
    {
        public RightFunction() : base("RIGHT", 16, 2, 2)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) || U(args[1]) )
				return	null;
			string	s = E.ln(args[0], null);
			int	n = -1;
			n = E.lf(args[1], 0);
			// A negative count throws. A count of 0 passes equal start and end values.
			if ( n < 0 )
				throw	ABB.w("Function", ABB.D("You must provide a positive number for the characters to count.", new Object[] {}), new Object[] {} );
			
			// The start is clamped at 0, so a count larger than the length passes the whole range.
			// For example, "abc" with 5 passes 0 and 3, and "abcdef" with 2 passes 4 and 6.
			return	BBN.L( s, System.Math.Max(0, s.Length - n), s.Length );
        }
    }

    internal class RoundFunction : ud
    {
        public RoundFunction() : base("ROUND", 8, 1, 3)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			// The argument is also read as text so the digits written after the decimal point can
			// be counted. For "2.675", nDestPS is the length of what BBN.L returns after index 2.
			string	sNumber = E.ln(args[0], null);
			int	nSourcePS, nDestPS;
			nSourcePS = sNumber.IndexOf( '.');
			nDestPS = 0;
			if ( nSourcePS > -1 )
				nDestPS = BBN.L( sNumber, nSourcePS+1 ).Length;
			double  sourcenum  = E.lv(args[0], 0.0);
			int  precision  = 0;
			if ( args.Length > 1 )
			{ 
				precision = E.lf(args[1], 0);
				// Negative precision is rejected here, so Ha passes RoundTo and Truncate only zero
				// or positive padding.
				if ( precision < 0 )
					throw	ABB.w("Function", ABB.D("Precision parameter is not valid.", new Object[] {}), new Object[] {} );
			}
			bool	Truncated = false;
			if ( args.Length > 2 )
			{
				// Any nonzero third argument selects truncation instead of rounding.
				int	nTrunc = E.lf(args[2], 0);
				if ( nTrunc != 0 )
					Truncated  = true;
			}
			
			// First rounds to the number of decimals written in the text, unless the text uses
			// exponent notation. This pulls the double back to the written value before the
			// requested rounding, so 2.675 stored as 2.67499... still rounds to 2.68 at precision 2.
			double	newnum = sourcenum;
			if ( sNumber.IndexOfAny( new char[] { 'E', 'e' } ) < 0 )
				newnum = RoundTo( nDestPS, sourcenum );
			if ( Truncated )
				newnum = Truncate(precision, newnum);
			else
				newnum = RoundTo( precision, newnum );

			return	newnum;
        }

		/// <summary>
		/// Rounds half away from zero by working on the absolute value and restoring the sign
		/// afterwards. For example, -2.5 at padding 0 gives Floor(3.0) = 3, so the result is -3.
		/// Likewise 1.235 at padding 2 computes Floor(123.5 + 0.5) / 100.
		/// </summary>
		private double RoundTo(int padding, double input)
		{
			int sign = ( input < 0 ) ? -1 : 1;
			input = System.Math.Abs( input );
			double	tempnum;
			if ( padding == 0 )
				tempnum = System.Math.Floor( input + 0.5 );
			else 
			{	
				if ( padding > 0 )
				{
					double temppow = System.Math.Pow( 10, padding );
					tempnum = System.Math.Floor( input * temppow + 0.5 ) / temppow;
				}else 
				{
					throw	ABB.w("Function", ABB.D("Precision parameter is not valid.", new Object[] {}), new Object[] {} );
				}
			}
			return	sign * tempnum;
		}

		/// <summary>
		/// Cuts toward zero. For example, -2.79 at padding 1 gives Floor(27.9) = 27, which is
		/// divided by 10 and signed to -2.7. A negative padding zeroes digits left of the point:
		/// 1234 at -2 gives Floor(12.34) * 100 = 1200.
		/// </summary>
		private double Truncate(int padding, double input)
		{
			int sign = ( input < 0 ) ? -1 : 1;
			input = System.Math.Abs( input );
			double	tempnum;
			if ( padding == 0 )
				tempnum = sign * System.Math.Floor( input );
			else 
			{	
				if ( padding > 0 )
				{
					double temppow = System.Math.Pow( 10, padding );
					tempnum = sign * System.Math.Floor( input * temppow ) / temppow;
				}else 
				{
					double temppow = System.Math.Pow( 10, System.Math.Abs( padding ) );
					tempnum = sign * System.Math.Floor( input / temppow ) * temppow;
				}
			}
			return	tempnum;
		}
    }

    internal class RTrimFunction : ud
    {
        public RTrimFunction() : base("RTRIM", 16, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
            // No U test runs before the conversion, unlike most functions in this set.
            return	lT.Hc(E.ln(args[0], null));
        }
    }

    internal class SecondFunction : ud
    {
        public SecondFunction() : base("SECOND", 11, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return null;
			// A new fT is passed to E.lE as the fallback value.
			fT  dateo = E.lE( args[0], new fT() );

			return dateo.mj();
        }
    }

    internal class SignFunction : ud
    {
        public SignFunction() : base("SIGN", 11, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
			o(args);

			if ( U(args[0]) )
				return	null;
			// The result is an int, not a double. Because comparisons with NaN are false, a NaN
			// input falls through to 1.
			double sourcenum = E.lv( args[0], 1 );
			if ( sourcenum == 0 )
				return	0;
			if ( sourcenum < 0 )
				return	-1;
			
			return	1;
        }
    }
	
    internal class SinFunction : ud
    {
        public SinFunction() : base("SIN", 8, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			double sourcenum = E.lv( args[0], 0 );
			return	System.Math.Sin( sourcenum );
        }
    }

    internal class SmallDateTimeFromPartsFunction : ud
    {
        public SmallDateTimeFromPartsFunction() : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			int	year, month, day, hour, minute;
            // Each part is converted separately so that a failed conversion is rethrown with a
            // message naming that part.
            try	{	year = E.lf(args[0], 0); }
			catch	( Exception E1 )
			{ throw	ABB.w("Function", ABB.D("Year is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{	month = E.lf(args[1], 0); }
			catch	( Exception E2 )
			{ throw	ABB.w("Function", ABB.D("Month is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{	day = E.lf(args[2], 0); }
			catch	( Exception E4 )
			{ throw	ABB.w("Function", ABB.D("Day is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{	hour = E.lf(args[3], 0); }
			catch	( Exception E5 )
			{ throw	ABB.w("Function", ABB.D("Hour is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{	minute = E.lf(args[4], 0); }
			catch	( Exception E6 )
			{ throw	ABB.w("Function", ABB.D("Minutes is not a valid value.", new Object[] {}), new Object[] {} ); }

			// Every part is checked against a fixed range of its own. Day is checked only against
			// 1 to 31 at this point, and the seconds of the result are always 0.
			if ( year < 0 )
				throw	ABB.w("Function", ABB.D("Year is not a valid value.", new Object[] {}), new Object[] {} );
			if ( (month < 1) || (month > 12) )
				throw	ABB.w("Function", ABB.D("Month is not a valid value.", new Object[] {}), new Object[] {} );
			if ( (day < 1) || (day > 31) )
				throw	ABB.w("Function", ABB.D("Day is not a valid value.", new Object[] {}), new Object[] {} );
			if ( (hour < 0) || (hour > 23) )
				throw	ABB.w("Function", ABB.D("Hour is not a valid value.", new Object[] {}), new Object[] {} );
			if ( (minute < 0) || (minute > 59) )
				throw	ABB.w("Function", ABB.D("Minutes is not a valid value.", new Object[] {}), new Object[] {} );
			
			fT	dateo = new fT(year, month, day, hour, minute, 0);
			return	dateo;
        }
    }

    /// <summary>
    /// A simplified Soundex: the first letter is kept as it is, and each later coded letter adds a
    /// digit. Adjacent letters with the same code (also across H and W) add one digit, the first
    /// letter's own code is dropped, and uncoded letters are just skipped. The result is padded
    /// with '0' to four characters, so "Lee" gives "L000".
    /// </summary>
    internal class SoundexFunction : ud
    {
        public SoundexFunction() : base("SOUNDEX", 16, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			// A null argument or an empty string gives "0000" before ps[0] is read.
			if ( args[0] == null )
				return	"0000";
			if ( args[0] is string )
			{
				if ( ((string)args[0]).Length == 0 )
					return	"0000";
			}

			string	ps = E.ln(args[0], null);
			ps = ps.ToUpper();
			char	cval;
			// The first character is kept uppercased even when it has no code. Its own code is
			// removed in the loop when i is 0.
			string returnval = ps[0].ToString();
			string prev = "";
			for( int i = 0; i < ps.Length; i++)
			{
				// Stops once four characters are present, so only the first three codes are ever
				// kept.
				if ( returnval.Length >= 4 )
					break;
				cval = ps[i];
				int len = returnval.Length;
				switch( cval )
				{
					case 'B' :
					case 'F' :
					case 'P' :
					case 'V' :
						returnval = returnval + '1';
						break;
					case 'C' :
					case 'G' :
					case 'J' :
					case 'K' :
					case 'Q' :
					case 'S' :
					case 'X' :
					case 'Z' :
						returnval = returnval + '2';
						break;
					case 'D' :
					case 'T' :
						returnval = returnval + '3';
						break;
					case 'L' :
						returnval = returnval + '4';
						break;
					case 'M' :
					case 'N' :
						returnval = returnval + '5';
						break;
					case 'R' :
						returnval = returnval + '6';
						break;
				}
				// digit is empty for an uncoded character, or the single digit just appended. It
				// is removed again when it belongs to the first character or repeats prev.
				string digit = returnval.Substring(len);
				if ( digit.Length > 0 && ( i == 0 || digit == prev ) )
					returnval = returnval.Substring(0, len);
				// H and W leave prev unchanged, so equal codes on either side of them merge.
				// Vowels set prev to empty, so codes separated by a vowel both count. For example,
				// "Ashcraft" gives A2, then C is merged across H, then R adds 6 and F adds 1,
				// which yields "A261".
				if ( cval != 'H' && cval != 'W' )
					prev = digit;
			}

			while ( returnval.Length < 4 )
				returnval = returnval + '0';
            return returnval;
        }
    }

    internal class SpaceFunction : ud
    {
        public SpaceFunction() : base("SPACE", 16, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			int	n = 0;
			// A count of zero or less leaves the loop unentered and returns an empty string. A
			// count of 3 returns three spaces.
			n = E.lf(args[0], 0);

			string stemp = "";
			for ( int i = n; i > 0; i-- )
				stemp += ' ';

			return	stemp;
        }
    }

    internal class SplitFunction : ud
    {
        public SplitFunction() : base("SPLIT", 16, 3, 3)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) || U(args[1]) || U(args[2]))
				return	null;

			string	sString = E.ln(args[0], null);
			string	sSeparator = E.ln(args[1], null);
			// Null is returned when lT.ks is true for the separator.
			if ( lT.ks(sSeparator) )
				return	null;
			int		nLocation = E.lf(args[2], 1);
			// Only the first character of the separator is used for splitting.
			string[] sList = lT.sL(sString, sSeparator[0]);

			// Positive positions count from 1 and negative ones from the end. For "a,b,c", 2 gives
			// index 1 ("b") and -1 gives index 2 ("c"). A position of 0 becomes -1 and returns
			// null.
			if ( nLocation < 0 )
				nLocation += sList.Length;
			else
				nLocation--;
			
			if ( (nLocation < 0) || (nLocation >= sList.Length) )
				return	null;

            return	sList[nLocation];
        }
    }

    internal class SqrtFunction : ud
    {
        public SqrtFunction() : base("SQRT", 8, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			double sourcenum = E.lv( args[0], 0 );
			return	F( System.Math.Sqrt( sourcenum) );
        }
    }

    internal class SquareFunction : ud
    {
        public SquareFunction() : base("SQUARE", 8, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			double sourcenum = E.lv( args[0], 0 );
			// Large inputs overflow to infinity under ordinary double arithmetic.
			return	sourcenum * sourcenum;
        }
    }

    internal class StartsWithFunction : ud
    {
        public StartsWithFunction() : base("STARTSWITH", 11, 2, 2)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);

			// A U-true argument gives 0, not null.
			if ( U(args[0]) || U(args[1]) )
				return	0;
			string	s1 = E.ln(args[0], "").ToUpper();
			string	s2 = E.ln(args[1], "").ToUpper();

			// Both sides are uppercased first, so "Hello" and "he" give 1. An empty prefix always
			// gives 1. The string.StartsWith overload used here compares with the current culture.
			return	s1.StartsWith(s2)?1:0;
        }
    }

    internal class StrFunction : ud
    {
        public StrFunction() : base("STR", 16, 1, 3)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
			double  sourcenum  = 0;
			o(args);
			try	{	sourcenum  = E.lv(args[0], 0); } 
			catch	( Exception From0 )
			{
				throw	ABB.w("Function", ABB.D("You must provide a number to convert.", new Object[] {}), new Object[] {} );
			}
			// The default width is 10, and the default dest_decimal of -1 means no fractional
			// digits are written.
			int dest_length = 10;
			if ( args.Length > 1 )
			{
				dest_length = -1;
				dest_length = E.lf(args[1], 0);
				if ( dest_length < 0 )
					throw	ABB.w("Function", ABB.D("You must specify a positive number for the length.", new Object[] {}), new Object[] {} );
			}
			if ( dest_length == 0 )
				return	null;
			int dest_decimal = -1;
			if ( args.Length > 2 )
			{
				dest_decimal = E.lf(args[2], 0);
				if ( dest_decimal < 0 )
					throw	ABB.w("Function", ABB.D("You must provide a positive number for the decimal parameter.", new Object[] {}), new Object[] {} );
				// The requested decimal count is capped at 16.
				if ( dest_decimal > 16 )
					dest_decimal = 16;
			}

			String prefix = "";
			if ( sourcenum < 0 )
			{
				prefix = "-";
				sourcenum = System.Math.Abs( sourcenum );
				// The sign takes one position of the width, and it is prefixed to the integer and
				// decimal results.
				dest_length--;
			}

			// A fraction that rounds up to 1 at the shown decimals (the requested count, or fewer when
			// the length leaves less room) carries into the integer part. Only the fraction is
			// rounded: Math.Round on the whole number misrounds values such as 123.45 at one place.
			int shown = System.Math.Min( dest_decimal,
				dest_length - ToText( ToLong( System.Math.Floor( sourcenum ) ) ).Length - 1 );
			// The cap at 15 matches the largest digit count Math.Round accepts. For 9.996 with two
			// decimals, the fraction rounds to 1.0, so the value becomes 10 and later prints as
			// "10.00".
			if ( shown > 0 && RoundDecimal( System.Math.Min( shown, 15 ), sourcenum % 1 ) >= 1.0 )
				sourcenum = System.Math.Floor( sourcenum ) + 1.0;
			long	intpart  = ToLong( System.Math.Floor( sourcenum) );
			string storepart = "";
			// When the integer digits do not fit the remaining width, the result is that many
			// asterisks with no sign. For example, 12345 with width 3 gives "***".
			if ( (ToText( intpart )).Length > dest_length )
				for ( ; dest_length-- > 0; )
					storepart = storepart + '*';
			else 
			{
				storepart = ToText( intpart );
				dest_length -= storepart.Length;

				// With no decimals requested, only the integer digits are returned, without
				// padding to the width.
				if ( dest_decimal <= 0 )
					return	prefix + storepart;
				// At least two positions must remain, one for the point and one for a digit.
				if ( dest_length <= 1 )
					return	prefix + storepart;
				
				dest_length--;
				storepart += ".";
				double decimalpart = sourcenum % 1;
				int remain_length = System.Math.Min( dest_length, dest_decimal );
				decimalpart = RoundDecimal( remain_length, decimalpart );
				// Adding 1 before scaling keeps leading zeros of the fraction as digits after a
				// leading "1", which Substring then drops. For 3.05 with two decimals, (1.05 *
				// 100) rounds to 105, giving "05" and "3.05".
				string s = ToText( ToLong( System.Math.Round( (decimalpart +1) * System.Math.Pow( 10, remain_length ) ) ) );
				return	prefix + storepart + s.Substring( 1, remain_length );
			}

            return	storepart;
        }

		/// <summary>
		/// The cast truncates toward zero, which matches Floor for the non-negative values passed
		/// here.
		/// </summary>
		private static long ToLong(double value)
		{
			long i = (long)value;
			return i;
		}
		
		private static string ToText(long value)
		{
			string s = Convert.ToString(value);
			return s;
		}

		private static double RoundDecimal(int padding, double input)
		{
			double ret = System.Math.Round( (double)input, padding);
			return	ret;
		}
    }

    internal class StrToDateFunction : ud
    {
        public StrToDateFunction() : base("STRTODATE", 6, 2, 2)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			// Only the first argument is checked with U. Any exception from fT.s turns into a null
			// result instead of an error.
			if ( U(args[0]) )
				return null;

			string	strDate;
			string 	strFormat;
			strDate = E.ln(args[0], "");
			strFormat = E.ln(args[1], "");
			try
			{
				fT	locDate;
				locDate = fT.s(strDate, strFormat);
				return	locDate;
			}catch ( Exception )
			{ 
				return	null;
			}
        }
    }

    internal class StuffFunction : ud
    {
        public StuffFunction() : base("STUFF", 16, 4, 4)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            object ret;
            o(args);
			if ( U(args[0]) )
				return	null;
			string	s1, s4;
			s1 = E.ln(args[0], null);
			s4 = E.ln(args[3], null);
			int	n2, n3;
			// The start position is shifted from 1-based to 0-based.
			try	{ n2 = E.lf(args[1], 0)-1; } 
			catch	( Exception E2 )
			{ throw	ABB.w("Function", ABB.D("You must specify an integer for the start position.", new Object[] {}), new Object[] {} ); }
			try	{ n3 = E.lf(args[2], 0); } 
			catch	( Exception E3 )
			{ throw	ABB.w("Function", ABB.D("You must specify an integer for the length.", new Object[] {}), new Object[] {} ); }
			
			// Null is returned when the start falls before 1 or past the last character, or when
			// the length is negative.
			if ( (n2 < 0) || (n2 >= s1.Length) || (n3 < 0) )
				ret = null;
			else 
				ret = BBN.L( s1, 0, n2 ) + s4 + BBN.L( s1, System.Math.Min( s1.Length, n2 + n3) );
			
            return ret;
        }
    }

    internal class SubstringFunction : ud
    {
        public SubstringFunction() : base("SUBSTRING", 16, 2, 3)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			string	s = E.ln(args[0], null);
			object	ret;
			int	n = -1;
			// A start below 1 is clamped to the first character instead of returning null as STUFF
			// does. A start past the end gives an empty string.
			n = E.lf(args[1], 0) - 1;
			if ( n < 0 )
				n = 0;
			if ( n >= s.Length )
				ret = "";
			else {
				// The count defaults to the rest of the text. The end passed to BBN.L is clamped
				// to the length, so an oversized count is cut short.
				int	count = s.Length - n;
				if ( args.Length > 2 )
					count = E.lf(args[2], 0);
				if ( count < 0 )
					throw	ABB.w("Function", ABB.D("You must specify a positive number for the length.", new Object[] {}), new Object[] {} );
				
				ret = BBN.L( s, n, System.Math.Min( s.Length, n + count ) );
			}

            return ret;
        }
    }

    internal class SysDateTimeFunction : ud
    {
        public SysDateTimeFunction() : base("SYSDATETIME", 6, 0, 0)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
			o(args);
			AGw temp = new AGw();
			// Delegates to a new AGw instance, passing along the same context and arguments.
			return	temp.Ha( context, args );
        }
    }

    internal class SysUtcDateTimeFunction : ud
    {
        public SysUtcDateTimeFunction() : base("SYSUTCDATETIME", 6, 0, 0)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
			o(args);
			return	fT.A().Gn();
        }
    }

    internal class TanFunction : ud
    {
        public TanFunction() : base("TAN", 8, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			if ( U(args[0]) )
				return	null;
			double sourcenum = E.lv( args[0], 0 );
			return	F( System.Math.Tan( sourcenum ) );
        }
    }

    internal class TimeFromPartsFunction : ud
    {
        public TimeFromPartsFunction() : base("TIMEFROMPARTS", 17, 5, 5)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
			o(args);
			int hour, minute, second, fraction, prec;
			try	{ hour = E.lf( args[0], 0 ); } 
			catch	( Exception E1 ) 
			{ throw	ABB.w("Function", ABB.D("Hour is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{ minute = E.lf( args[1], 0 ); }
			catch	( Exception E3 ) 
			{ throw	ABB.w("Function", ABB.D("Minutes is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{ second = E.lf( args[2], 0 ); }
			catch	( Exception E4 ) 
			{ throw	ABB.w("Function", ABB.D("Seconds is not a valid value.", new Object[] {}), new Object[] {} ); }
			try	{ fraction = E.lf( args[3], 0 ); }
			catch	( Exception E5 ) 
			{ throw	ABB.w("Function", ABB.D("Fraction is not valid.", new Object[] {}), new Object[] {} ); }
			try	{ prec = E.lf( args[4], 0 ); }
			catch	( Exception E5 ) 
			{ throw	ABB.w("Function", ABB.D("Precision parameter is not valid.", new Object[] {}), new Object[] {} ); }
			
			if ( (hour<0) || (hour>23) )
				throw	ABB.w("Function", ABB.D("Value of hour does not fall into the valid range.", new Object[] {}), new Object[] {} );
			if ( (minute<0) || (minute>59) )
				throw	ABB.w("Function", ABB.D("Value of minute does not fall into the valid range.", new Object[] {}), new Object[] {} );
			if ( (second<0) || (second>59) )
				throw	ABB.w("Function", ABB.D("Value of seconds does not fall into the valid range.", new Object[] {}), new Object[] {} );
			if ( (prec<0) || (prec>7) )
				throw	ABB.w("Function", ABB.D("Value of precision does not fall into the valid range.", new Object[] {}), new Object[] {} );
		 
			// The fraction's decimal digits are right-padded with zeros up to prec, or cut to
			// their first prec digits. The first three digits, padded with zeros, become
			// fraction2. For example, fraction 5 with prec 2 gives "50", then "500", so fraction2
			// is 500. Fraction 1234567 with prec 7 gives 123, and prec 0 gives 0.
			string strFraction = Convert.ToString(fraction);
			if ( prec > strFraction.Length )
			{
				for ( int i = prec - strFraction.Length; i > 0; i-- )
					strFraction += '0';
			}else {
				if ( prec <= 0 )
					strFraction = "";
				else 
					strFraction = BBN.L( strFraction, 0, prec );
			}

			int fraction2 = 0;
			
			if ( !lT.ks(strFraction) ) 
				fraction2 = int.Parse((strFraction + "000").Substring(0, 3));
			
			// Year, month and day are fixed at 1970, 1 and 1; only the time parts come from the
			// arguments.
			fT	dateo = new fT(1970, 1, 1, hour, minute, second, fraction2);
			return	dateo;
        }
    }

    internal class ToStringFunction : ud
    {
        public ToStringFunction() : base("TOSTRING", 16, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
			o(args);
			// The null and empty checks run after o has already received the array.
			if ( args == null || args.Length <= 0 )
				return "";
			return E.ln(args[0], "");
        }
    }

    internal class ToDaysFunction : ud
    {
        public ToDaysFunction() : base("TO_DAYS", 11, 1, 1)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			fT d0 = E.lE(args[0], null);
			if ( d0 == null ) return null;
			// Dates earlier than ReferenceDate throw. For later dates, ReferenceDayNumber is added
			// to the int-truncated value of d0.F(ReferenceDate, 0).
			if ( d0.F() >= ReferenceDate.F() )
				return	(int)d0.F(ReferenceDate, 0) + ReferenceDayNumber;
			throw	ABB.w("Function", "The parameter '{0}' shouldn't be earlier than 1582-10-15, since for date earlier than 1582-10-15, the TO_DAYS function is not reliable.", new Object[] {d0.ToString()} );
        }

		/// <summary>
		/// ReferenceDate is the lower bound checked in Ha, and ReferenceDayNumber is the offset
		/// added to the value computed against it.
		/// </summary>
		private static fT ReferenceDate = new fT(1582, 10, 15, 0, 0, 0);
		private static int ReferenceDayNumber = 578101;
    }

    internal class TrimFunction : ud
    {
        public TrimFunction() : base("TRIM", 16, 1, 3)
        {
        }
        public override object Ha(GBr context, object[] args)
        {
            o(args);
			// trimchars ends up holding the text to trim, and trimstring holds the set of
			// characters to remove. With two arguments the set stays a single space. With three,
			// args[1] is the set and args[2] is the text.
			string	trimchars = null;
			string	trimstring = " ";
			int		trimtype = Both;

			string	type = E.ln(args[0], null);
			// The first argument must match one of the three mode words through lT.DW, otherwise
			// an error is thrown.
			if ( lT.DW("LEADING", type) )
				trimtype = Leading;
			else if ( lT.DW("TRAILING", type) )
				trimtype = Trailing;
			else if ( lT.DW("BOTH", type) )
				trimtype = Both;
			else
				throw	ABB.w("Function", ABB.D("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", new Object[] {}), new Object[] {} );
			
			if ( args.Length == 2 )
			{
				trimchars = E.ln(args[1], null);
			}
			else if ( args.Length == 3 )
			{
				trimstring = E.ln(args[1], null);
				trimchars = E.ln(args[2], null);
			}
			// With only the mode argument, trimchars stays null before this lT.ks test.
			if ( lT.ks(trimchars) )
				return	"";
			if ( trimtype == Leading )
				return	trimstring==null ? TrimLeading(" ", trimchars) : TrimLeading(trimstring, trimchars);
			if ( trimtype == Trailing )
				return	trimstring==null ? TrimTrailing(" ", trimchars) : TrimTrailing(trimstring, trimchars);
			return trimstring==null ? TrimBoth(" ", trimchars) : TrimBoth(trimstring, trimchars);
        }
		
		/// <summary>
		/// Moves start forward while the character there is in the set, then moves end back the
		/// same way, never crossing start. For set " x" and input "xx a x", start stops at 3 and
		/// end at 4.
		/// </summary>
		private static string TrimBoth(string trimchars, string input)
		{
			char[]	tchar = trimchars.ToCharArray();
			int		start = 0;
			int		end = input.Length;
			bool	loop = true;
			while ( start < end && loop == true )
			{
				loop = false;
				for ( int i = 0; i < tchar.Length; i++ )
				{
					if ( input[start] == tchar[i] )
					{
						loop = true;
						start++;
						break;
					}
				}
			}
			loop = true;
			while ( end > start && loop == true )
			{
				loop = false;
				for ( int i = 0; i < tchar.Length; i++ )
				{
					if ( input[end - 1] == tchar[i] )
					{
						loop = true;
						end--;
						break;
					}
				}
			}
			// When nothing was trimmed, the input instance itself is returned without calling
			// BBN.L.
			return	(start > 0 || end < input.Length) ? BBN.L(input, start, end) : input;
		}
		
		private static string TrimLeading(string trimchars, string input)
		{
			char[]	tchar = trimchars.ToCharArray();
			int		start = 0;
			int		end = input.Length;
			bool	loop = true;
			while ( start < end && loop == true )
			{
				loop = false;
				for ( int i = 0; i < tchar.Length; i++ )
				{
					if ( input[start] == tchar[i] )
					{
						loop = true;
						start++;
						break;
					}
				}
			}
			// Only the front is scanned, and the end stays at the full length.
			return	(start > 0 ? BBN.L(input, start, end) : input);
		}
		
		private static string TrimTrailing(string trimchars, string input)
		{
			char[]	tchar = trimchars.ToCharArray();
			int		start = 0;
			int		end = input.Length;
			bool	loop = true;
			while ( end > start && loop == true )
			{
				loop = false;
				for ( int i = 0; i < tchar.Length; i++ )
				{
					if ( input[end - 1] == tchar[i] )
					{
						loop = true;
						end--;
						break;
					}
				}
			}
			// Only the back is scanned, and the start stays at 0.
			return	(end < input.Length ? BBN.L(input, start, end) : input);
		}

		/// <summary>
		/// Mode codes chosen in Ha and compared there to pick the helper.
		/// </summary>
		private static int Leading = 0;
		private static int Trailing = 1;
		private static int Both = 2;

    }
}
