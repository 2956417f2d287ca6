/*
 * Positioned list of table rows that can be read as a ValueList.
 */
namespace QueryRewriting {
	internal interface ITransactionLog
	{
		int GetPosition();

		void SetPosition(int position);

		void AddItem(ITableRow item);

		ValueList<ITableRow> AsList();
	}
}
