/*
 * Defines a fixed set of shared error values, each pairing an integer code with an uppercase "#…"
 * text, and maps text back to those instances. Parse returns one of the shared objects rather than
 * a new one, so callers can compare results by reference, for example result ==
 * ErrorValue.InvalidName. Empty is internal and Parse never returns it, because it is not among
 * the checked values.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;



namespace rxo220u
{
	internal sealed class ErrorValue
	{
	    public static ErrorValue	DivideByZero		= new ErrorValue(7, "#DIV/0!");
	    public static ErrorValue	NotAvailable		= new ErrorValue(42, "#N/A");
		public static ErrorValue	InvalidName		= new ErrorValue(29, "#NAME?");
	    public static ErrorValue 	Null		= new ErrorValue(0, "#NULL!");
	    public static ErrorValue	InvalidNumber		= new ErrorValue(36, "#NUM!");
	    public static ErrorValue	InvalidReference		= new ErrorValue(23, "#REF!");
	    public static ErrorValue	InvalidValue		= new ErrorValue(15, "#VALUE!");
	    public static ErrorValue 	CircularReference		= new ErrorValue(-1, "#CIRCULARREF!");
	    internal static ErrorValue 	Empty 	= new ErrorValue(-2, "");
	    private int 		code;
		private string 		text		= "";

		private ErrorValue(int code, string text)
		{
			this.code		= code;
			this.text		= text;
		}

		public int GetCode()
		{
			return code;
		}

		public string GetText()
		{
			return text;
		}

		/// <summary>
		/// Returns null for null or empty input, for input that does not start with '#', and for
		/// any text that matches no value after uppercasing. For example "#div/0!" becomes
		/// "#DIV/0!" and returns DivideByZero. "#N/A " with a trailing space returns null, because
		/// the comparison is exact.
		/// </summary>
		public static ErrorValue Parse(string value)
		{
			if (value == null || value.Length == 0)
			{
				return null;
			}
			
			if (value[0] != '#')
			{
				return null;
			}
			// Uppercasing happens only after the '#' test, so lowercase error text still matches.
			value = value.ToUpper();
			if (DivideByZero.GetText().Equals(value))
			{
				return DivideByZero;
			}
			if (NotAvailable.GetText().Equals(value))
			{
				return NotAvailable;
			}
			if (InvalidName.GetText().Equals(value))
			{
				return InvalidName;
			}
			if (Null.GetText().Equals(value))
			{
				return Null;
			}
			if (InvalidNumber.GetText().Equals(value))
			{
				return InvalidNumber;
			}
			if (InvalidReference.GetText().Equals(value))
			{
				return InvalidReference;
			}
			if (InvalidValue.GetText().Equals(value))
			{
				return InvalidValue;
			}
			if (CircularReference.GetText().Equals(value))
			{
				return CircularReference;
			}
			return null;
		}
	}
}
