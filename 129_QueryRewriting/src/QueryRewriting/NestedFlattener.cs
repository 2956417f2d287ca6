/*
 * Declares a flattener with SubqueryFlattener2's behaviour, adding only a constructor.
 */
namespace QueryRewriting
{
    internal class NestedFlattener : SubqueryFlattener2
    {
        public NestedFlattener(RewriteOptions options) : base(options) { }
    }
}
