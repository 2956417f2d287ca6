namespace ConnectionProperties
{
	interface IFrameStack
	{
		/// <summary>
		/// Push takes a field count and names. Pop returns the cursor type, while Peek returns only
		/// the reader type.
		/// </summary>
		void Push(int count, string[] names);

		IFieldCursor Pop();

		void Replace(IFieldCursor cursor);

		IFieldReader Peek(int depth);

		bool IsEmpty();

		void Swap(IFieldCursor cursor);

		void Clear();
    }
}
