/*
 * Holds four pieces of fetch state (a string, an IntParser.ValueKind mode, a current ColumnInfo
 * row and a list of pending strings), and the IFetchState getters and setters read and write the
 * public fields directly.
 */
namespace QueryEngine
{
	internal class ConnectionSettings : IFetchState
	{
		public string GetPayload()
		{
			return Label;
		}

		public IntParser.ValueKind GetMode()
		{
			return Mode;
		}

		public ColumnInfo GetCurrentRow()
		{
			return Source;
		}

		public ResultList<string> GetPendingRows()
		{
			return Tags;
		}

		public void SetPayload(string b)
		{
			this.Label = b;
		}

		public void SetMode(IntParser.ValueKind b)
		{
			this.Mode = b;
		}

		public void SetCurrentRow(ColumnInfo b)
		{
			Source = b;
		}

		public void SetPendingRows(ResultList<string> b)
		{
			Tags = b;
		}

		/// <summary>
		/// The fields start as an empty string, the Default mode and nulls, so the row getters
		/// return null until they are set.
		/// </summary>
		public string Label = "";

		public IntParser.ValueKind Mode = IntParser.ValueKind.Default;

		public ColumnInfo Source = null;

		public ResultList<string> Tags = null;
	}
}
