/*
 * Executes a statement directly through the cached-plan path. It skips parameter initialization,
 * switches tracing on for each command it creates, and returns the result without wrapping it.
 */
namespace DataProvider
{
    internal sealed class DirectExecuteStatement : DefaultCacheStatement
    {
        protected internal override void InitializeParameters() { }

        /// <summary>
        /// If the base factory returns a null command, it is passed through unchanged; only a real
        /// command gets tracing.
        /// </summary>
        protected internal override EvdeFenStatement CreateCommand(IStatementBuilder builder, NamedItem item)
        {
            EvdeFenStatement command = base.CreateCommand(builder, item);
            EvdeFenStatement result;
            bool missing = command == null;
            if (!missing)
            {
                command.SetTracing(true);
            }
            result = command;
            return result;
        }

        protected internal override ResultSet BuildResult()
        {
            ResultSet result = CreateCachedPlan();
            return result;
        }

        protected internal override ResultSet WrapResult(ResultSet result)
        {
            ResultSet wrapped = result;
            return wrapped;
        }
    }
}
