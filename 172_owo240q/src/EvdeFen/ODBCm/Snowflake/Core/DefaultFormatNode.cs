/*
 * Builds the node's text by passing the node and its Depth to a NodeWriter.
 */
namespace EvdeFen.ODBCm.Snowflake.Core
{
	internal class DefaultFormatNode : FormatNode
	{
		/// <summary>
		/// Starts at 1 and is read anew on each ToString call.
		/// </summary>
		internal int Depth = 1;
		internal DefaultFormatNode()
		{
		}
		public override string ToString()
		{
			NodeWriter d = new NodeWriter(this, this.Depth);
			string text = d.ToString();
			return text;
		}
	}
}
