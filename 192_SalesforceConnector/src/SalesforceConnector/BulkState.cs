/*
 * Carries one batch's ids, names, label, counter and result row; after Release the lists and label
 * are null and must be replaced before reuse.
 */
namespace SalesforceConnector
{
	internal class BulkState : BatchInfoBase
	{
		public void Release()
		{
			Ids = null;
			Names = null;
			Label = null;
		}
		public IResultRow Result = null;
		public ObjectList<string> Ids = new ObjectList<string>();
		public ObjectList<string> Names = new ObjectList<string>();
		public string Label = "";
		public int Counter = 0;
	}
}
