/*
 * Supplies a new DelegatingProvider as the result object on every CreateResult call.
 */
namespace ODataConnector
{
    internal sealed class DefaultResultFactory : ResultFactoryBase
    {
        public override ResultBase CreateResult()
        {
            ResultBase result = new DelegatingProvider();
            return result;
        }
    }
}
