using System;

namespace Archiving
{
    /// <summary>
    /// Represents a RSA key wrapping.
    /// </summary>
    sealed class Pbes2KeyWrapper : ICipherWriter
    {
		/// <summary>
		/// Constructs a Pbes2KeyWrapper object.
		/// </summary>
		public Pbes2KeyWrapper(System.Object param1, System.Object param2) : base(param1, param2, 6)
		{
			// The size is set to 2048 at construction and can change after that.
			K(2048);
		}

        /// <summary> Encrypts a key.
        /// </summary>
        ///
        /// <param name="a">Binary data to be encrypted.
        /// </param>
        ///
        /// <returns> Encrypted data.
        /// </returns>
        ///
        /// <exception cref="EdiException">If an error occurs.</exception>

        public byte[] Wrap(byte[] a)
        {
            // The false flag is also passed to the unwrap call, and both directions should use the
            // same value.
            byte[] bytearray = base.s(a, false);

            return bytearray;
        }

        /// <summary> Decrypts a key.
        /// 
        /// </summary>
        /// <param name="a">Encrypted data.
        /// </param>
        ///
        /// <returns> Unecrypted data.
        /// </returns>
        ///
        /// <exception cref="EdiException">If an error occurs.</exception>

        public byte[] Unwrap(byte[] a)
        {
            byte[] bytearray = base.V(a, false);
            return bytearray;
        }
	}
}
