/*
 * Opens a client via Connect, then calls GetCount on it; GetKeyText returns an empty string.
 */
namespace QueryRewriting
{
    internal class SapConnectionWrapper : SapConnectionBase, IKeyProvider2
    {
        public string GetKeyText()
        {
            var keyText = "";
            return keyText;
        }

        public void ApplyKey(RequestContext context)
        {
            Connect(context);
            client.GetCount();
        }
    }
}
