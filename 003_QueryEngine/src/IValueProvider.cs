/*
 * Contract that exposes three object values through fixed getters.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IValueProvider
	{
		object GetFirst();
		object GetSecond();
		object GetThird();
	}
}
