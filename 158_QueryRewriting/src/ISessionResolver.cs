/*
 * Checks and rewrites a named reference into a schema node.
 */
namespace QueryRewriting {
	internal interface ISessionResolver
	{
		SchemaNode Rewrite(NamedReference reference);

		bool CanRewrite(NamedReference reference);
	}
}
