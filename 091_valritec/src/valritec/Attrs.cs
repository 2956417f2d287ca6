using System;
using System.IO;
using System.Globalization;
using System.Threading;
using System.Security;
namespace valritec
{
	/// <summary>
	/// Returns a substring of the attribute input, starting at the index specified as a parameter.
	/// </summary>
	internal class AVV : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts.' required='true' /><input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns a substring of the input string.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(parameters.Length < 1)
			{
				throw new Amy(Any.Ql(this), "You must set one parameter.");
			}
			var startIndex = Any.kw(parameters[0], 0);
			var length = parameters.Length > 1 ? Any.kw(parameters[1], -1) : -1;
			if(startIndex >= 0 && input.Length > startIndex)
			{
				if(length < 0)
				{
					input = AUB.v(input, startIndex);
				}
				else
				{
					length = global::System.Math.Min(input.Length, startIndex + length);
					input = AUB.k(input, startIndex, length);
				}
			}
			var result = input;
			return result ;
		}
	}

	/// <summary>
	/// Returns all letters in the input string.
	/// </summary>
	internal class AVT : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns></returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Returns only the letters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A string of letters.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns All letters in the input string.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var letters = "";
			var chars = input.ToCharArray();
			for(var index = 0; index < chars.Length; index++)
			{
				var character = chars[index];
				if((character >= 'a' && character <= 'z') || (character >= 'A' && character <= 'Z'))
				{
					letters = string.Concat(letters, character);
				}
			}
			var result = letters;
			return result ;
		}
	}

	/// <summary>
	/// Returns all numbers and letters in the input string.
	/// </summary>
	internal class AVe : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns></returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Returns only the alphanumeric characters in a string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An alphanumeric string.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns All numbers and letters in the input string.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var alphanumerics = "";
			var chars = input.ToCharArray();
			for(var index = 0; index < chars.Length; index++)
			{
				var character = chars[index];
				if((character >= 'a' && character <= 'z') || (character >= 'A' && character <= 'Z') || (character >= '0' && character <= '9'))
				{
					alphanumerics = string.Concat(alphanumerics, character);
				}
			}
			var result = alphanumerics;
			return result ;
		}
	}

	/// <summary>
	/// Sets the value of a named anchor.
	/// </summary>
	internal class AVF : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"(url)]' desc='Creates a named anchor.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The named anchor.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the input wrapped in the named href tag.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(parameters.Length < 1)
			{
				throw new Amy(Any.Ql(this), "You must set one parameter.");
			}
			var result =  "<a name=\"" + parameters[0] + "\">" + input + "</a>";
			return result ;
		}
	}

	/// <summary>
	/// Sets the input as bold.
	/// </summary>
	internal class AVW : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Renders the text represented by the attribute value in bold typeface.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in bold typeface.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Wraps and returns the input with bold tags.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result =  "<b>" + input + "</b>";
			return result ;
		}
	}

	/// <summary>
	/// Formats the attribute input to be a date.
	/// </summary>
	internal class AVS : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The current system date formatted as specified.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the attribute's input to be a date.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted input.</returns>
		public override string Jh(string input, string[] parameters)
		{
			try
			{
				string outputFormat = null;
				string inputFormat = null;
				if(parameters != null)
				{
					if(parameters.Length > 0) 
					{
						outputFormat = parameters[0];
					}
					if(parameters.Length > 1)
					{
						inputFormat = parameters[1];
					}
					if(Any.Rx(outputFormat))
					{
						outputFormat = inputFormat;
					}
				}
				var date = Any.B(input, AnB.a(), inputFormat);
				var result = date.d(outputFormat);
				return result ;
			}
			catch(System.Exception ex)
			{
				throw new Amy(Any.Ql(this), Any.Qa(ex));
			}
		}
	}

	/// <summary>
	/// Formats the attribute input to be a filename.
	/// </summary>
	internal class AVx : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | tofilename()]' desc='Converts the attribute value to a valid file name. Replaces invalid characters with an underscore (_).'><ns prefix='Path'           name='http://www.melmetro.com/formatters/path' /><output desc='A valid file name.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Converts the string to a valid file name.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>A valid file name.</returns>
		public override string Jh(string input, string[] parameters)
		{
			string fileName = input;
			char[] invalidChars = new char[] {'"', ':', '/', '*', '<', '>', '?', '\\', '|'};
			if(fileName == null)
			{
				return (null);
			}
			if(fileName.Replace(".", "") == "")
			{
				string underscores = "";
				for(var index = 0; index < fileName.Length; index++)
				{
					underscores += '_';
				}
				return (underscores);
			}
			if(fileName.Length > 255)
			{
				fileName = AUB.k(fileName, 0, 255);
			}
			string output = "";
			int invalidIndex;
			for(var index = 0; index < fileName.Length; index++)
			{
				for(invalidIndex = 0; invalidIndex < invalidChars.Length; invalidIndex++)
				{
					if(fileName[index] == invalidChars[invalidIndex])
					{
						{
							break;
						}
					}
				}
				if(invalidIndex != invalidChars.Length)
				{
					output += "_";
				}
				else
				{
					output = string.Concat(output, fileName[index]);
				}
			}
			return (output.ToLower());
		}
	}

	/// <summary>
	/// Formats the attribute input to be a filetime.
	/// </summary>
	internal class AVg : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Converts the datetime string to a valid file time string.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The datetime string converted to a valid file-time string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			try 
			{
				string inputFormat = null;
				if(parameters != null && parameters.Length > 0)
				{
					inputFormat = parameters[0];
				}
				var date = Any.B(input, AnB.a(), inputFormat);
				var result =date.d("file");
				return result ;
			}
			catch(System.Exception ex)
			{
				throw new Amy(Any.Ql(this), Any.Qa(ex));
			}
		}
	}

	/// <summary>
	/// Sets the input as italic.
	/// </summary>
	internal class AVZ : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Renders the text represented by the attribute value in italics.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The text rendered in italic typeface.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Wraps and returns the input in italics.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result =  "<i>" + input + "</i>";
			return result ;
		}
	}

	/// <summary>
	/// Sets the input as a link.
	/// </summary>
	internal class ATB : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"(url)]' desc='Creates a link to the resource specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='url' desc='The location of the resource.' required='true' /> <output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the input wrapped in the href tag.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(parameters.Length < 1)
			{
				throw new Amy(Any.Ql(this), "You must set one parameter.");
			}
			var result =  "<a href=\"" + parameters[0] + "\">" + input + "</a>";
			return result ;
		}
	}

	/// <summary>
	/// Formats the attribute input to lower case.
	/// </summary>
	internal class ATA : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A lowercase version of the attribute value.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Converts the input string to lowercase.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(System.Threading.Thread.CurrentThread.CurrentCulture.Equals(new System.Globalization.CultureInfo("tr-TR")))
			{
				return input.ToLowerInvariant();
			}
			else
			{
				return input.ToLower();
			}
		}
	}

	/// <summary>
	/// Sets the input as a mailto link.
	/// </summary>
	internal class ATj : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='email' desc='The email address of the recipient.' required='true' /><input name='subject' desc='The optional default subject to use for the email.' /><output desc='The text represented by the attribute value displayed as a hyperlink.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Creates a mailto link.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(parameters.Length < 1) 
			{
				throw new Amy(Any.Ql(this), "You must set at least one parameter.");
			}
			if(parameters.Length > 1)
			{
				var result =  "<a href=\"mailto:" + parameters[0] + "?subject=" + parameters[1] + "\">" + input + "</a>";
				return result ;
			}
			else
			{
				var result =  "<a href=\"mailto:" + parameters[0] + "\">" + input + "</a>";
				return result ;
			}
		}
	}

	/// <summary>
	/// Formats the attribute input to be a month.
	/// </summary>
	internal class ATi : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='The name of the month.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the name of the month for the numeric date represented by the inputvalue.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var months = new string[] {"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};
			var month = Any.kw(input, 1);
			month--;
			if(month < 0 || month >= months.Length)
			{
				return (input);
			}
			else
			{
				return (months[month]);
			}
		}
	}

	/// <summary>
	/// Formats the attribute input to upper case.
	/// </summary>
	internal class ATm : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An uppercase version of the attribute value.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Converts the input string to uppercase.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(System.Threading.Thread.CurrentThread.CurrentCulture.Equals(new System.Globalization.CultureInfo("tr-TR")))
			{
				return input.ToUpperInvariant();
			}
			else
			{
				return input.ToUpper();
			}
		}
	}

	/// <summary>
	/// Formats the attribute input to be UTC.
	/// </summary>
	internal class ATD : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the input in UTC format.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted input.</returns>
		public override string Jh(string input, string[] parameters)
		{
			try 
			{
				string inputFormat = null;
				string outputFormat = null;
				if(parameters != null)
				{
					if(parameters.Length > 0)
					{
						outputFormat = parameters[0];
					}
					if(parameters.Length > 1)
					{
						inputFormat = parameters[1];
					}
					if(Any.Rx(outputFormat))
					{
						outputFormat = inputFormat;
					}
				}
				var date = Any.B(input, AnB.a(), inputFormat);
				var result =date.v(outputFormat, true);
				return result ;
			}
			catch(System.Exception ex)
			{
				throw new Amy(Any.Ql(this), Any.Qa(ex));
			}
		}
	}

	/// <summary>
	/// Trims white space from the input text.
	/// </summary>
	internal class ATy : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The information for the trim formatter.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Trims leading and trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns input with the white space trimmed from both the leading and trailing portions.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result = input.Trim();
			return result ;
		}
	}

	/// <summary>
	/// Trims trailing white space from the input text.
	/// </summary>
	internal class ATp : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The information for the trimend formatter.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns input with the white space trimmed from the trailing portions.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result = Any.QT(input);
			return result ;
		}
	}

	/// <summary>
	/// Trims leading white space from the input text.
	/// </summary>
	internal class ATh : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The information for the trimstart formatter.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Trims leading white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns input with the white space trimmed from the start portions.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result = Any.Qd(input);
			return result ;
		}
	}

	/// <summary>
	/// Formats the attribute input to have the first few characters.
	/// </summary>
	internal class ATU : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the first few specified characters.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			if(parameters.Length < 1)
			{
				throw new Amy(Any.Ql(this), "You must set one parameter.");
			}
			var count = Any.kw(parameters[0], 1);
			if(count >= 0 && input.Length > count)
			{
				input = AUB.k(input, 0, count);
			}
			var result = input;
			return result ;
		}
	}

	/// <summary>
	/// Converts the input text to URL decoded text.
	/// </summary>
	internal class ATk : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The information for the URLDecode formatter.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL decoding.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Decodes the input text.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The decoded text.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result = Any.Rm(input);
			return result ;
		}
	}

	/// <summary>
	/// Converts the input text to URL encoded text.
	/// </summary>
	internal class ATc : Ank, gU
	{
		/// <summary>
		/// Returns the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The information for the URLEncode formatter.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL encoding.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Encodes the input text.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The encoded text.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result = Any.RO(input);
			return result ;
		}
	}

	/// <summary>
	/// Returns the current UTC date and time.
	/// </summary>
	internal class ATn : AnQ, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this).ToLower() +"([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the current date as a string.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted input value.</returns>
		public override string Jh(string input, string[] parameters)
		{
			var result = AnB.a().v(parameters != null && parameters.Length > 0 ? parameters[0] : null, true);
			return result ;
		}
	}

	/// <summary>
	/// Formats the attribute input to be a week day.
	/// </summary>
	internal class ATo : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week as an integer.' /></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the day of the week for the date represented by the input value.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			try
			{
				string inputFormat = null;
				if(parameters != null && parameters.Length > 0)
				{
					inputFormat = parameters[0];
				}
				var date = Any.B(input, AnB.a(), inputFormat);
				var dayOfWeek = date.I() - 1;
				if(dayOfWeek < 0)
				{
					dayOfWeek = 6;
				}
				var result = Any.RT(dayOfWeek);
				return result ;
			}
			catch(System.Exception ex)
			{
				throw new Amy(Any.Ql(this), Any.Qa(ex));
			}
		}
	}

	/// <summary>
	/// Formats the attribute input to be a year.
	/// </summary>
	internal class ATR : Ank, gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | " + Any.Ql(this) +"()]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Returns the year for the date represented by the input value.
		/// </summary>
		/// <param name="input">The input value.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The formatted string.</returns>
		public override string Jh(string input, string[] parameters)
		{
			try
			{
				string inputFormat = null;
				if(parameters != null && parameters.Length > 0)
				{
					inputFormat = parameters[0];
				}
				var date = Any.B(input, AnB.a(), inputFormat);
				var result = Any.RT(date.j());
				return result ;
			}
			catch(System.Exception ex)
			{
				throw new Amy(Any.Ql(this), Any.Qa(ex));
			}
		}
	}

	/// <summary>
	/// Sets the input as a YUI Button control.
	/// </summary>
	internal class ATl : gU
	{
		/// <summary>
		/// Gets the formatter information: Name, description, parameters, and examples.
		/// </summary>
		/// <returns>The formatter information.</returns>
		public string fz()
		{
			string info =  "<rsb:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]' desc='Creates a button UI element.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='id' desc='Unique Id for the button element.' required='true' default=''/><input name='label' desc='The optional label of the button.' default=''/><input name='callback' desc='The optional name of a JavaScript function to call on click.' default=''/><input name='href' desc='The optional destination of the button click event. If not specified a submit button is created.' default=''/><output desc='YUI button element.'/></rsb:info>";
			return info ;
		}
		/// <summary>
		/// Converts the input text to a YUI Button control.
		/// </summary>
		/// <param name="inputs">The input values.</param>
		/// <param name="parameters">A list of parameters.</param>
		/// <returns>The YUI Button control.</returns>
		public string Jh(string[] inputs, string[] parameters)
		{
			var includes = "";
			var label = "";
			var id = "";
			var type = "submit";
			var href = "";
			var callback = "";
			if(parameters.Length < 1)
			{
				throw new Amy(Any.Ql(this), "YuiSplitButton Formatter requires an Id parameter.");
			}
			if(parameters.Length > 0)
			{
				id = parameters[0];
				if(!System.Text.RegularExpressions.Regex.IsMatch(id ?? "", @"^[\p{L}\p{Nd}_$]*\z"))
				{
					throw new Amy(Any.Ql(this), "YuiSplitButton Formatter requires a valid Id parameter.");
				}
			}
			if(parameters.Length > 1)
			{
				label = parameters[1];
			}
			if(parameters.Length > 3)
			{
				type = "link";
				href = parameters[3];
			}
			if(parameters.Length > 2)
			{
				callback = parameters[2];
			}
			includes += ATQ.k("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
			includes += ATQ.k("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
			includes += ATQ.k("clearBody", "clearBody");
			var script = new AUm();
			script.gE("</div>\r\n");
			script.gE("<script>\r\n");
			script.gE("    YAHOO.util.Event.onDOMReady(function(){\r\n");
			script.gE("        var " + id + "Button = new YAHOO.widget.Button({\r\n");
			script.gE("            type: '" + type + "',\r\n");
			script.gE("            label: '" + System.Web.HttpUtility.JavaScriptStringEncode(label) + "',\r\n");
			script.gE("            id: '" + id + "',\r\n");
			script.gE("            name: '" + id + "',\r\n");
			if(type.ToLower().Equals("link"))
			{
				script.gE(" href: '" + System.Web.HttpUtility.JavaScriptStringEncode(href) + "',\r\n");
			}
			else
			{
				script.gE(" value: '" + id + "value',\r\n");
			}
			script.gE("container: '" + id + "Holder'\r\n");
			script.gE("});\r\n");
			if(!Any.Rx(callback))
			{
				script.gE(id + "Button.on('click', " + callback + ");\r\n");
			}
			script.gE("});\r\n");
			script.gE("</script>\r\n");
			script.gE("<div id='" + id + "Holder'></div>\r\n");
			var result = includes + script.ToString();
			return result ;
		}
	}

	/// <summary>
	/// Utilities for YUI control creation.
	/// </summary>
	internal class ATQ
	{
		public static string k(string files, string type)
		{
			var fileList = AUB.I(files, ",");
			var output = "";
			var version = "2.8.0r4";
			var position = -1;
			for(var index = 0; index < fileList.Length; index++)
			{
				var file = fileList[index];
				{
					if(position < 0)
					{
						type = type.ToLower();
						if(type.Equals("javascript"))
						{
							output = output + "<script type='text/javascript' src='http://yui.yahooapis.com/" + version + file + "'></script>\r\n";
						}
						else
						{
							if(type.Equals("css"))
							{
								output = output + "<link rel='stylesheet' type='text/css' href='http://yui.yahooapis.com/" + version + file + "'/>\r\n";
							}
							else
							{
								if(type.Equals("clearbody"))
								{
									output += "<script>YAHOO.util.Event.onDOMReady(function(){  document.body.className = 'yui-skin-sam';});</script><style type='text/css'>   body {    margin:0;    padding:0;  }  .yui-dt table { width:100%;}</style>";
								}
								else
								{
									if(type.Equals("jquery"))
									{
										output += "<script type='text/javascript' src='http://ajax.googleapis.com/ajax/libs/jquery/1.4/jquery.min.js'></script>";
									}
								}
							}
						}
					}
				}
			}
			var result = output;
			return result ;
		}
	}
}
