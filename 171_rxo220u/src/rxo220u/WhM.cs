/*
 * Extends ICryptoTransform and IDisposable; Pc returns a byte array and tZ takes one.
 */
namespace rxo220u
{
    using System;
    using System.Security.Cryptography;

    internal interface WhM : ICryptoTransform, IDisposable
    {
        byte[] Pc();
        void tZ(byte[] input);

    }
}
