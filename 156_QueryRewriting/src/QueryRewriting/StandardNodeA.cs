/*
 * EdiDocumentProcessor variant that calls ConfigureSyntax(5) once the base constructor has run.
 */
namespace QueryRewriting
{
    internal sealed class StandardNodeA: EdiDocumentProcessor
    {
        public StandardNodeA(object f, object h) :
            base(f, h)
        {
            ConfigureSyntax(5);
        }
    }
}
