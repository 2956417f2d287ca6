/*
 * Creates a keyed hash from a case-insensitive HMAC name and an authentication key, takes data in
 * pieces, and keeps the tag produced by the final piece. SelectAlgorithm must come first, because
 * Append and Reset use the algorithm it sets. GetHash returns an empty array until a final append
 * has run.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
    /// <summary>
    /// Implementation of keyed hash (HMAC) algorithms selected by name.
    /// </summary>
    internal sealed class KeyedHashComputer : IHashSource
    {
        private KeyedHashAlgorithm  keyedHashAlgorithm = null;
        private byte[] hashValue = new byte[0];

        /// <summary>
        /// Only the run-together names are accepted, unlike the dashed forms HashComputer allows:
        /// "HMACSHA256" matches, but "HMAC-SHA256" throws. The key goes only to the constructor, so
        /// using another key needs another SelectAlgorithm call.
        /// </summary>
        public void SelectAlgorithm( string digestName, byte[] authenticationKey )
        {
            // Check the case of the string.
            string lower = digestName.ToLower( System.Globalization.CultureInfo.InvariantCulture );

            // Check to see if we know how to create this hash algorithm.
            if ( lower.Equals( "hmacsha1" ) )
            {
                keyedHashAlgorithm = new HmacSha1( authenticationKey );
            }
            else if ( lower.Equals( "hmacmd5" ) )
            {
                keyedHashAlgorithm = new HmacMd5( authenticationKey );
            }
            else if ( lower.Equals( "hmacsha256" ) )
            {
                keyedHashAlgorithm = new HmacSha256( authenticationKey );
            }
            else if ( lower.Equals( "hmacsha224" ) )
            {
                keyedHashAlgorithm = new HmacSha224( authenticationKey );
            }
            else if ( lower.Equals( "hmacsha384" ) )
            {
                keyedHashAlgorithm = new HmacSha384( authenticationKey );
            }
            else if ( lower.Equals( "hmacsha512" ) )
            {
                keyedHashAlgorithm = new HmacSha512( authenticationKey );
            }
            else if ( lower.Equals( "hmacripemd160" ) )
            {
                keyedHashAlgorithm = new HmacRipemd160( authenticationKey );
            }
            else
            {
                // A rejected name leaves the previously selected algorithm in place.
                throw new CryptographicException( "Could not create keyed hash algorithm: \"" + digestName + "\" not supported." );
            }

            // Initialize the algorithm.
            keyedHashAlgorithm.Initialize();
        }

        public void Append( byte[] buffer, int offset, int length, bool final )
        {
            if ( final )
            {
                keyedHashAlgorithm.TransformFinalBlock( buffer, offset, length );
                // The tag is read only after the final transform, and it stays stored until the
                // next final append or Reset.
                hashValue = keyedHashAlgorithm.Hash;
            }
            else
            {
                keyedHashAlgorithm.TransformBlock( buffer, offset, length, null, 0 );
            }
        }

        public void Reset()
        {
            keyedHashAlgorithm.Initialize();
            // After the restart the stored tag is emptied, so GetHash returns an empty array until
            // the next final append.
            hashValue = new byte[ 0 ];
        }

        public byte[] GetHash()
        {
            byte[] value = hashValue;
            return value;
        }
    }
}
