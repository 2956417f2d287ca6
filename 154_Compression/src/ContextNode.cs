using System.Data.SqlClient;
using System.Data.Common;
namespace Compression
{
	/// <summary>
	/// Passes null as the first base-constructor argument and x as the second; each node it creates
	/// links back to this instance as its parent.
	/// </summary>
	internal sealed class ContextNode: MimeParser
	{
		/// <summary>
		/// INTERNAL ONLY.
		/// This class is not part of the provider's public apis and is subject to change
		/// at any time. Please do not use.
		/// </summary>
		public ContextNode(object x): base(null,x) {}

		/// <summary>
		/// INTERNAL ONLY.
		/// This class is not part of the provider's public apis and is subject to change
		/// at any time. Please do not use.
		/// </summary>
		protected internal override MimePartInfo CreateNode() 
		{
			// Each call returns a fresh ChildNode bound to this parser, with false as its first
			// argument; nodes are never reused.
			MimePartInfo x = new ChildNode(false, (MimeParser)this);
			return x;
		}
	}
}
