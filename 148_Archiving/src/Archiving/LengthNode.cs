/*
 * Doubly linked node; AsnParser adds each read size to Length.
 */
#region LengthNode
namespace Archiving
{
	internal sealed class LengthNode
	{
		public long Length = 0;

        public LengthNode Next = null;
        public LengthNode Previous = null;
	}
}
#endregion
