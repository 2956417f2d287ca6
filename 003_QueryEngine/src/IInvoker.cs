/*
 * Contract for a callable function: Invoke takes an argument array, and the name, code, flags,
 * arity and nullability describe the function.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IInvoker
	{
		object Invoke(object[] args);
		string GetName();
		int GetCode();
		int GetFlags();
		int GetArity();
		bool IsNullable();
	}
}
