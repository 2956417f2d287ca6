/*
 * A sub-query operator whose value is a single column result, with an explicit constant flag. Its
 * column metadata is taken from the first result. If that metadata is requested before any run,
 * the query is executed once with flags set to 2 to obtain it.
 */
namespace DataProvider {
    using System;

    internal sealed class ScalarSubQueryOperator
     : CorrelatedOperator
     {
        private bool constant;

        private ConnectionSettings5 resultSettings;

        private int flags;
        public ScalarSubQueryOperator(bool constant, RecordList2<ColumnSource> arguments, SourceExpression source, String name, IExpression parent, bool assignment, IFactory factory, ICompilationContext context) : base(arguments, source, name, parent, assignment, factory, context)
        {
            this.constant = constant;
            // Captured from the context; PrepareSubQuery passes it in place of its flags argument,
            // which lets GetLimitNode override it temporarily.
            this.flags = context.GetFlags();
        }

        protected override ColumnExprBase
        CreateOperator(SourceExpression source, String name, IExpression parent, bool assignment, IFactory factory, ICompilationContext context)
        {
            ColumnExprBase copy = new ScalarSubQueryOperator(this.constant, this.CollectChildren(), source, name, parent, assignment, factory, context);
            return copy;
        }

        protected override IElement
        CreateResult(ResultSet result)
        {
            ConnectionSettings5 columnSettings = result.Rc()[0];
            // The first column's settings supply the value's port. An Ri() result raises the
            // exception below, carrying the formatted query text.
            IElement value = result.Ri() ? new ValueHolder2(result.Ve(0), columnSettings.GetPort(), this.GetQueryContext().IsActive()) : LiteralValue.NullLiteral;
            if (result.Ri())
            {
                throw new System.Exception("Sub-query result cannot be a set of rows: " + IdentifierFormatter.I().AO(this.MZ()));
            }
            // Metadata is captured only once, with index -1; GetLimitNode rewraps it for each
            // requested index.
            if (this.resultSettings == null)
            {
                this.resultSettings = this.WrapWithLimit(-1, columnSettings);
            }
            IElement single = value;
            return single;
        }

        public override bool IsConstant()
        {
            bool result = this.constant;
            return result;
        }

        protected override ConnectionSettings5
        GetLimitNode(int index, int type)
        {
            ConnectionSettings5 settings;
            if (this.IsConstant())
            {
                settings = base.GetLimitNode(index, type);
            }
            else
            {
                if (this.resultSettings == null)
                {
                    // Sets flags to 2 for the metadata run, during which CreateResult fills
                    // resultSettings. The finally block restores the flags from the context even
                    // when the run throws.
                    try
                    {
                        this.flags = 2;
                        this.GetResult(false);
                    }
                    finally
                    {
                        this.flags = this.GetQueryContext().GetFlags();
                    }
                }
                settings = this.WrapWithLimit(index, this.resultSettings);
            }
            ConnectionSettings5 result = settings;
            return result;
        }

        protected override ResultSet
        PrepareSubQuery(bool force, int flags)
        {
            ResultSet result = base.PrepareSubQuery(force, this.flags);
            return result;
        }
    }
}
