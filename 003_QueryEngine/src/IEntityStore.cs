/*
 * Contract that exposes a FunctionCall2, its IInvoker definition, and evaluation of a value.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IEntityStore
	{
		FunctionCall2 GetCall();
		IInvoker GetDefinition();
		object Evaluate(object value);
	}
}
