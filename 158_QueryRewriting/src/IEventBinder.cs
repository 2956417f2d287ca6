/*
 * One void method that takes an ExpressionInfo.
 */
namespace QueryRewriting {
	internal interface IEventBinder
	{
		void Bind(ExpressionInfo expression);
	}
}
