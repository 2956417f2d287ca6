using System;

namespace DataProvider
{
    /// <summary>
    /// Poly1305 message authentication code.
    /// Computes a 128-bit (16 bytes) authenticator from a 256 bit
    /// one-time key made of a 128 bit r value (clamped to 106 effective
    /// key bits) and a 128 bit pad added at the end.
    /// </summary>
    internal sealed class Poly1305Mac
    {
        /// <summary>
        /// All key and accumulator words are little-endian 32-bit limbs.
        /// </summary>
        private uint[] padKey = new uint[ 4 ]; // s
        private uint[] rKey = new uint[ 4 ]; // r
        /// <summary>
        /// The accumulator needs five words because it holds values up to about 2^130; the fifth
        /// word holds the top bits.
        /// </summary>
        private uint[] accumulator = new uint[ 5 ]; // h

        /// <summary>
        /// Counts the bytes held in buffer waiting for a full 16-byte block, always between 0 and
        /// 15 between calls.
        /// </summary>
        private int bufferedCount = 0;

        private byte[] buffer = new byte[ 16 ];
        /// <summary>
        /// Empty until Finish runs.
        /// </summary>
        private byte[] tag = new byte[ 0 ];

        /// <summary>
        /// Constructor for Poly1305 with 16 byte output.
        /// </summary>
        public Poly1305Mac()
        {
            // Initialize this instance.
            Reset();
        }

        /// <summary>
        /// Resets the Poly1305Mac algorithm to its initial state.
        /// </summary>
        public void Reset()
        {
            bufferedCount = 0;

            for ( int i = 0; i < 16; i++ )
            {
                buffer[ i ] = 0;
            }

            for ( int i = 0; i < 4; i++ )
            {
                padKey[ i ] = rKey[ i ] = 0;
            }
            for ( int i = 0; i < 5; i++ )
            {
                accumulator[ i ] = 0;
            }

            tag = new byte[ 0 ];
        }        
        
        /// <summary>
        /// Reset Poly1305Mac: clears any inputs or outputs, 
        /// resets counters and state.
        /// </summary>
        public void ResetState()
        {
            Reset();
        }
        
        /// <summary>
        /// Sets the one-time key.
        /// </summary>
        /// <param name="k">256-bit authentication key.</param>
        /// <returns>Always zero.</returns>
        public int SetKey( byte[] k )
        {
            // The first 16 bytes become r and the next 16 become s. The key must be at least 32
            // bytes or LoadWords reads past its end.
            LoadWords( k, 0, 16, rKey );
            LoadWords( k, 16, 16, padKey );

            // r must be clamped before any block is processed, because the multiply in
            // ProcessBlocks relies on its cleared bits to avoid overflow.
            ClampKey();

            // Initialize the variables.
            int result = 0;

            // Return the result.
            return result;
        }

        /// <summary>
        /// Accumulates data for the message authentication code.
        /// </summary>
        /// <param name="buffer">
        /// The buffer containing the data to place into the message
        /// authentication code block.
        /// </param>
        /// <param name="offset">
        /// The zero-based index of where to start accumulating the data
        /// for the message authentication code.
        /// </param>
        /// <param name="length">
        /// The number of bytes of data to accumulate for the message
        /// authentication code.
        /// </param>
        public void Update( byte[] buffer, int offset, int length )
        {
            // The input is split into whole 16-byte blocks, with any partial tail kept in buffer.
            UpdateBlocks( buffer, offset, length, this );
        }

        /// <summary>
        /// Finalizes the message authentication code calculation.
        /// </summary>
        public void Finish()
        {
            // Finish changes the accumulator, so calling it twice without Reset produces a
            // different tag.
            tag = ComputeTag( this );
        }

        /// <summary>
        /// Gets the current Message Authentication code.
        /// </summary>
        /// <returns>The message authentication code.</returns>
        public byte[] GetTag()
        {
            return tag;
        }
        
