/*
 * Builds a HashAlgorithm from a case-insensitive name, feeds it data in pieces, and keeps the
 * digest produced by the last piece. SetHashAlgorithm must run first, because AppendData,
 * ResetHash and CloneHash all use the field it sets and would hit a null reference otherwise. The
 * digest is read through GetHashValue, which stays empty until a final append. ResetHash restarts
 * both the algorithm and that stored value.
 */
using System;
using System.Security.Cryptography;

namespace DataProvider
{
    /// <summary>
    /// Implementation of hash (digest) algorithms selected by name.
    /// </summary>
    internal sealed class HashComputer : IHashState
    {
        /// <summary>
        /// Null until SetHashAlgorithm picks an algorithm. Each later call replaces it with a new
        /// instance rather than resetting the old one.
        /// </summary>
        private HashAlgorithm  hashAlgorithm = null;
        /// <summary>
        /// Holds the last finished digest. An empty array means no final append has run since
        /// creation or the last reset.
        /// </summary>
        private byte[] hashValue = new byte[0];

        public void SetHashAlgorithm( string digestName )
        {
            // Check the case of the string.
            string lower = digestName.ToLower( System.Globalization.CultureInfo.InvariantCulture );

            // Check to see if we know how to create this hash algorithm.
            if ( lower.Equals( "sha1" ) || lower.Equals( "sha-1" ) )
            {
                // Both spellings of each name are accepted. For example, "SHA-1" lowers to "sha-1"
                // and matches here. A null name throws from ToLower before any branch is reached.
                hashAlgorithm = new Sha1();
            }
            else if ( lower.Equals( "md2" ) )
            {
                hashAlgorithm = new Md2();
            }
            else if ( lower.Equals( "md4" ) )
            {
                hashAlgorithm = new Md4();
            }
            else if ( lower.Equals( "md5" ) )
            {
                hashAlgorithm = new Md5();
            }
            else if ( lower.Equals( "md5sha1" ) )
            {
                hashAlgorithm = new Md5Sha1();
            }
            else if ( lower.Equals( "sha224" ) || lower.Equals( "sha-224" ) )
            {
                hashAlgorithm = new Sha224();
            }
            else if ( lower.Equals( "sha256" ) || lower.Equals( "sha-256" ) )
            {
                hashAlgorithm = new Sha256();
            }
            else if ( lower.Equals( "sha384" ) || lower.Equals( "sha-384" ) )
            {
                hashAlgorithm = new Sha384();
            }
            else if ( lower.Equals( "sha512" ) || lower.Equals( "sha-512" ) )
            {
                hashAlgorithm = new Sha512();
            }
            else if ( lower.Equals( "sha512/224" ) || lower.Equals( "sha-512/224" ) )
            {
                hashAlgorithm = new Sha512_224();
            }
            else if ( lower.Equals( "sha512/256" ) || lower.Equals( "sha-512/256" ) )
            {
                hashAlgorithm = new Sha512_256();
            }
            else if ( lower.Equals( "ripemd160" ) || lower.Equals( "ripemd-160" ) || lower.Equals( "md160" ) )
            {
                hashAlgorithm = new RipeMd160();
            }
            else if ( lower.Equals( "sha3_224" ) || lower.Equals( "sha3-224" ) )
            {
                hashAlgorithm = new Sha3_224();
            }
            else if ( lower.Equals( "sha3_256" ) || lower.Equals( "sha3-256" ) )
            {
                hashAlgorithm = new Sha3_256();
            }
            else if ( lower.Equals( "sha3_384" ) || lower.Equals( "sha3-384" ) )
            {
                hashAlgorithm = new Sha3_384();
            }
            else if ( lower.Equals( "sha3_512" ) || lower.Equals( "sha3-512" ) )
            {
                hashAlgorithm = new Sha3_512();
            }
            else if ( lower.Equals( "keccak224" ) )
            {
                // The keccak names build the same classes as the sha3 names and differ only by the
                // call to Y(true) made right after.
                hashAlgorithm = new Sha3_224();
                ( ( Sha3_224 )hashAlgorithm ).Y( true );
            }
            else if ( lower.Equals( "keccak256" ) )
            {
                hashAlgorithm = new Sha3_256();
                ( ( Sha3_256 )hashAlgorithm ).Y( true );
            }
            else if ( lower.Equals( "keccak384" ) )
            {
                hashAlgorithm = new Sha3_384();
                ( ( Sha3_384 )hashAlgorithm ).Y( true );
            }
            else if ( lower.Equals( "keccak512" ) )
            {
                hashAlgorithm = new Sha3_512();
                ( ( Sha3_512 )hashAlgorithm ).Y( true );
            }
            else if ( lower.Equals( "shake256" ) )
            {
                hashAlgorithm = new Shake256();
            }
            else if ( lower.Equals( "shake128" ) )
            {
                hashAlgorithm = new Shake128();
            }
            else if ( lower.Equals( "blake2b" ) )
            {
                hashAlgorithm = new Blake2b();
            }
            else
            {
                // An unknown name throws before any assignment, so the algorithm chosen by an
                // earlier call stays in place.
                throw new CryptographicException( "Could not create hash algorithm: \"" + digestName + "\" not supported." );
            }

            // Initialize the algorithm.
            hashAlgorithm.Initialize();
        }

