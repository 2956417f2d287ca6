/*
 * Per-row join hooks. Matches are appended to an output list the caller supplies, and two boolean
 * probes report early emission and pending state.
 */
namespace QueryRewriting {
	internal interface IJoinStrategy
	{
		void SetKey(IFieldSet key);

		bool CanEmitEarly();

		IRowList2 NextRow(IRowList2 row);

		bool ConsumeFlag();

		bool EmitMatch(IRowList2 left, IRowList2 right, ValueList<IRowList2> output);

		bool IsPending(bool reset);

		void OnRowEmitted(IRowList2 row, ValueList<IRowList2> output);
	}
}
