/*
 * Defines a static formula function that reads its value from the row's ColumnInfo2 by key. With
 * argument conversion on, the key is ValueConverter.k of the column reference; otherwise it is the
 * reference's r text lowercased. The same flag answers NeedsColumnName.
 */
using System;

namespace SapConnector
{
	internal sealed class ColumnFunction : FormulaSpec
	{
		private bool _convertArguments;

		public ColumnFunction(string functionName, string returnType, int minArgs, int maxArgs, bool convertArguments) : base (functionName, returnType, minArgs, maxArgs) 
		{
			_convertArguments = convertArguments;
		}

		public override string ReadValue(ColumnInfo2 info, ColumnReference arguments, string[] args, string[] trailingArguments) 
		{
			if(_convertArguments) 
			{
				String argument = ValueConverter.k(arguments);
				return info.Vi(argument);
			} 
			else 
			{
				return info.Vi(arguments.r.ToLower());
			}
		}

		public override bool IsStatic() 
		{
			return true;
		}

		public override bool NeedsColumnName() 
		{
			return _convertArguments;
		}
	}
}
