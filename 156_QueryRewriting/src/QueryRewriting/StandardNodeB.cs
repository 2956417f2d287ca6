/*
 * EdiDocumentProcessor variant that calls ConfigureSyntax(3) once the base constructor has run.
 */
namespace QueryRewriting
{
    internal sealed class StandardNodeB: EdiDocumentProcessor
    {
        public StandardNodeB(object f, object h) :
            base(f, h)
        {
            ConfigureSyntax(3);
        }
    }
}
