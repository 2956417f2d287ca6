/*
 * EdiDocumentProcessor variant that calls ConfigureSyntax(4) once the base constructor has run.
 */
namespace QueryRewriting
{
    internal sealed class StandardNodeC: EdiDocumentProcessor
    {
        public StandardNodeC(object f, object h) :
            base(f, h)
        {
            ConfigureSyntax(4);
        }
    }
}
