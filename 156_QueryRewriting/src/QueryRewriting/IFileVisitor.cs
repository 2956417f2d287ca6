namespace QueryRewriting
{
	/// <summary>
	/// Declares two visits over a TextBuilder, one of which also takes a name.
	/// </summary>
	internal interface IFileVisitor
	{
		void VisitFile(TextBuilder builder);

		void VisitFileNamed(TextBuilder builder, string name);
	}
}
