/*
 * EdiDocumentProcessor variant that calls ConfigureSyntax(0) once the base constructor has run.
 */
namespace QueryRewriting
{
    internal sealed class StandardNodeD: EdiDocumentProcessor
    {
        public StandardNodeD(object f, object h) :
            base(f, h)
        {
            ConfigureSyntax(0);
        }
    }
}
