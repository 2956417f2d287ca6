/*
 * Implements TOSTRING: it converts the first argument to text, with an empty string as the default
 * and as the result when there are no arguments.
 */
using System;
using EvdeFen.Sql;

namespace QueryRewriting
{
	class ToStringFunction : ScalarFunctionBase
	{
		public ToStringFunction() : base("TOSTRING", 16, 1, 1)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			ValidateArguments(args);
			if (args != null && args.Length > 0)
			{
				return Converter.ConvertToText(args[0], "");
			}
			else
			{
				return "";
			}
		}
	}
}
