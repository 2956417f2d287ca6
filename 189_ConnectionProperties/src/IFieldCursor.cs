namespace ConnectionProperties
{
	/// <summary>
	/// Adds positioning and writing on top of IFieldReader.
	/// </summary>
	interface IFieldCursor : IFieldReader
	{
		void MoveFirst();

		void SetField(int column, string value);

		void SetFieldAt(int row, int column, string value);

		bool IsAtEnd();

		void Finish();
    }
}
