/*
 * Line container for purchase orders: AddLine turns each XML fragment into a PurchaseOrderLine and
 * appends it to Lines.
 */
namespace QbXmlRequests
{
	internal sealed class PurchaseOrderLineList : InvoiceLineListBase
	{

		internal PurchaseOrderLineList(object owner, string name, string groupName, string retName, string groupRetName, int addMode, int modMode, int queryMode) : base(owner, name, groupName, retName, groupRetName, addMode, modMode, queryMode)
		{
		}

		public override void AddLine(string xml)
		{
			this.Lines.Add(new PurchaseOrderLine(xml));
		}
	}
}
