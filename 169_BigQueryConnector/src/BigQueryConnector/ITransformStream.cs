/*
 * Adds saving and restoring of state bytes to ICryptoTransform.
 */
using System.Security.Cryptography;

namespace BigQueryConnector
{
    internal interface ITransformStream : ICryptoTransform
    {
        byte[] GetState();
        void SetState(byte[] state);
    }
}
