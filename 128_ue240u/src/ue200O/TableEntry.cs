/*
 * Bundles an id, value, length and uint array into one mutable record.
 */
namespace ue200O
{
	internal sealed class TableEntry
	{
		public TableEntry(int id, uint value, int length, uint[] data)
		{
			this.Id = id;
			this.Value = value;
			this.Length = length;
			// Keeps the caller's array reference, not a copy.
			this.Data = data;
		}

		public int Id;

		public uint Value;

		public int Length;

		public uint[] Data;
	}
}
