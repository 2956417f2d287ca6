/*
 * Tests a connection by passing the provider and a new ODataRequest to the base Test method; its
 * content type is empty.
 */
namespace EvdeFen.Ddo.DynamicsNA
{
	using EvdeFen.Ddo.DynamicsNA.Utilities;

    // Tests the connection
    class TestConnectionDelegate : ODataTestConnection, IDelegate
    {
        public void Execute(IProvider provider)
        {
            this.Test(provider, new ODataRequest());
        }

        public string GetContentType()
        {
            return "";
        }
    }
}
