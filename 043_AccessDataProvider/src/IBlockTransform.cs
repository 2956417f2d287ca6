/*
 * Adds getting and setting a key to a disposable ICryptoTransform block transform.
 */
using System;
using System.Security.Cryptography;

namespace AccessDataProvider {
    internal interface IBlockTransform : ICryptoTransform, IDisposable {
        byte[] GetKey();
        void SetKey(byte[] value);
    }
}
