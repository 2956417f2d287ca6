namespace ExcelCore.Internal
{
	/// <summary>
	/// Represents a worksheet.
	/// </summary>
	internal class Worksheet : CloneableBase
	{
		public Worksheet()
		{
			columns = new RowValues();
			Rows = new RowValues();
			options = new WJV();
			enabled = true;
			Title = "";
		}

		/// <summary>
		/// Returns a shallow copy of this object.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			return MemberwiseClone();
		}

		private RowValues columns;
		public RowValues Rows;
		private WJV options;
		public string Title;
		private bool enabled;
	}
}
