using rxo220B;

namespace rxo220B
{
	/// <summary>
	/// Pairs an absolute path inside the workbook with the relative name used by the node that
	/// refers to it.
	/// </summary>
	internal sealed class XlCellFormatDefinition
	{
		/// <summary>
		/// path is the absolute path in input excel file
		/// name is the relative path refered by parent node
		/// </summary>
		/// <param name="path">absolute path in excel file</param>
		/// <param name="name">relative path refered by parent node</param>
		public XlCellFormatDefinition(string path, string name)
		{
			this.Path = path;
			this.Name = name;
		}

		public string Path="";
        public string Name="";
	}//end class XlCellFormatDefinition
}//end namespace
