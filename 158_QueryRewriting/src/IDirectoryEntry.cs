/*
 * Table-row contract that can also be given a MappingSpec source.
 */
namespace QueryRewriting {
	internal interface IDirectoryEntry : ITableRow, IFieldValue, IFieldSet, IValueHolder, IDataValue
	{
		void SetSource(MappingSpec source);
	}
}
