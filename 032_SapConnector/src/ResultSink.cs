/*
 * Wraps each dispatched item in a RecordColumn flagged as a snapshot and adds it to the sink; with
 * a null sink, nothing happens.
 */
namespace SapConnector
{
	internal sealed class ResultSink : IScriptNode
	{

		private IRecordSink sink = null;

		public ResultSink(IRecordSink target)
		{
			sink = target;
		}

		public void Dispatch(ExecutionContext context, ColumnBuilder item)
		{
			RecordColumn column;

			if (sink != null)
			{
				column = new RecordColumn(item);
				column.SetSnapshot(true);
				sink.AddRecord(column);
			}
		}
	}
}
