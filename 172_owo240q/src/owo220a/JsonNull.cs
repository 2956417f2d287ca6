/*
 * Declares an empty sealed type with no fields or methods, so any instance holds no state.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Web;

namespace owo220a
{
	internal sealed class JsonNull
	{
	}
}
