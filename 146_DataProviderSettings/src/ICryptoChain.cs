/*
 * An ICryptoTransform that also yields a final block and accepts an aggregate buffer.
 */
using System;
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface ICryptoChain : ICryptoTransform, IDisposable {
        byte[] GetFinalBlock();
        void SetAggregateBuffer(byte[] aggBuf);
    }
}
