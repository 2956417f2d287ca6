/*
 * Contract that accepts a single string write.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ITextSink
	{
		void Write(string text);
	}
}
