/*
 * A HoppingWindow variant registered as TumblingWindow that accepts at most three arguments and
 * binds exactly as its base does.
 */
namespace QueryRewriting
{
    internal sealed class TumblingWindowFunction : HoppingWindowFunction
    {
        public TumblingWindowFunction(Call call, QueryNode parent) : base(call, parent, 3, "TumblingWindow")
        {
        }
        protected override Column BindRow(QueryContext2 context)
        {
            Column column = base.BindRow(context);
            return column;
        }
    }
}
