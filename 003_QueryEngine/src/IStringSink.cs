/*
 * Declares the same five members as IPropertyWriter, as a separate type that cannot be used in its
 * place.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IStringSink
	{
		void Begin(string text);
		void End(string text);
		void Write(int code, string text);
		void Comment(string text);
		void Finish(string text);
	}
}
