namespace QueryEngine
{
	/// <summary>
	/// Represents a message record.
	/// </summary>
	internal sealed class DataRecord
	{
		public string Key;

		public long Count;

		public string Text;

		public string Kind;

		public string Format;

		/// <summary>
		/// The label.
		/// </summary>
		public string Label;

		public DataRecord()
		{
		}

		/// <summary>
		/// Initializes the record.
		/// </summary>
		internal DataRecord(string n, long offset, string s1, string s2, string s3)
		{
			Key = n;
			Count = offset;
			Text = s1;
			Kind = s2;
			Format = s3;
		}

		/// <summary>
		/// Sets the label of this record.
		/// </summary>
		internal void SetLabel(string name)
		{
			this.Label = name;
		}
	}
}
