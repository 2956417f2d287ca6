/*
 * Visitor-pattern entry point that accepts an IVisitor for the implementer to drive.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IDescriptorWriter
	{
		void Accept(IVisitor visitor);
	}
}
