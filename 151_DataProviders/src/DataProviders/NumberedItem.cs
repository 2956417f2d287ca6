/*
 * Item with a position number that renders itself through NumberedLabel.
 */
namespace DataProviders
{
	internal class NumberedItem : ItemBase
	{
		internal int Ordinal = 1;
		
		internal NumberedItem()
		{
		}
		public override string ToString()
		{
		    // Built fresh on each call, so the current Ordinal is always used.
		    NumberedLabel nZ = new NumberedLabel(this, Ordinal);
		    string result = nZ.ToString();
		    return result;
		}
	}
}
