/*
 * Same shape as ICryptoChain: an ICryptoTransform with a final block and an aggregate buffer.
 */
using System;
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface ITransformStream : ICryptoTransform, IDisposable {
        byte[] GetFinalBlock();
        void SetAggregateBuffer(byte[] aggBuf);
    }
}
