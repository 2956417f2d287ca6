/*
 * Cursor value whose Advance returns an ICursor2 rather than void, so calls can be chained.
 */
namespace QueryRewriting {
	internal interface ICursor2 : IDataValue
	{
		ICursor2 Advance(int count);

		int GetPosition();

		bool IsAtEnd();
	}
}
