/*
 * Receives per-connection server events: a new connection with its credentials and token, text in
 * each direction, disconnects, and certificate checks for both sides.
 */
namespace BigQueryConnector
{
    internal interface IEventWriter
    {
        void OnError(int errorCode, string description);
        void OnConnection(int connectionId, string remoteHost, int remotePort, string user, string password, string domain, string workstation, bool encrypted, byte[] token, string status, int flags);
        void OnDataIn(string remoteHost, int remotePort, int connectionId, string text);
        void OnDataOut(string remoteHost, int remotePort, int connectionId, string text);
        void OnDisconnected(string remoteHost, int remotePort, string description);
        /// <summary>
        /// accept in both authentication callbacks is an array, so a value a handler writes into it
        /// reaches the caller.
        /// </summary>
        void OnServerAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void OnClientAuthentication(string remoteHost, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void OnSecureStatus(string remoteHost, int remotePort, string message);
    }
}
