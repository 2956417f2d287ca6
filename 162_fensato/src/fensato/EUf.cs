namespace fensato
{
    /// <summary>
    /// One host and port pair from the server list, fixed at construction.
    /// </summary>
    internal sealed class EUf
    {
        public readonly string i;
        public readonly int dgq;

        public EUf(string host, int port)
        {
            this.i = host;
            this.dgq = port;
        }
    }
}
