/*
 * Collects routines with their arguments, parameters and result columns, page by page.
 */
namespace BigQueryConnector
{
    internal interface IRoutineWriter : XHl, IStatusSink
    {
        void AddArgument(string routine, string name, bool isOptional, string type, int ordinal);
        /// <summary>
        /// cancel is an array, so a value a handler writes into it is seen by the caller after the
        /// call.
        /// </summary>
        void OnPage(int page, int count, bool[] cancel);
        void AddParameter(string name, int ordinal, int mode, string type, string description, bool isNullable);
        void AddRoutine(string project, string dataset, string name, string type, int argumentCount, string language, string returnType, string body, long modified, bool isDeterministic);
        void AddColumn(string routine, string name, string type, bool isNullable, int ordinal, int mode);
    }
}
