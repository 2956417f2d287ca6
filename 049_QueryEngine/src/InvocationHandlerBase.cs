/*
 * Abstract handler that invokes a delegate with arguments and returns its result.
 */
using System;
namespace QueryEngine
{
	internal abstract class InvocationHandlerBase
	{
		public abstract object Invoke(Delegate delg, object[] p);

		protected InvocationHandlerBase()
		{
		}
	}
}
