namespace QueryRewriting {

/// <summary>
/// Used to track add batch statement and the corresponding table.
/// </summary>
internal sealed class OperationKey
{
	public readonly MappingSpec TableName;

	/// <summary>
	/// The position of the statement in the writer's batch, used to look up its row count and
	/// error.
	/// </summary>
	public readonly int OperationIndex;

	internal OperationKey(int operationIndex, MappingSpec tableName)
	{
		this.OperationIndex = operationIndex;
		this.TableName = tableName;
	}
}
}
