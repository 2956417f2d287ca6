/*
 * Creates the SAP client object for a ClientKind and checks whether an existing client fits a
 * kind. Netweaver yields a plain RfcSoapConnection and Classic an IdocReader, each built with the
 * given owner and a fresh Object. Any other kind throws a wrapped "Unsupported SAP client type"
 * error in both methods.
 */
using EvdeFen.Sql;
using System;

namespace QueryRewriting
{
    internal sealed class SapClientFactory
    {
        public static RfcSoapConnection Create(ClientKind kind, Object owner)
        {
            if (kind == ClientKind.Netweaver)
            {
                return (new RfcSoapConnection(owner, new Object()));
            }
            else
                if (kind == ClientKind.Classic)
            {
                return (new IdocReader(owner, new Object()));
            }
            else
            {
                throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithMessageFormat("Unsupported SAP client type {0}", new Object[] { kind.ToString() }).BuildRecord());
            }
        }
        /// <summary>
        /// Netweaver accepts any connection, an IdocReader included, because only the Classic
        /// branch checks the runtime type.
        /// </summary>
        public static bool IsOfType(ClientKind kind, RfcSoapConnection connection)
        {
            if (kind == ClientKind.Netweaver)
                return (true);
            else
                if (kind == ClientKind.Classic)
                return (connection is IdocReader);
            else
            {
                throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithMessageFormat("Unsupported SAP client type {0}", new Object[] { kind.ToString() }).BuildRecord());
            }
        }
    }
}
