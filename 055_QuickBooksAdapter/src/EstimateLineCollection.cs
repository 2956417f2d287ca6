/*
 * Holds estimate lines and passes its constructor settings unchanged to LineList; AddItem turns
 * each XML fragment into a new EstimateLine and adds it to Items.
 */
namespace QuickBooksAdapter
{
	internal sealed class EstimateLineCollection : LineList
	{
		internal EstimateLineCollection(object owner, string itemName, string groupName, string itemRetName, string groupRetName, int mode, int queryMode, int updateMode) : base(owner, itemName, groupName, itemRetName, groupRetName, mode, queryMode, updateMode)
		{
			return;
		}

		public override void AddItem(string xml)
		{
			Items.Add(new EstimateLine(xml));
			return;
		}
	}
}
