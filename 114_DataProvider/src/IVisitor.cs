/*
 * Visitor with overloads for four node types; the compiler picks the overload by the argument's
 * static type.
 */
namespace DataProvider
{
	internal interface IVisitor
	{
		void Visit(TableRef table);
		void Visit(CacheScope scope);
		void Visit(ColumnDefinition column);
		void Visit(JoinBase join);
	}
}
