/*
 * Writes text and rewrite steps, and returns a result for a step.
 */
namespace AccessDataProvider {
    internal interface IObjectWriter {
        void Write(string text);
        void WriteStep(RewriteStep step, bool final);
        WriteResult GetResult(RewriteStep step);
    }
}
