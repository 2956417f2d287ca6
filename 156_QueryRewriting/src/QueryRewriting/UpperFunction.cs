/*
 * Implements UPPER: a null or default argument returns null; otherwise the argument is converted
 * to text and upper-cased.
 */
using System;

using EvdeFen.Sql;

namespace QueryRewriting
{
	class UpperFunction : ScalarFunctionBase
	{
		public UpperFunction()
			: base("UPPER", 0x10, 1, 1)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			string input;
			if (IsNullOrDefault(args[0]))
			{
				return null;
			}
			else
			{
				input = Converter.ConvertToText(args[0], "");
				// ToUpper without an argument uses the current culture's casing rules.
				return input.ToUpper();
			}
		}
	}
}
