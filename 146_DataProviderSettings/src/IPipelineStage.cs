/*
 * One pipeline step that processes a shared context.
 */
namespace DataProviderSettings {
    internal interface IPipelineStage {
        void Process(PipelineContext context);
    }
}
