/*
 * Implements TRIM(mode, [chars,] text). The first argument must be LEADING, TRAILING or BOTH. With
 * two arguments the second is the text and spaces are trimmed. With three arguments the second
 * gives the set of characters to strip and the third is the text. Each helper walks inward from
 * one or both ends while the current character is in the set.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
	class TrimFunction : ScalarFunctionBase
	{
		private static int Leading = 0;
		private static int Trailing = 1;
		private static int both = 2;

		public TrimFunction()
			: base("TRIM", 0x10, 1, 3)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			string input = null;
			string trimChars = " ";

			int mode = @both;

			string optr = Converter.ConvertToText(args[0], null);
			if (StringUtil2.uQ("LEADING", optr))
			{
				mode = Leading;
			}
			else if (StringUtil2.uQ("TRAILING", optr))
			{
				mode = Trailing;
			}
			else if (StringUtil2.uQ("BOTH", optr))
			{
				mode = @both;
			}
			else
			{
				throw ErrorFactory2.S("Function", ErrorFactory2.l("The first parameter of function TRIM is invalid. The possible values are 'LEADING', 'TRAILING' or 'BOTH'.", new object[0]), new object[0]);
			}

			// With a single argument, input stays null and trimChars stays a single space.
			if (args.Length == 2)
			{
				input = Converter.ConvertToText(args[1], null);
			}
			else if (args.Length == 3)
			{
				trimChars = Converter.ConvertToText(args[1], null);
				input = Converter.ConvertToText(args[2], null);
			}

			// This is reached only in the three-argument form, when the character-set argument
			// converts to null.
			if (trimChars == null)
			{
				return null;
			}

			if (StringUtil2.CZ(input))
			{
				return input;
			}

			if (mode == Leading)
			{
				return Left(trimChars, input);
			}
			if (mode == Trailing)
			{
				return Right(trimChars, input);
			}
			return Both(trimChars, input);

		}

		/// <summary>
		/// The first loop advances start, and the second moves end down but stops once it meets
		/// start. Example: trimming " x" from "xxabx " gives start 2 and end 3, so the result is
		/// "ab". When every character matches, start reaches Length and the result is an empty
		/// string.
		/// </summary>
		private static string Both(string col, string str)
		{
			char[] trimArray = col.ToCharArray();
			int start = 0;
			int end = str.Length - 1;
			bool trimmed = true;
			while (trimmed && (start <= end))
			{
				trimmed = false;
				int i = 0;
				while (i < trimArray.Length)
				{
					if (str[start] == trimArray[i])
					{
						trimmed = true;
						start++;
						break;
					}
					i++;
				}
			}
			trimmed = true;
			while (trimmed && (end > start))
			{
				trimmed = false;
				int i = 0;
				while (i < trimArray.Length)
				{
					if (str[end] == trimArray[i])
					{
						trimmed = true;
						end--;
						break;
					}
					i++;
				}
			}
			// When nothing was removed, the original string instance is returned. An empty
			// character set matches nothing, so input comes back unchanged.
			return (((start > 0) || (end < (str.Length - 1))) ? str.Substring(start, (end - start) + 1) : str);
		}

		private static string Left(string col, string str)
		{
			char[] trimArray = col.ToCharArray();
			int start = 0;
			int end = str.Length - 1;
			bool trimmed = true;
			while (trimmed && (start <= end))
			{
				trimmed = false;
				int i = 0;
				while (i < trimArray.Length)
				{
					if (str[start] == trimArray[i])
					{
						trimmed = true;
						start++;
						break;
					}
					i++;
				}
			}
			// If the whole string matches, start equals Length, and Substring(Length, 0) returns
			// an empty string.
			return ((start > 0) ? str.Substring(start, (end - start) + 1) : str);
		}

		private static string Right(string col, string str)
		{
			char[] trimArray = col.ToCharArray();
			int start = 0;
			int end = str.Length - 1;
			bool trimmed = true;
			while (trimmed && (end >= start))
			{
				trimmed = false;
				int i = 0;
				while (i < trimArray.Length)
				{
					if (str[end] == trimArray[i])
					{
						trimmed = true;
						end--;
						break;
					}
					i++;
				}
			}
			// If every character matches, end becomes -1 and Substring(0, 0) returns an empty
			// string.
			return ((end < (str.Length - 1)) ? str.Substring(start, (end - start) + 1) : str);
		}
	}
}
