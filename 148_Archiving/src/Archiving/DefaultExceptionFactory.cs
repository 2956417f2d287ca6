/*
 * Subclass of ExceptionFactory that adds nothing to the base's static helpers.
 */
namespace Archiving
{
    internal class DefaultExceptionFactory : ExceptionFactory
    {
    }
}
