namespace ExcelCore.Internal
{
	/// <summary>
	/// Description of the XML declaration.
	/// </summary>
	internal class XmlDeclaration : CloneableBase
	{
		private string version = "1.0";
		private string encoding = "utf-8";
		private bool standalone = true;

		public XmlDeclaration()
		{
		}

		/// <summary>
		/// Returns a shallow copy of the object.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
