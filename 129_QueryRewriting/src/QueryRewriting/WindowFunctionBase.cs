/*
 * Base for window functions. Binding passes the context to every argument source. Evaluation
 * gathers one value per source, in source order, for the subclass's CombineRowValues (with a null
 * key) or CombineFinalValues. CreateWindowFunction picks the subclass from the call's name.
 */
using System;
namespace QueryRewriting
{
    internal abstract class WindowFunctionBase : FunctionBase
    {
        /// <summary>
        /// The call as given to this constructor; for hopping and tumbling windows it is already
        /// normalized. GetFunction returns it.
        /// </summary>
        private Call function;
        protected WindowFunctionBase(Call call, string name, QueryNode parent) : base(call, name, parent)
        {
            function = call;
        }
        /// <summary>
        /// Returns no column itself.
        /// </summary>
        protected override Column BindRow(QueryContext2 context)
        {
            foreach (QuerySource source in fh().H())
            {
                source.BC(context);
            }
            return null;
        }
        protected override IWindowValue BuildValue(EvaluationContext context)
        {
            CacheList<IWindowValue> values = new CacheList<IWindowValue>();
            foreach (QuerySource source in fh().H())
            {
                IWindowValue value = source.Bh(context);
                values.Add(value);
            }
            // The key here is always null, so HoppingWindowFunction's window states advance with a
            // null value.
            IWindowValue result = CombineRowValues(values, null);
            return result;
        }
        protected abstract IWindowValue CombineRowValues(CacheList<IWindowValue> values, object key);
        protected override IWindowValue BuildFrameValue(EvaluationContext context)
        {
            CacheList<IWindowValue> values = new CacheList<IWindowValue>();
            foreach (QuerySource source in fh().H())
            {
                IWindowValue value = source.BZ(context);
                values.Add(value);
            }
            IWindowValue result = CombineFinalValues(values);
            return result;
        }
        protected abstract IWindowValue CombineFinalValues(CacheList<IWindowValue> values);
        public static QuerySource CreateWindowFunction(Call call, QueryNode node)
        {
            // When vD() holds, climbs through fC() to the topmost node and rejects the call unless
            // that node passes vP(). The message names HAVING or WHERE according to vo().
            if (node != null && node.vD())
            {
                while (node.fC() != null)
                {
                    node = node.fC();
                }
                if (!node.vP())
                {
                    throw new Exception("Window function is not allowed in " + (node.vo() ? "HAVING clause" : "WHERE clause"));
                }
            }
            // Names are compared with NameHelper.O. TumblingWindow, HoppingWindow and _ROW_NUMBER_
            // are recognized; anything else throws.
            if (NameHelper.O(((ColumnReference2)call).GetName(), "TumblingWindow"))
            {
                return new TumblingWindowFunction(call, node);
            }
            if (NameHelper.O(((ColumnReference2)call).GetName(), "HoppingWindow"))
            {
                return new HoppingWindowFunction(call, node);
            }
            if (NameHelper.O(((ColumnReference2)call).GetName(), "_ROW_NUMBER_"))
            {
                return new RowNumberWindowFunction(call, node);
            }
            throw new Exception("Unsupported windowing function " + ((ColumnReference2)call).GetName());
        }
        public Call GetFunction()
        {
            Call result = function;
            return result;
        }
    }
}
