/*
 * Named unit of work that runs against an IContextHolder.
 */
namespace QuickBooksAdapter {
    interface IJobStep {
        string GetName();
        void Run(IContextHolder context);
    }
}
