/*
 * Sends update_record to GpUpdateRecordOperation, wrapped in a root element named after the
 * lowercased gpobject value, with companykeyid fixed to -1. Rows passed to AddRow accumulate in
 * rows, which is cleared before each send. RecordTemplate declares the a: and i: prefixes on that
 * root.
 */
namespace App.Lookups
{
	internal class UpdateCommand : CommandBase, IOperation, IResponseSink
	{
		public void Execute(IExecutionContext context)
		{
			S(context);
			string record = A.gj("update_record");
			string gpObject = context.gB("gpobject").ToLower();
			rows.Clear();
			ccf.FB("companykeyid", "-1");
			ccf.FB("record", string.Format(UpdateCommand.RecordTemplate, (object)gpObject, (object)record));
			((IDataConnection)context).Mg((IOperation)new GpUpdateRecordOperation(), ccf, (IResponseSink)this);
		}
		public string GetTag()
		{
			string tag = "";
			return tag;
		}
		public void AddRow(ConnectionOptions options)
		{
			IDataRow row = ((IRowAdapter)options).k();
			rows.Add(row);
		}
		private DigestCollection rows = new DigestCollection();
		private static string RecordTemplate = "<{0} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{1}</{0}>";
	}
}
