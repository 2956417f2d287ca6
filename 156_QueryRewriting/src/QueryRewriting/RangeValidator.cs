/*
 * Checks a string value, or its length when isLength is set, against optional min and max bounds.
 * A failure's text is composed by BuildRangeMessage from whichever bounds exist. Without isLength,
 * the string goes through converter.Format using the type TypeMapper.W gives for property.Kind.
 * Only types 11, 12, 15 and 8 are compared; other types, null conversions and non-string values
 * pass.
 */
using System;


namespace QueryRewriting
{
	internal class RangeValidator : IStatementBuilder
	{
		// methods.
		public ValidationResult BuildStatement(ConnectionDescriptor property, object value, ValueConverter2 converter)
		{
			if(value is string) {
				object convertedValue = null;
				var type = -99/*NONE.*/;
				// Length checks compare as INT, so 'ab' against min 3 and max 3 fails with: Length
				// of value 'ab' must be exactly 3 characters.
				if(isLength) {
					type = 11/*INT*/;
					convertedValue = ((string) value).Length;
				}
				else {
					var typeString = property.Kind;
					if(!StringUtil2.CZ(typeString)) {
						type = TypeMapper.W(typeString);
						try {
							convertedValue = converter.Format((string) value, type, -1);
						}
						catch(System.Exception) {
							return ValidationResult.Failure("Value \'" + value + "\' is not a valid number.");
						}
					}
				}
				var known = (type == 11) || (type == 12) || (type == 15) || (type == 8);
				if((convertedValue == null) || (type == -99) || !known)
					return ValidationResult.Success();
				var outOfRange = false;
				switch(type) {
				case 11 /*INT*/: {
					// Unboxing needs an exact type match, so min and max must be boxed as the type
					// each branch reads: int here, then long, float or double below.
					var intValue = (int) convertedValue;
					if((min != null) && (intValue < (int) min))
						outOfRange = true;
					if((max != null) && (intValue > (int) max))
						outOfRange = true;
				}
					break;

				case 12 /*LONG*/: {
					var longValue = (long) convertedValue;
					if((min != null) && (longValue < (long) min))
						outOfRange = true;
					if((max != null) && (longValue > (long) max))
						outOfRange = true;
				}
					break;

				case 15 /*FLOAT*/: {
					var floatValue = (float) convertedValue;
					if((min != null) && (floatValue < (float) min))
						outOfRange = true;
					if((max != null) && (floatValue > (float) max))
						outOfRange = true;
				}
					break;

				// Only type 8 reaches this branch, because the check above returns early for any
				// type outside the four listed.
				default: {
					var doubleValue = (double) convertedValue;
					if((min != null) && (doubleValue < (double) min))
						outOfRange = true;
					if((max != null) && (doubleValue > (double) max))
						outOfRange = true;
				}
					break;
				}
				if(outOfRange) {
					var exceptionText = BuildRangeMessage(value);
					return ValidationResult.Failure(exceptionText);
				}
			}
			return ValidationResult.Success();
		}

	    // utilities
	    private string BuildRangeMessage(object value)
	    {
			var exceptionText = isLength
				         ? ("Length of value \'" + (value + "\'"))
				         : ("Value \'" + (value + "\'"));
			if((min != null) && (max != null)) {
				// Equals on the boxed bounds decides between the exact and the between wording.
				if(min.Equals(max)) {
					exceptionText += (isLength
						      ? ((" must be exactly " + (min + " characters.")))
						      : ((" must be exactly " + (min + "."))));
				} else {
					exceptionText += (isLength
						      ? ((" must be between " + (min + (" and " + (max + " characters.")))))
						      : ((" is out of range [" + (min + (", " + (max + "]."))))));
				}
			} else if(min != null) {
				exceptionText += (isLength
					      ? ((" must not be less than " + (min + " characters.")))
					      : ((" must not be less than " + (min + "."))));
			} else if(max != null) {
				exceptionText += (isLength
					      ? ((" must not exceed " + (max + " characters.")))
					      : ((" must not be greater than " + (max + "."))));
			} else {
 				exceptionText += (isLength
 					      ? " has an invalid length."
 					      : " is invalid.");
			}
			return exceptionText;
	    }

		// Fields
		private readonly object min;
		private readonly object max;
		/// <summary>
		/// When true, the bounds apply to the character count instead of the converted value.
		/// </summary>
		private bool isLength;
	}
}
