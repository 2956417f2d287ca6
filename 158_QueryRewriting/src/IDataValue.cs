/*
 * Base value contract that many row and field interfaces here extend. It offers key comparison
 * under an execution context and state setters.
 */
namespace QueryRewriting {
	internal interface IDataValue
	{
		object GetRawValue();

		void SetState(object state);

		void ResetState(object state);

		bool HasOnlyNullKey();

		int CompareKeys(IDataValue other, IExecutionContext context);

		int GetMaxParameters();

		int GetUnsetIndex();
	}
}
