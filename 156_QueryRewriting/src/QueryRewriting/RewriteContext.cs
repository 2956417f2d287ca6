/*
 * Carries the current clause kind from FunctionRewriter into RewriteRule calls.
 */
namespace QueryRewriting
{
	sealed class RewriteContext
	{
		public ResolveMode Mode;
	}
}
