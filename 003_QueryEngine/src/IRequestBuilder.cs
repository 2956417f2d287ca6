/*
 * Contract that takes name, value and extra strings through Configure and builds EzN requests by
 * name and index.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IRequestBuilder
	{
		void Configure(string name, string value, string extra);
		EzN CreateRequest(string name, int index);
	}
}
