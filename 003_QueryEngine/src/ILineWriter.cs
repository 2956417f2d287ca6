/*
 * Contract for writing text lines tagged with a level; the current level can be set.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface ILineWriter
	{
		void WriteLine(int level, string text);
		void SetLevel(int level);
	}
}