        public void AppendData( byte[] buffer, int offset, int length, bool final )
        {
            if ( final )
            {
                // Hash is read only after the final transform, because the property has no value
                // until the hash is finished.
                hashAlgorithm.TransformFinalBlock( buffer, offset, length );
                hashValue = hashAlgorithm.Hash;
            }
            else
            {
                // A null output buffer means the input is only hashed, not copied anywhere.
                // hashValue keeps its previous contents until the final call.
                hashAlgorithm.TransformBlock( buffer, offset, length, null, 0 );
            }
        }

        public void ResetHash()
        {
            hashAlgorithm.Initialize();
            // Clearing the stored digest keeps GetHashValue from returning a value computed before
            // the reset.
            hashValue = new byte[ 0 ];
        }

        public byte[] GetHashValue()
        {
            // The stored array is returned as is, so a caller who changes it also changes what
            // later calls return.
            byte[] value = hashValue;
            return value;
        }

        public IHashState CloneHash()
        {
            // The clone gets a copied algorithm, but its hashValue starts empty whatever this
            // instance holds.
            HashComputer clone = new HashComputer();

            // Clone based on the type of algorithm.
            try
            {
                // Only these five algorithm types can be cloned. An algorithm that is none of them
                // reaches the throw below.
                if ( hashAlgorithm is Md5 )
                {
                    clone.hashAlgorithm = ( HashAlgorithm )( ( Md5 )hashAlgorithm ).d();
                }
                else if ( hashAlgorithm is Sha1 )
                {
                    clone.hashAlgorithm = ( HashAlgorithm )( ( Sha1 )hashAlgorithm ).A();
                }
                else if ( hashAlgorithm is Sha256 )
                {
                    clone.hashAlgorithm = ( HashAlgorithm )( ( Sha256 )hashAlgorithm ).buD();
                }
                else if ( hashAlgorithm is Sha512 )
                {
                    clone.hashAlgorithm = ( HashAlgorithm )( ( Sha512 )hashAlgorithm ).buR();
                }
                else if ( hashAlgorithm is RipeMd160 )
                {
                    clone.hashAlgorithm = ( HashAlgorithm )( ( RipeMd160 )hashAlgorithm ).j();
                }
                else
                {
                    throw new ArchiveException( "Cannot create hash algorithm." );
                }
            }
            catch( Exception e )
            {
                // Every failure, including the ArchiveException thrown just above, is rethrown
                // wrapped in a new ArchiveException.
                throw new ArchiveException( e );
            }
            
            return clone;
        }
    }
}
