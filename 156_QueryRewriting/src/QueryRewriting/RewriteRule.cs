/*
 * Base for rules reached through CanApply and BuildReplacement with a RewriteContext. Every method
 * defaults to no match and a null result, so a subclass overrides only what it needs.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	abstract class RewriteRule : IResolver2
	{
		public virtual Expression Resolve(Expression2 d)
		{
			return null;
		}
		public virtual bool CanResolve(Expression2 d)
		{
			return false;
		}
		public virtual Expression BuildReplacement(Expression2 d, RewriteContext e)
		{
			return null;
		}
		public virtual bool CanApply(Expression2 d, RewriteContext e)
		{
			return false;
		}
	}
}