        private void UpdateBlocks( byte[] data, int offset, int length, Poly1305Mac ctx )
        {
            // Make sure we are initalized.
            if ( data == null )
            {
                throw new System.ArgumentNullException( "data" );
            }

            // Make sure there is something to process.
            if ( length == 0 )
            {
                // A zero length leaves the partial buffer unchanged.
                return;
            }

            // See if the buffer still holds data...
            if ( ctx.bufferedCount > 0 )
            {
                // Cache the number wanted...
                int newRequired = 16 - ctx.bufferedCount;

                // Copy what we want into the buffer.
                if ( length >= newRequired )
                {
                    // Copy the remainder.
                    System.Array.Copy( data, offset, ctx.buffer, ctx.bufferedCount, newRequired );

                    // Process this block.
                    ProcessBlocks( ctx.buffer, 16, 0, 1, ctx );

                    // Set our offset positions.
                    offset += newRequired;
                    // After the buffered block is completed, the remaining input continues from
                    // the new offset.
                    length -= newRequired;
                }
                else
                {
                    // Copy the remainder.
                    System.Array.Copy( data, offset, ctx.buffer, ctx.bufferedCount, length );

                    // Update our position.
                    ctx.bufferedCount += length;

                    // Return control.
                    return;
                }
            }

            // Condition the buffer and see what is left on the edges.
            int length1 = length % 16;

            // Set the new length to encrypt.
            length -= length1;

            // See if there is anything left to do.
            if ( length >= 16 )
            {
                // Perform the actual operation.
                ProcessBlocks( data, length, offset, 1, ctx );

                // Set the new offset.
                offset += length;
            }

            // Check to see if there are bytes left to cache.
            if ( length1 > 0 )
            {
                // Copy the remaining bytes into the cache.
                System.Array.Copy( data, offset, ctx.buffer, 0, length1 );
            }

            // Update the buffer index.
            ctx.bufferedCount = length1;
        }

        // caller verify ctx is not null!
        private byte[] ComputeTag( Poly1305Mac ctx )
        {
            // Create our mod2_136 buffer.
            uint[] mod = new uint[ 5 ];
            
            uint mask;
            ulong ss;
            int i;

            byte[] result;

            // A final partial block gets a 0x01 byte appended and zero padding. It is processed
            // with a high bit of 0, because the appended byte already marks its length.
            if ( ctx.bufferedCount > 0 )
            {
                ctx.buffer[ ctx.bufferedCount++ ] = 1;

                for ( i = ctx.bufferedCount; i < 16; i++ )
                {
                    ctx.buffer[ i ] = 0;
                }

                ProcessBlocks( ctx.buffer, 16, 0, 0, ctx );
            }

            // Initialize our mod calculations.
            mod[ 0 ] = ( uint )( ss = ( ctx.accumulator[ 0 ] & 4294967295uL ) + 5uL );
            // These lines compute h + 5 with carries. If the result reaches 2^130, h was at least
            // p = 2^130 - 5 and h - p is used instead.
            mod[ 1 ] = ( uint )( ss = ( ctx.accumulator[ 1 ] & 4294967295uL ) + ( ss >> 32 ) );
            mod[ 2 ] = ( uint )( ss = ( ctx.accumulator[ 2 ] & 4294967295uL ) + ( ss >> 32 ) );
            mod[ 3 ] = ( uint )( ss = ( ctx.accumulator[ 3 ] & 4294967295uL ) + ( ss >> 32 ) );
            // The top word keeps its carry without masking; bit 2 of mod[4] then signals that
            // 2^130 was reached.
            mod[ 4 ] = ctx.accumulator[ 4 ] + ( uint )( ss >> 32 );

            // Calculate our shift mods...
            mask = 0 - ( mod[ 4 ] >> 2 );

            // mask is all ones if the reduction applies and zero otherwise, so the choice is made
            // without branching.
            mod[ 0 ] &= mask;
            mod[ 1 ] &= mask;
            mod[ 2 ] &= mask;
            mod[ 3 ] &= mask;

            // Not shift mods...
            mask = ~mask;

            // Keeps either h or h - p in the low four words. Word 4 is dropped because the tag is
            // h + s mod 2^128.
            ctx.accumulator[ 0 ] = ctx.accumulator[ 0 ] & mask | mod[ 0 ];
            ctx.accumulator[ 1 ] = ctx.accumulator[ 1 ] & mask | mod[ 1 ];
            ctx.accumulator[ 2 ] = ctx.accumulator[ 2 ] & mask | mod[ 2 ];
            ctx.accumulator[ 3 ] = ctx.accumulator[ 3 ] & mask | mod[ 3 ];

            // Perform the actual work...
            ctx.accumulator[ 0 ] = ( uint )( ss = ( ctx.accumulator[ 0 ] & 4294967295uL ) + ( ctx.padKey[ 0 ] & 4294967295uL ) );
            // Adds s with carry propagation. The final carry out of word 3 is discarded by the
            // modulo 2^128.
            ctx.accumulator[ 1 ] = ( uint )( ss = ( ctx.accumulator[ 1 ] & 4294967295uL ) + ( ss >> 32 ) + ( ctx.padKey[ 1 ] & 4294967295uL ) );
            ctx.accumulator[ 2 ] = ( uint )( ss = ( ctx.accumulator[ 2 ] & 4294967295uL ) + ( ss >> 32 ) + ( ctx.padKey[ 2 ] & 4294967295uL ) );
            ctx.accumulator[ 3 ] = ( uint )( ss = ( ctx.accumulator[ 3 ] & 4294967295uL ) + ( ss >> 32 ) + ( ctx.padKey[ 3 ] & 4294967295uL ) );

            // Convert back into a byte array.
            ctx.tag = ToBytes( ctx.accumulator );

            // Copy the result over.
            result = ctx.tag;

            // Return the result.
            return result;
        }

