/*
 * Reports its JoinKind, yields results and combines a left row with a right row.
 */
namespace QueryRewriting {
	internal interface IJoinOperator
	{
		JoinKind GetMode();

		IRowList2 NextResult();

		IRowList2 CombineRow(IRowList2 left, IRowList2 right);
	}
}
