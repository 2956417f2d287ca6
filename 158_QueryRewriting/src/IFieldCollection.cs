/*
 * Field contract that can be filled from a row, with an optional reset.
 */
namespace QueryRewriting {
	internal interface IFieldCollection : IFieldValue, IFieldSet, IValueHolder, IDataValue
	{
		void Fill(IRowList2 row, bool reset);

		bool IsComplete();

		bool IsWritable();
	}
}