        private byte[] ToBytes( uint[] h )
        {
            uint l;
            uint i;

            // Create our temporary buffer.
            byte[] output = new byte[ 16 ];

            l = 0;
            i = 0;

            while ( i < 16 )
            {
                // Writes the four low words little-endian to form the 16-byte tag.
                output[ i++ ] = ( byte )( h[ l ] & 255u );
                output[ i++ ] = ( byte )( ( h[ l ] >> 8 ) & 255u );
                output[ i++ ] = ( byte )( ( h[ l ] >> 16 ) & 255u );
                output[ i++ ] = ( byte )( ( h[ l ] >> 24 ) & 255u );
                l++;
            }

            byte[] results;

            // Return the results...
            results = output;
            return results;
        }
        
        private void LoadWords( byte[] data, int offset, int length, uint[] ctx )
        {
            // Condition the length.
            length += offset;
            
            uint n;
            
            int j;

            // Convert...
            for ( n = 0, j = offset; j < length; n++ )
            {
                // Reads four bytes little-endian per word. length must be a multiple of 4, or the
                // loop reads past the range it was given.
                ctx[ n ] = ( uint )( ( ( data[ j++ ] & 255u ) )
                    | ( ( ( data[ j++ ] << 8 ) & 65280u ) )
                    | ( ( ( data[ j++ ] << 16 ) & 16711680u ) )
                    | ( ( ( data[ j++ ] << 24 ) & 4278190080u ) ) );
            }
        }
        
        /// <summary>
        /// Clamps the r part of the key by masking it.
        /// </summary>
        private void ClampKey()
        {
            // This is the standard Poly1305 clamp. It clears the top four bits of each word and
            // the low two bits of words 1 to 3.
            rKey[ 0 ] &= 0x0fffffff;
            rKey[ 1 ] &= 0x0ffffffc;
            rKey[ 2 ] &= 0x0ffffffc;
            rKey[ 3 ] &= 0x0ffffffc;
        }        
        
