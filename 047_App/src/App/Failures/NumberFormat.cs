namespace App.Failures
{
	/// <summary>
	/// A number format of the style sheet.
	/// </summary>
	internal sealed class NumberFormat
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="newFormatId">Format Id.</param>
		/// <param name="newFormat">Number format.</param>
		public NumberFormat(string newFormatId, string newFormat)
		{
			Id = newFormatId;
			Code = newFormat;
		}

		/// <summary>
		/// Number format Id.
		/// </summary>
		public string Id = "";
		/// <summary>
		/// Number format.
		/// </summary>
		public string Code = "";
	}
}
