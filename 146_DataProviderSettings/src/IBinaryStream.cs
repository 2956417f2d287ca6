/*
 * Declares a record-layer session in the style of TLS. It reads pending input, writes application
 * data and typed records, and starts a handshake that hands an IChunkWriter to the session. A
 * group of setters configures the cipher suite filter, server name, client certificate request,
 * local certificate, protocols, session cache, resumption, renegotiation and CRL location. Session
 * state is exchanged as an opaque object through GetSessionState and SetSessionState.
 */
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface IBinaryStream {
        bool HasPendingInput();
        int ReadPendingInput(byte[] bytes, int offset, int count);
        void WriteApplicationData(byte[] buffer, int offset, int count);
        void WriteRecordSynchronized(byte[] data, int offset, int count, int recordType);
        object GetSessionState();
        object GetNullState();
        void StartHandshake(IChunkWriter writer);
        void SetCipherSuiteFilter(string filter);
        void SetServerName(string serverName);
        void SetRequestClientCertificate(bool request);
        void SetLocalCertificate(TlsCertificate certificate);
        void SetSessionState(object state);
        void SetEnabledProtocols(int protocols);
        void SetSessionCache(ISessionCache cache);
        void SetAllowResumption(bool allow);
        void SetRenegotiationFlag(bool flag);
        void SetCrlLocation(string location);
        void SetCallbacks(object callbacks);
        void Close();
        void SetRenegotiationInfoSupport(bool supported);
    }
}
