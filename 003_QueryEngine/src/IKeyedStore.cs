/*
 * Combines Rp with IAdvancedWriter and adds storing a string value under a key.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IKeyedStore : Rp, IAdvancedWriter
	{
		void Put(string key, string value);
	}
}
