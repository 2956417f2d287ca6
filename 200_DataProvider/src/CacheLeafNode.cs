/*
 * A subquery operator that accepts a result only when Rf() is 1 and RS() is at most 1, and turns
 * it into one value or the null literal. While building that value it keeps a limited copy of the
 * result's first settings, which later range requests return instead of asking the base class.
 * Prepare triggers this by calling GetResult(false).
 */
namespace DataProvider
{
    class CacheLeafNode : SubQueryOperatorBase
    {
        private ConnectionSettings5 limitedSettings;

        internal CacheLeafNode(SourceExpression source, string name, IExpression expression, bool option, IFactory factory, ICompilationContext context)
            : base(source, name, expression, option, true, factory, context)
        {
        }

        protected override ColumnExprBase CreateOperator(SourceExpression source, string name, IExpression expression, bool option, IFactory factory, ICompilationContext context)
        {
            ColumnExprBase created = new CacheLeafNode(source, name, expression, option, factory, context);
            return created;
        }

        protected override bool IsValidResult(ResultSet result)
        {
            // RS() values of 0 or 1 pass, while 2 or more reject the result even when Rf() is 1.
            bool valid = result.Rf() == 1 && !(result.RS() > 1);
            return valid;
        }

        protected override IElement CreateResult(ResultSet result)
        {
            ConnectionSettings5 settings = result.Rc()[0];
            // Stored so that GetRange returns it from now on, ignoring its arguments.
            this.limitedSettings = WrapWithLimit(0, settings);
            int size = settings.GetPort();
            // The port of the first settings is used as the size twice: once to read from the
            // result and once for the holder.
            IElement value = result.Ri() ? new ValueHolder2(result.eP(0, size), size, GetQueryContext().IsActive()) : LiteralValue.NullLiteral;
            return value;
        }

        public override void Prepare(ICompilationContext context)
        {
            GetResult(false);
        }

        public override ConnectionSettings5 GetRange(int first, int second)
        {
            // Stays null until CreateResult has run, so earlier calls fall through to the base
            // range.
            ConnectionSettings5 settings = this.limitedSettings != null ? this.limitedSettings : base.GetRange(first, second);
            return settings;
        }
    }
}
