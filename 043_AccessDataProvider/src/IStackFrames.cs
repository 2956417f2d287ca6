/*
 * Adds push, pop, line setting and an emptiness check to a stack trace.
 */
namespace AccessDataProvider {
    internal interface IStackFrames : IStackTrace {
        void Push();
        void SetLine(int index, string text);
        bool IsEmpty();
        void Pop();
    }
}
