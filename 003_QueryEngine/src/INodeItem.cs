using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	/// <summary>
	/// Contract for a value slot: get, set or detach a source value, test for null, compare with
	/// another item, and report a type code.
	/// </summary>
	internal interface INodeItem
	{
		object GetSourceValue();
		void SetSourceValue(object value);
		void DetachSource(object source);
		bool IsNullValue();
		int CompareValue(INodeItem other);
		int GetTypeCode();
	}
}
