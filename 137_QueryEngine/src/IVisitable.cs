/*
 * Accepts a visitor; this is the double-dispatch half of the IVisitor pattern.
 */
namespace QueryEngine {
	internal interface IVisitable {
		void Accept(QueryEngine.IVisitor visitor);
	}
}
