/*
 * Accepts an IVisitor through a single call.
 */
namespace DataProvider
{
	internal interface IVisitorHost
	{
		void Accept(IVisitor visitor);
	}
}
