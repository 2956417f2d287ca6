/*
 * Every normalization rule derives from this base. Each rule carries its RuleKind and the shared
 * RewriteOptions, and Run lets a subclass's Apply act only after its Matches test passes. The
 * static helpers give subclasses common match tests.
 */
namespace ExcelOnline.Settings
{
    internal abstract class NormalizationRule
    {
        protected internal readonly RuleKind kind;
        protected internal readonly RewriteOptions options;

        protected internal NormalizationRule(RuleKind kind, RewriteOptions options)
        {
            this.kind = kind;
            this.options = options;
        }

        protected internal abstract void Apply(IExpression expression);

        protected internal abstract bool Matches(IExpression expression);

        /// <summary>
        /// Many Apply overrides cast to QueryNode and rely on Run having checked Matches first.
        /// </summary>
        public void Run(IExpression expression)
        {
            if (!Matches(expression))
            {
                return;
            }
            Apply(expression);
        }

        /// <summary>
        /// Returns true only for a QueryNode whose wT().C() is non-zero and whose hZ() is non-null.
        /// For example, C() returning 0 gives false even when hZ() is set.
        /// </summary>
        protected internal static bool IsSimpleCall(IExpression expression)
        {
            bool result;
            if (!(expression is QueryNode))
            {
                result = false;
            }
            else
            {
                result = true;
                if ((((QueryNode) expression).wT().C() == 0))
                {
                    result = false;
                }
                if ((((QueryNode) expression).hZ() == null))
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Only an IConstant, ILiteral or IVariableRef with a non-null hZ() can pass. An
        /// IVariableRef passes even when wT().C() is zero, while the other two need it to be
        /// non-zero.
        /// </summary>
        protected internal static bool HasDefinition(IExpression expression)
        {
            bool result;
            if (expression is IConstant || expression is ILiteral || expression is IVariableRef)
            {
                result = (expression.wT().C() != 0 || expression is IVariableRef) && expression.hZ() != null;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public RuleKind Kind()
        {
            RuleKind result = kind;
            return result;
        }
    }
}
