/*
 * Field set that also reports whether it is nullable and whether it is a reference.
 */
namespace QueryRewriting {
	internal interface IFieldValue : IFieldSet, IValueHolder, IDataValue
	{
		bool IsNullable();

		bool IsReference();
	}
}
