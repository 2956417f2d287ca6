/*
 * Field value linked to a target table reference and a call binding.
 */
namespace QueryRewriting {
	internal interface IFileEntry : IFieldValue, IFieldSet, IValueHolder, IDataValue
	{
		TableRef GetTarget();

		Binding GetCallNode();
	}
}
