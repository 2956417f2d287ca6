/*
 * Expression contract layered on ISelectableValue. It carries a dyx collection, a name and alias,
 * left and right dsw operands, a sort order and direction, and a format and case. Convert takes a
 * new format and case option and returns an IExpression.
 */
namespace eo160w
{
	internal interface IExpression : ISelectableValue, dek, del, IValue
	{
		dyx GetCollection();

		void SetCollection(dyx collection);

		string GetName();

		dsw GetLeft();

		dsw GetRight();

		bool IsAscending();

		void SetOrder(int order);

		int GetOrder();

		void Format(int format, dnx table);

		void SetSortExpression(IExpression sortExpression);

		IExpression Convert(int format, dwh.qq.qV caseOption);

		bool Equals(IExpression other);

		int GetFormat();

		dwh.qq.qV GetCase();

		string GetAlias();
	}
}
