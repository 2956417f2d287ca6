/*
 * Pairs an integer code with a CLR type; the two shared static instances use codes 0 and 1, both
 * with a null type.
 */
using System;

namespace JiraConnector
{
	class ClrTypeMapping                  //' not an enum ' 
	{
		//' The values ' 
		public static ClrTypeMapping Unspecified = new ClrTypeMapping(0, null);
		public static ClrTypeMapping Passthrough = new ClrTypeMapping(1, null);
		
		//' Fields ' 
		public readonly int Code;
		public readonly Type ClrType;
		
		public ClrTypeMapping(int code, Type clrType)
		{
			this.Code = code; this.ClrType = clrType;
		}
	}
}
