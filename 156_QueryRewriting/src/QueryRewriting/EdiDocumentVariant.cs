/*
 * Processor variant that reconfigures to syntax 1 after the base constructor applies 0.
 */
namespace QueryRewriting {
    internal sealed class EdiDocumentVariant : EdiDocumentProcessor {
        public EdiDocumentVariant(object obj, object param) : base(obj, param) {
            ConfigureSyntax(1);
        }
    }
}
