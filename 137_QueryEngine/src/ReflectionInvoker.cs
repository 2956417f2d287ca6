/*
 * Calls a stored MethodInfo on its target with one string and wraps the result in a
 * ReflectionTokenStore.
 */
using System;
using System.Reflection;

namespace QueryEngine
{
	internal class ReflectionInvoker
	{
		public IStringSettings Invoke(string str)
		{
			object obj = null;
			try
			{
				obj = this.method.Invoke(this.target, new object[] { str });
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the exception raised inside the invoked method, or the wrapper itself
				// when there is none.
				Exception innerException = ex.InnerException;
				if (innerException != null)
				{
					throw innerException;
				}
				throw;
			}
			return new ReflectionTokenStore(obj);
		}

		private object target;

		private MethodInfo method;
	}
}
