/*
 * Line container for price-level per-item entries: each XML fragment passed to AddLine becomes a
 * PriceLevelPerItem appended to Lines.
 */
namespace QbXmlRequests
{
	internal sealed class PriceLevelLineList : LineContainer
	{

		internal PriceLevelLineList(object owner, string name, string groupName, string retName, string groupRetName, int addMode, int modMode, int queryMode) : base(owner, name, groupName, retName, groupRetName, addMode, modMode, queryMode)
		{
		}

		public override void AddLine(string xml)
		{
			this.Lines.Add(new PriceLevelPerItem(xml));
		}
	}
}
