/*
 * One row change: a name, a new op.At state, a dnx table and a deo of string values, each with its
 * own getter and setter.
 */
namespace eo160w
{
	internal interface IRowChange
	{
		string GetName();

		op.At GetNewState();

		dnx GetTableName();

		deo<string> GetValues();

		void SetName(string value);

		void SetNewState(op.At value);

		void SetTableName(dnx tableName);

		void SetValues(deo<string> values);
	}
}
