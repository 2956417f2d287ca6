namespace ixberia
{
    /// <summary>
    /// Passes the request and handler to IKM and creates an IVq buffer that this class never reads.
    /// </summary>
    internal class JsonRestClient : IKM
    {
        private IVq _buffer;

        public JsonRestClient(IF request, Rd handler)
            : base(request, handler)
        {
            _buffer = new IVq();
        }
    }
}
