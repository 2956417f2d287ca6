/*
 * Carries no fields or behaviour; an instance conveys only its type.
 */
namespace rno150J
{
    internal sealed class EmptyResult
    {
        public EmptyResult()
        {
        }
    }
}
