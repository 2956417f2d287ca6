namespace QueryRewriting
{
	internal class IndentedItem: Item
	{
		/// <summary>
		/// Defaults to one level of indentation.
		/// </summary>
		internal int Indent = 1;

		/// <summary>Initializes a new instance of the <see cref="IndentedItem" qualify="true"/> class.
		/// </summary>
		internal IndentedItem()
		{
		}

		/// <summary>Returns the string that represents the current instance.
		/// </summary>
		public override string ToString()
		{
			// Text form is delegated to the shared formatter with this item's own Indent, so
			// changing Indent changes the output.
			ItemFormatter formatter = new ItemFormatter(this, this.Indent);
			string text = formatter.ToString();
			return text;
		}
	}
}
