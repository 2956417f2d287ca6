/*
 * Wraps the string passed to the constructor and returns it unchanged from h().
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace owo220a
{
	internal sealed class RawJsonValue
	{
		public RawJsonValue(string value)
		{
			this.value = value;
		}

		public string h()
		{
			return this.value;
		}

		private string value;
	}
}
