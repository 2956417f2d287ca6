using System;

namespace QueryRewriting
{
    /// <summary>
    /// Collects rows through a listener with no limit on concurrent reads.
    /// </summary>
    class SimpleIterator : ScriptOperationBase
    {
        private RequestResult B_vector;

        public SimpleIterator(ScriptRepository p_record,
                    RequestContext p_context,
                    Object p_entity,
                    FPS p_conditions)
            : base(p_record,
                    p_context,
                    p_entity,
                    p_conditions)
        {
        }

        public override void Prepare()
        {
            ObjectInfo l_accessor = null;
            if (Argument is string)
                l_accessor = Owner.ResolveFile((string)Argument);
            if (l_accessor != null || Argument is IKeyProvider2)
            {
                // The listener is registered before the source or file is applied, so rows
                // produced during that call are captured.
                B_vector = new RequestResult();
                ((IExecutionHost)Connection).t().AK(new RowListener(B_vector));
            }
            if (Argument is IKeyProvider2)
            {
                Owner.AttachSourceWithOptions(Connection, (IKeyProvider2)Argument, Options);
            }
            else if (l_accessor != null)
            {
                Owner.ApplyFileWithOptions(Connection, l_accessor, Options);
            }
        }

        public override ResultList<ResultRow> ReadAll()
        {
            ResultList<ResultRow> l_result = null;
            if (B_vector != null)
            {
                l_result = B_vector.p();
            }
            // Always returns a list, empty when nothing was prepared or collected.
            return (l_result != null) ? l_result : new ResultList<ResultRow>();
        }

        public override void Flush()
        {
            if (B_vector != null)
            {
                // The result is fetched and discarded so the collected rows are not returned by a
                // later read.
                B_vector.p();
            }
        }
    }
}
