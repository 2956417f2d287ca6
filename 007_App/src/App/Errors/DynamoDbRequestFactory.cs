/*
 * Factory whose CreateCommand builds and returns a new ProviderAdapter on every call.
 */
namespace App.Errors
{
    internal sealed class DynamoDbRequestFactory : CommandFactoryBase
    {
        public override ICommand CreateCommand()
        {
            ICommand r = new ProviderAdapter();
            return r;
        }
    }
}
