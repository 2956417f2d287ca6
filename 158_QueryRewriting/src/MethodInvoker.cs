/*
 * Binds named methods of a target object into numbered slots through reflection, and later calls
 * them by slot index.
 */
using System.Reflection;
using System;
namespace QueryRewriting
{
	internal class MethodInvoker
	{
		private object target;
		private MethodInfo[] methods;
		public static Type StringType = typeof(string);
		public static Type IntType = typeof(int);
		public MethodInvoker(object target, int count)
		{
			this.target = target;
			methods = new MethodInfo[count];
		}
		public void Bind(int index, string name, params Type[] parameterTypes)
		{
			if (name.Length > 0)
			{
				// The first letter is upper-cased, so writeLog finds WriteLog.
				name = char.ToUpper(name[0]) + name.Substring(1);
			}
			MethodInfo method;
			// GetMethod matches public methods with exactly these parameter types, so a missing
			// method fails at bind time rather than at call time.
			if ((method = target.GetType().GetMethod(name, parameterTypes)) == null)
			{
				throw new Exception("Unable to find the method '" + name + "'.");
			}
			methods[index] = method;
		}
		protected internal object Invoke2(int index, params object[] arguments)
		{
			object result;
			try
			{
				result = methods[index].Invoke(target, arguments);
			}
			catch (TargetInvocationException ex)
			{
				// Reflection wraps exceptions thrown by the called method; the inner exception is
				// rethrown so callers see its original type.
				Exception innerException = ex.InnerException;
				if (innerException != null)
				{
					throw innerException;
				}
				throw;
			}
			return result;
		}
	}
}
