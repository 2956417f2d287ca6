using System;
using System.Security.Cryptography;

namespace DataProvider
{
    /// <summary>
    /// Implementation derived from RFC2898, Password Based Cryptography Specification:
    /// http://www.ietf.org/rfc/rfc2898.txt
    /// </summary>
    internal sealed class Pbkdf2KeyDerivation
    {
        /// <summary>
        /// Substituted for a null password or salt, so both are treated as empty.
        /// </summary>
        private static byte[] EmptyBytes = new byte[ 0 ];
        /// <summary>
        /// The PRF is chosen by name and resolved through ArrayUtil.x when DeriveKey runs.
        /// </summary>
        private string hashName = "HMACSHA1";
        private byte[] password = new byte[ 0 ];
        private byte[] salt = new byte[ 0 ];
        private int iterationCount;
        /// <summary>
        /// Measured in bits; DeriveKeyBytes divides it by 8, so for example 256 gives 32 bytes and
        /// 12 gives 1 byte.
        /// </summary>
        private int keyLength = 0;
        private byte[] derivedKey;

        public string GetHashName()
        {
            string name = hashName;
            return name;
        }

        public void SetHashName( string name )
        {
            hashName = name;
        }

        public byte[] GetPassword()
        {
            byte[] value = password;
            return value;
        }

        public void SetPassword( byte[] value )
        {
            password = value;
        }

        public byte[] GetSalt()
        {
            byte[] value = salt;
            return value;
        }

        public void SetSalt( byte[] value )
        {
            salt = value;
        }

        public int GetIterationCount()
        {
            int count = iterationCount;
            return count;
        }

        public void SetIterationCount( int count )
        {
            iterationCount = count;
        }

        public int GetKeyLength()
        {
            int length = keyLength;
            return length;
        }

        public void SetKeyLength( int length )
        {
            keyLength = length;
        }
        
        public byte[] DeriveKey()
        {
            byte[] key = DeriveKeyBytes( ArrayUtil.x( GetHashName() ), GetPassword(), GetSalt(), GetIterationCount(), GetKeyLength() );
            return key;
        }

        /// <summary>
        /// PBKDF2 over an HMAC PRF. dkLen is given in bits, and the output is the concatenation of
        /// the block results cut to the requested byte length.
        /// </summary>
        public byte[] DeriveKeyBytes( KeyedHashAlgorithm prf, byte[] psm, byte[] psk, int count, int dkLen )
        {
            // Convert from bits to bytes.
            dkLen = dkLen / 8;

            // Get the length of the PRF.
            int thLen = ArrayUtil.n( prf ) / 8;

            // Initialize the return value.
            derivedKey = new byte[ dkLen ];

            // Make sure that the key is not too long.
            if ( dkLen > ( Math.Pow( 2.0, 32.0 ) - 1.0 ) * thLen )
            {
				// The limit is (2^32 - 1) PRF output lengths, the most the 32-bit block index can
				// address. For example, with SHA-1's 20 bytes it is about 8.6e10, which no int can
				// exceed.
				throw new ArchiveException( 200, "derived key too long" );
            }

            // Make sure psm is not null.
            if ( psm == null )
            {
                // The null substitutions happen after the length check, so the check never depends
                // on them.
                psm = EmptyBytes;
            }
            
            // Make sure psk is not null.
            if ( psk == null )
            {
                psk = EmptyBytes;
            }

            // Determine the number of blocks.
            int l = GetBlockCount( dkLen, thLen );

            // Initialize our buffer.
            byte[] buffer = new byte[ l * thLen ];

            // Each block writes thLen bytes at its offset. The buffer is sized to whole blocks and
            // cut down afterwards.
            int offset = 0;

            // Generate a key block for each block.
            for ( int i = 0; i < l; i++ )
            {
                // Generate a block.
                ComputeBlock( prf, psm, psk, count, i, buffer, offset );

                // Increment the offset.
                offset += thLen;
            }

            // Copy the result.
            SystemUtils.CopyBytes( buffer, 0, derivedKey, 0, dkLen );

            // Return the result.
            return derivedKey;
        }

        /// <summary>
        /// Computes one block as the XOR of count chained HMAC outputs, where the first input is
        /// the salt followed by the 1-based block index. With a count of zero the block stays all
        /// zeros.
        /// </summary>
        private static void ComputeBlock( KeyedHashAlgorithm prf, byte[] psm, byte[] psk, int count, int block, byte[] buffer, int offset )
        {
            // Incease the block number.
            block++;

            // Create our conditioned salt.
            byte[] conditioned = new byte[ psk.Length + 4 ];

            // Copy the psk onto the conditioned salt.
            SystemUtils.CopyBytes( psk, 0, conditioned, 0, psk.Length );

            // Copy the block number to the conditioned salt.
            conditioned[ psk.Length ] = ( byte )( ( block & 4278190080L ) >> 24 );
            // The block index is written big-endian. For example, block 1 gives the bytes 00 00 00
            // 01.
            conditioned[ psk.Length + 1 ] = ( byte )( ( block & 16711680L ) >> 16 );
            conditioned[ psk.Length + 2 ] = ( byte )( ( block & 65280L ) >> 8 );
            conditioned[ psk.Length + 3 ] = ( byte )( block & 255 );

            // Create our first encoding, copied.
            byte[] result = new byte[ ArrayUtil.n( prf ) / 8 ];

            // Perform the hash count times...
            for ( int i = 0; i < count; i++ )
            {
                // Initialize the prf.
                prf.Initialize();
                
                // hash with the password.
                ArrayUtil.H( prf, psm );

                // Hash it and save it.
                prf.TransformFinalBlock( conditioned, 0, conditioned.Length );
                // Each round's output becomes the next round's input, replacing the salt and
                // index.
                conditioned = ArrayUtil.A( prf );

                // Copy the encoding with XOR.
                XorInto( result, conditioned );
            }

            // Copy the result.
            SystemUtils.CopyBytes( result, 0, buffer, offset, result.Length );
        }

        private static void XorInto( byte[] buffer, byte[] value )
        {
            // XOR !!!
            for ( int i = 0; i < buffer.Length; i++ )
            {
                // Assumes value is at least as long as buffer. Both are the PRF output length
                // here.
                buffer[ i ] ^= value[ i ];
            }
        }

        private int GetBlockCount( int dkLen, int thLen )
        {
            // Calculate so that it remains int...
            int l = ( dkLen / thLen ) + ( dkLen % thLen > 0 ? 1 : 0 );
            return l;
        }
    }
}