        /// <summary>
        /// Hashes (in place) a block within the current array.
        /// </summary>
        /// <param name="data">The array to get the data from.</param>
        /// <param name="bytes">The number of bytes to hash.</param>
        /// <param name="offset">The offset to start hashing at.</param>
        /// <param name="hibit">The high bit for the hash.</param>
        /// <param name="ctx">The context to hash the data in.</param>
        private void ProcessBlocks( byte[] data, int bytes, int offset, uint hibit, Poly1305Mac ctx )
        {
            uint s1;
            uint s2;
            uint s3;

            ulong d0;
            ulong t;
            ulong u;

            // Precomputes 5r/4 for words 1 to 3. Since 2^130 is congruent to 5 mod p, products
            // that wrap past 2^128 fold back in as multiples of 5/4·r.
            s1 = ctx.rKey[ 1 ] + ( ctx.rKey[ 1 ] >> 2 );
            s2 = ctx.rKey[ 2 ] + ( ctx.rKey[ 2 ] >> 2 );
            s3 = ctx.rKey[ 3 ] + ( ctx.rKey[ 3 ] >> 2 );

            while ( bytes >= 16 )
            {
                uint word;

                // Convert the next four bytes into a 32 bit number...
                word = ( uint )( ( ( data[ offset++ ] & 255u ) )
                    | ( ( ( data[ offset++ ] << 8 ) & 65280u ) )
                    | ( ( ( data[ offset++ ] << 16 ) & 16711680u ) )
                    | ( ( ( data[ offset++ ] << 24 ) & 4278190080u ) ) );

                // Mod...
                ctx.accumulator[ 0 ] = ( uint )( d0 = ( ctx.accumulator[ 0 ] & 4294967295uL ) + ( word & 4294967295uL ) );

                word = ( uint )( ( ( data[ offset++ ] & 255u ) )
                    | ( ( ( data[ offset++ ] << 8 ) & 65280u ) )
                    | ( ( ( data[ offset++ ] << 16 ) & 16711680u ) )
                    | ( ( ( data[ offset++ ] << 24 ) & 4278190080u ) ) );

                // Mod...
                ctx.accumulator[ 1 ] = ( uint )( d0 = ( ctx.accumulator[ 1 ] & 4294967295uL ) + ( d0 >> 32 ) + ( word & 4294967295uL ) );
                
                word = ( uint )( ( ( data[ offset++ ] & 255u ) )
                    | ( ( ( data[ offset++ ] << 8 ) & 65280u ) )
                    | ( ( ( data[ offset++ ] << 16 ) & 16711680u ) )
                    | ( ( ( data[ offset++ ] << 24 ) & 4278190080u ) ) );

                // Mod...
                ctx.accumulator[ 2 ] = ( uint )( d0 = ( ctx.accumulator[ 2 ] & 4294967295uL ) + ( d0 >> 32 ) + ( word & 4294967295uL ) );
                
                word = ( uint )( ( ( data[ offset++ ] & 255u ) )
                    | ( ( ( data[ offset++ ] << 8 ) & 65280u ) )
                    | ( ( ( data[ offset++ ] << 16 ) & 16711680u ) )
                    | ( ( ( data[ offset++ ] << 24 ) & 4278190080u ) ) );

                // Mod...
                ctx.accumulator[ 3 ] = ( uint )( d0 = ( ctx.accumulator[ 3 ] & 4294967295uL ) + ( d0 >> 32 ) + ( word & 4294967295uL ) );

                // hibit adds 2^128 to every full block, so blocks that differ only in trailing
                // zero bytes give different values.
                ctx.accumulator[ 4 ] += ( uint )( d0 >> 32 ) + hibit;

                // Hash the values...
                d0 = ( ctx.accumulator[ 0 ] & 4294967295uL ) * ctx.rKey[ 0 ]
                    + ( ctx.accumulator[ 1 ] & 4294967295uL ) * s3
                    + ( ctx.accumulator[ 2 ] & 4294967295uL ) * s2
                    + ( ctx.accumulator[ 3 ] & 4294967295uL ) * s1;
                t = ( ctx.accumulator[ 0 ] & 4294967295uL ) * ctx.rKey[ 1 ]
                    + ( ctx.accumulator[ 1 ] & 4294967295uL ) * ctx.rKey[ 0 ]
                    + ( ctx.accumulator[ 2 ] & 4294967295uL ) * s3
                    + ( ctx.accumulator[ 3 ] & 4294967295uL ) * s2
                    + ( ulong )ctx.accumulator[ 4 ] * s1;
                u = ( ctx.accumulator[ 0 ] & 4294967295uL ) * ctx.rKey[ 2 ]
                    + ( ctx.accumulator[ 1 ] & 4294967295uL ) * ctx.rKey[ 1 ]
                    + ( ctx.accumulator[ 2 ] & 4294967295uL ) * ctx.rKey[ 0 ]
                    + ( ctx.accumulator[ 3 ] & 4294967295uL ) * s3
                    + ( ulong )ctx.accumulator[ 4 ] * s2;

                ulong uu = ( ctx.accumulator[ 0 ] & 4294967295uL ) * ctx.rKey[ 3 ]
                    + ( ctx.accumulator[ 1 ] & 4294967295uL ) * ctx.rKey[ 2 ]
                    + ( ctx.accumulator[ 2 ] & 4294967295uL ) * ctx.rKey[ 1 ]
                    + ( ctx.accumulator[ 3 ] & 4294967295uL ) * ctx.rKey[ 0 ]
                    + ( ulong )ctx.accumulator[ 4 ] * s3;
                // The top limb times r[0] stays small because r[0] is clamped and h[4] is only a
                // few bits.
                ctx.accumulator[ 4 ] *= ctx.rKey[ 0 ];

                // Set the numbers into our context...
                ctx.accumulator[ 0 ] = ( uint )d0;
                ctx.accumulator[ 1 ] = ( uint )( t = t + ( d0 >> 32 ) );
                ctx.accumulator[ 2 ] = ( uint )( u = u + ( t >> 32 ) );
                ctx.accumulator[ 3 ] = ( uint )( uu = uu + ( u >> 32 ) );
                ctx.accumulator[ 4 ] += ( uint )( uu >> 32 );

                // Mod...
                uint carry = ( ctx.accumulator[ 4 ] >> 2 ) + ( uint )( ctx.accumulator[ 4 ] & 18446744073709551612uL );

                ctx.accumulator[ 4 ] &= 3;
                ctx.accumulator[ 0 ] += carry;
                
                // Branch-free detection of the carry out of the addition; the shift by 31 pulls
                // the carry bit into position.
                carry = ( ctx.accumulator[ 0 ] ^ ( ctx.accumulator[ 0 ] ^ carry | ctx.accumulator[ 0 ] - carry ^ carry ) ) >> 31;
                ctx.accumulator[ 1 ] += carry;
                
                carry = ( ctx.accumulator[ 1 ] ^ ( ctx.accumulator[ 1 ] ^ carry | ctx.accumulator[ 1 ] - carry ^ carry ) ) >> 31;
                ctx.accumulator[ 2 ] += carry;
                
                carry = ( ctx.accumulator[ 2 ] ^ ( ctx.accumulator[ 2 ] ^ carry | ctx.accumulator[ 2 ] - carry ^ carry ) ) >> 31;
                ctx.accumulator[ 3 ] += carry;
                
                carry = ( ctx.accumulator[ 3 ] ^ ( ctx.accumulator[ 3 ] ^ carry | ctx.accumulator[ 3 ] - carry ^ carry ) ) >> 31;
                ctx.accumulator[ 4 ] += carry;

                // Condition for the next pass.
                bytes -= 16;
            }
        }
    }
}
