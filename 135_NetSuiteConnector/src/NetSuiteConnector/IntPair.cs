/*
 * Holds two public, mutable integer fields with no logic or validation.
 */
using System.CodeDom.Compiler;

namespace NetSuiteConnector
{
	internal sealed class IntPair
	{
		public int FirstValue;

		public int SecondValue;
	}
}
