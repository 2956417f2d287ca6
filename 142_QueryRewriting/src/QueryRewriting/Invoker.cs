/*
 * Runs a bound delegate with its argument array and returns the result.
 */
using System;
using System.Data.Common;
namespace QueryRewriting
{
	abstract class Invoker
	{
		public abstract object Invoke(System.Delegate arg0, object[] arg1);
	}
}
