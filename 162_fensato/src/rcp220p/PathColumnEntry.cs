/*
 * Column entry whose access path holds exactly one key of any kind.
 */
namespace rcp220p 
{
	internal sealed class PathColumnEntry : ColumnEntry
	{
		public PathColumnEntry(int index, int type, object key) : base(index, type)
		{
			path = new object[] {key};
		}
	}
}
