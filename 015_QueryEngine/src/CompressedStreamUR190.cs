/*
 * Provides bit-level input, a circular output window, a PPMd chunk decoder, a hash-chain Deflate
 * compressor, Huffman code construction and thin symmetric-encryption helpers. BitReader serves
 * bits least significant first and also serves raw bytes; SlidingWindow takes match copies or
 * stored bytes pulled from a BitReader and hands them out oldest first. PpmdDecoder reads its
 * model header from its BitReader field and then decodes. DeflateCompressor searches for matches
 * in its byte array and passes literals and (length, distance) pairs to a BlockEncoder.
 * HuffmanEncoder turns symbol frequencies into length-limited canonical codes, and
 * LengthCodeEncoder run-length codes those lengths for output.
 */
using System;
using System.Security.Cryptography;
using System.IO;
namespace QueryEngine
{
/// <summary>
/// Bits are consumed from the bottom of bitBuffer, and each new byte is ORed in above the bits
/// already held. Input is pulled two bytes at a time, so SetInput and ReadBytes keep the number of
/// bytes left in buffer even.
/// </summary>
internal sealed class BitReader {
	private byte[] buffer;
	public int PeekBits(int count) {
		if ( bitCount < count ) {
			// Returns -1 without consuming anything when no bytes remain; ReadBits and TryReadBits
			// test for -1 before skipping.
			if ( position == end ) {
				return -1;
			}
			// With one byte left, it is taken only if it supplies enough bits; otherwise -1 is
			// returned and nothing is consumed.
			if ( position == end - 1 ) {
				if ( bitCount + 8 < count ) {
					return -1;
				}
				bitBuffer |= (buffer[ position++ ] & 255) << bitCount;
				bitCount += 8;
			}
			else {
				// The two bytes are joined low byte first: bytes 1 then 2 give 1 | 2 << 8 = 513,
				// placed above the bitCount bits already held.
				bitBuffer |= ((buffer[ position++ ] & 255) | (buffer[ position++ ] & 255) << 8) << bitCount;
				bitCount += 16;
			}
		}
		// Masks the low count bits without removing them; for count 3 the mask is 7. SkipBits does
		// the removal.
		return bitBuffer & (1 << count) - 1;
	}
	/// <summary>
	/// Performs no checks, so count must not exceed the bits already held, as after a successful
	/// PeekBits.
	/// </summary>
	public void SkipBits(int count) {
		bitBuffer >>= count;
		bitCount -= count;
	}
	public int ReadBits(int count) {
		int bits = this.PeekBits( count );
		if ( bits != -1 ) {
			this.SkipBits( count );
		}
		return bits;
	}
	public int TryReadBits(int count) {
		int bits = this.PeekBits( count );
		if ( bits != -1 ) {
			this.SkipBits( count );
		}
		return bits;
	}
	public int GetBitCount() {
		return bitCount;
	}
	public int GetRemainingBytes() {
		// Adds the whole bytes still held in bitBuffer: 10 unread bytes plus 19 held bits gives 10
		// + 2 = 12.
		return end - position + (bitCount >> 3);
	}
	public void AlignToByte() {
		// Drops the bits of a partial byte. With bitCount 13, 5 bits are shifted out; masking with
		// 65528 clears the low three bits and leaves 8.
		bitBuffer >>= bitCount & 7;
		bitCount &= 65528;
	}
	public bool IsAtEnd() {
		return position == end;
	}
	/// <summary>
	/// First drains held bits into output one byte at a time, then copies straight from buffer. The
	/// return value can be smaller than length when input runs short.
	/// </summary>
	public int ReadBytes(byte[] output, int offset, int length) {
		int copied = 0;
		while ( bitCount > 0 && length > 0 ) {
			output[ offset++ ] = (byte) bitBuffer;
			bitBuffer >>= 8;
			bitCount -= 8;
			length--;
			copied++;
		}
		if ( length == 0 ) {
			return copied;
		}
		int available = end - position;
		if ( length > available ) {
			length = available;
		}
		Clock.p( this.buffer, position, output, offset, length );
		position += length;
		// When the bytes left after the copy are odd in number, one is moved into bitBuffer so
		// PeekBits' two-byte reads keep working.
		if ( (position - end & 1) != 0 ) {
			bitBuffer = buffer[ position++ ] & 255;
			bitCount = 8;
		}
		return copied + length;
	}
	private int position = 0;
	private int end = 0;
	private int bitBuffer = 0;
	private int bitCount = 0;
	public BitReader() {
	}
	/// <summary>
	/// Unread bytes from the previous buffer are kept. A new array holds them followed by the new
	/// input, so 3 leftover bytes plus 10 new ones give a 13-byte input.
	/// </summary>
	public void SetInput(byte[] input, int offset, int length) {
		if ( position < end ) {
			byte[] merged = new byte[g_Length( length )];
			Clock.p( this.buffer, position, merged, 0, end - position );
			Clock.p( input, offset, merged, end - position, length );
			offset = 0;
			length = merged.Length;
			input = merged;
		}
		int stop = offset + length;
		// Checked after any merge. A range outside input throws CryptoException 199.
		if ( !( offset >= 0 && stop <= input.Length && offset <= stop ) ) {
			throw new CryptoException( 199, "Argument out of range" );
		}
		// An odd byte count moves the first byte into bitBuffer, leaving an even count in buffer.
		if ( (length & 1) != 0 ) {
			bitBuffer |= (input[ offset++ ] & 255) << bitCount;
			bitCount += 8;
		}
		this.buffer = input;
		position = offset;
		end = stop;
	}
	private int g_Length(int length) {
		return length + end - position;
	}
}
/// <summary>
/// Registers itself with host through host.M during construction.
/// </summary>
internal sealed class ReaderRunner : ReaderBase {
	public ReaderRunner(ByteStreamBase source, CodecHost host, int first, int second, bool flag) : base( source, host, first, second, flag ) {
		host.M( this );
	}
	/// <summary>
	/// Only IOException is swallowed; every other exception from L propagates.
	/// </summary>
	public void RunIgnoringIoErrors() {
		try {
			L();
		}
		catch ( IOException ) {
		}
	}
}
/// <summary>
/// Circular byte buffer. Positions wrap through mask = size - 1, which is only correct when size is
/// a power of two. filled counts bytes written and not yet taken by CopyOut.
/// </summary>
internal sealed class SlidingWindow {
	private int size = 0;
	private int mask = 0;
	private byte[] window = null;
	private int filled = 0;
	private int writePos = 0;
	public SlidingWindow(int windowSize) {
		size = windowSize;
		mask = windowSize - 1;
		window = new byte[ windowSize ];
	}
	public void WriteByte(int value) {
		filled++;
		window[ writePos++ ] = (byte) value;
		writePos &= mask;
	}
	private void CopyWrapped(int from, int length, int distance) {
		for ( int i = 0; i < length; i++ ) {
			window[ writePos++ ] = window[ from++ ];
			writePos &= mask;
			from &= mask;
		}
	}
	/// <summary>
	/// Copies length bytes starting distance bytes behind writePos. With writePos 100 and distance
	/// 4, copying starts at 96.
	/// </summary>
	public void CopyMatch(int length, int distance) {
		filled += length;
		int from = writePos - distance & mask;
		int limit = size - length;
		// Fast path, used when neither the source nor the destination run reaches the array end,
		// so no index needs wrapping.
		if ( from <= limit && writePos < limit ) {
			// Without overlap one block copy is enough. With overlap the copy goes byte by byte so
			// freshly written bytes are repeated: distance 1 and length 5 repeat the last byte
			// five times.
			if ( length <= distance ) {
				Clock.p( window, from, window, writePos, length );
				writePos += length;
			}
			else {
				for ( int i = 0; i < length; i++ ) {
					window[ writePos++ ] = window[ from + i ];
				}
			}
		}
		else {
			// Near the array end, CopyWrapped masks both indices after every byte.
			CopyWrapped( from, length, distance );
		}
	}
	/// <summary>
	/// Reads stored bytes from the reader straight into the window, capped by free space and by the
	/// reader's remaining bytes. A copy crossing the array end is split, and the second part is
	/// read only if the first part was filled completely.
	/// </summary>
	public int FillFrom(BitReader input, int length) {
		if ( size - filled < length ) {
			length = size - filled;
		}
		if ( input.GetRemainingBytes() < length ) {
			length = input.GetRemainingBytes();
		}
		int tail = size - writePos;
		int copied;
		if ( length > tail ) {
			copied = input.ReadBytes( window, writePos, tail );
			if ( copied == tail ) {
				copied += input.ReadBytes( window, 0, length - tail );
			}
		}
		else {
			copied = input.ReadBytes( window, writePos, length );
		}
		writePos = writePos + copied & mask;
		filled += copied;
		return copied;
	}
	public int GetFreeSpace() {
		return size - filled;
	}
	public int GetAvailableCount() {
		return filled;
	}
	/// <summary>
	/// Hands out the oldest unread bytes first. The unread run starts at writePos - filled, and
	/// copyEnd is where the requested part ends; a length above filled is cut to filled.
	/// </summary>
	public int CopyOut(byte[] output, int offset, int length) {
		int copyEnd = writePos;
		if ( length > filled ) {
			length = filled;
		}
		else {
			copyEnd = writePos - filled + length & mask;
		}
		int count = length;
		int wrapped = length - copyEnd;
		// A range that wraps is copied in two parts. With size 16, writePos 2, filled 5 and length
		// 5, copyEnd is 2 and wrapped is 3, so window[13..15] is copied before window[0..1].
		if ( wrapped > 0 ) {
			Clock.p( window, size - wrapped, output, offset, wrapped );
			offset += wrapped;
			length = copyEnd;
		}
		Clock.p( window, copyEnd - length, output, offset, length );
		filled -= count;
		if ( filled < 0 ) {
			throw new CryptoException( 199, "window not filled" );
		}
		return count;
	}
}
/// <summary>
/// The value in O selects the step. 0 reads the header and builds the model, then becomes 1. 1
/// decodes. 14 is set by ResetState. 7 returns false.
/// </summary>
internal sealed class PpmdDecoder : StreamDecoderBase {
	private PpmdModel model;
	private long memorySize = 0L;
	public PpmdDecoder(long memory) {
		memorySize = memory;
	}
	protected internal override bool DecodeChunk() {
		try {
			switch (O) {
			case 0:
				// The low four bits plus one give the order, and the next eight bits plus one give
				// the allocation. Header 53 gives order 6 and allocation 4; a low nibble of 0
				// gives order 1, which is rejected.
				int header = this.l.ReadBits( 16 );
				if ( header == -1 ) {
					throw new CryptoException( 130, "Out of input." );
				}
				int order = (header & 15) + 1;
				int allocation = (header >> 4 & 255) + 1;
				if ( !( order >= 2 && order <= 16 ) ) {
					throw new CryptoException( 101, "Bad model order." );
				}
				if ( !( allocation >= 1 && allocation <= 256 ) ) {
					throw new CryptoException( 101, "Bad allocation size." );
				}
				model = new PpmdModel( order, allocation );
				// memorySize minus 2 is passed to model.S; a false result ends with error 153.
				if ( !model.S( memorySize - 2L ) ) {
					throw new CryptoException( 153, "Memory allocation for PPMd failed!" );
				}
				O = 1;
				break;
			case 1:
				break;
			case 14:
				model.t( 0 ); model.C( this.l, I ); O = 7;
				return true;
			case 7:
				return false;
			default: throw new CryptoException( 199, "End of case statement!" );
			}
			// A result of 1 from model.C moves to state 7 and returns true; any other result
			// returns false.
			int result = model.C( this.l, I );
			if ( result == 1 ) {
				O = 7;
				return true;
			}
			return false;
		}
		catch ( CryptoException ex ) {
			// Running out of input (code 130) gives false instead of an exception; other
			// CryptoExceptions are rethrown.
			if ( ex.W() == 130 ) {
				return false;
			}
			throw ex;
		}
		catch ( Exception ) {
			// Any other exception is replaced by a CryptoException 101, and the original is not
			// kept.
			throw new CryptoException( 101, "Error decoding compressed data." );
		}
	}
	public override void ResetState() {
		O = 14;
	}
}
internal sealed class IntParser {
	public static int ParseInt(string text) {
		// int.Parse uses the current culture. It throws FormatException for malformed text,
		// OverflowException for out-of-range text and ArgumentNullException for null.
		int value = int.Parse( text );
		return value;
	}
}
internal sealed class Rc2Encryption {
	/// <summary>
	/// Refuses to run when CryptoSettings.d is set. Otherwise it encrypts all of data in one
	/// TransformFinalBlock call. PKCS7 padding always adds at least one byte, so with RC2's 8-byte
	/// block, 10 input bytes become 16 and 16 become 24.
	/// </summary>
	public static byte[] EncryptRc2(byte[] data, byte[] key, byte[] iv, int keySize) {
		if ( CryptoSettings.d ) {
			throw new CryptographicException( "Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode." );
		}
		Rc2Algorithm algorithm = new Rc2Algorithm();
		algorithm.KeySize = keySize;
		algorithm.Padding = PaddingMode.PKCS7;
		ICryptoTransform encryptor = algorithm.CreateEncryptor( key, iv );
		byte[] result = encryptor.TransformFinalBlock( data, 0, data.Length );
		return result;
	}
}
internal sealed class Rc4Unsupported {
	/// <summary>
	/// Both methods throw unconditionally and return nothing.
	/// </summary>
	public static byte[] EncryptRc4(byte[] data, byte[] key) {
		throw new Exception( "RC4 is not supported unless UseCryptoAPI is true." );
	}
	public static byte[] DecryptRc4(byte[] data, byte[] key) {
		throw new Exception( "RC4 is not supported unless UseCryptoAPI is true." );
	}
}
internal sealed class TripleDesEncryption {
	/// <summary>
	/// The algorithm comes from ByteFormat.o("3des"), and the IV is copied into a new array before
	/// CreateEncryptor. All of data is encrypted with PKCS7 padding in one final-block call.
	/// </summary>
	public static byte[] EncryptTripleDes(byte[] data, byte[] key, byte[] iv) {
		ICryptoTransform encryptor = null;
		SymmetricAlgorithm algorithm = ByteFormat.o( "3des" );
		algorithm.Padding = PaddingMode.PKCS7;
		byte[] ivCopy = new byte[ iv.Length ];
		Array.Copy( iv, 0, ivCopy, 0, iv.Length );
		encryptor = algorithm.CreateEncryptor( key, ivCopy );
		byte[] result = encryptor.TransformFinalBlock( data, 0, data.Length );
		return result;
	}
}
/// <summary>
/// Matches are found through hash chains over 3-byte prefixes. hashHead maps a 14-bit hash to the
/// newest position with that hash, and hashPrev links each position to the previous one with the
/// same hash. -1, read as 65535 through &amp; 65535, marks an empty slot.
/// </summary>
internal sealed class DeflateCompressor : CompressorBase {
	internal BlockEncoder blockEncoder;
	internal int matchLength;
	internal short[] hashHead;
	internal short[] hashPrev;
	internal int bestLength;
	internal int bestDistance;
	/// <summary>
	/// Clamps level to 1..6 and picks a chain budget: 0 is treated as 1 and gives 6, while 9 is
	/// treated as 6 and gives 1000.
	/// </summary>
	public void SetCompressionLevel(int level) {
		if ( level < 1 ) {
			level = 1;
		}
		if ( level > 6 ) {
			level = 6;
		}
		this.maxChainLength = chainLengths[ level - 1 ];
	}
	private int HashOf(int first, int second, int third) {
		// Bytes 1, 2 and 3 hash to 64 ^ 16 ^ 3 = 83; the mask 16383 keeps the result below
		// WindowSize.
		return (first << 6 ^ second << 3 ^ third) & 16383;
	}
	private void InsertHash(int first, int second, int third, int index) {
		int hash = (first << 6 ^ second << 3 ^ third) & 16383;
		short previous = hashHead[ hash ];
		hashHead[ hash ] = (short) index;
		hashPrev[ index ] = previous;
	}
	/// <summary>
	/// Called after the byte array has been moved down by shift, so stored positions are rebased.
	/// Positions below shift become -1 and the others drop by shift.
	/// </summary>
	private void SlideHashTables(int shift) {
		for ( int i = 0; i < WindowSize; i++ ) {
			int head = hashHead[ i ] & 65535;
			if ( head != 65535 ) {
				if ( head >= shift ) {
					hashHead[ i ] -= (short) shift;
				}
				else {
					hashHead[ i ] = - 1;
				}
			}
		}
		// Chain links are moved down with the bytes, so hashPrev[i - shift] receives the rebased
		// link of position i.
		for ( int i = shift; i < this.U; i++ ) {
			int previous = hashPrev[ i ] & 65535;
			if ( previous != 65535 && previous >= shift ) {
				hashPrev[ i - shift ] = (short) (previous - shift);
			}
			else {
				hashPrev[ i - shift ] = - 1;
			}
		}
	}
	private int[] chainLengths = new int[ 6 ];
	internal int maxChainLength = 80;
	public DeflateCompressor() {
		chainLengths[ 0 ] = 6;
		chainLengths[ 1 ] = 20;
		chainLengths[ 2 ] = 45;
		chainLengths[ 3 ] = 80;
		chainLengths[ 4 ] = 200;
		chainLengths[ 5 ] = 1000;
		blockEncoder = new BlockEncoder();
		this.h = new BitOutput();
		a = 0;
		R = 0L;
		base.r = new byte[ 65535 ];
		this.U = 0;
		t = 0;
		hashHead = new short[ WindowSize ];
		for ( int i = 0; i < WindowSize; i++ ) {
			hashHead[ i ] = - 1;
		}
		hashPrev = new short[ 65535 ];
		for ( int i = 0; i < 65535; i++ ) {
			hashPrev[ i ] = - 1;
		}
		this.Reset();
	}
	public override void Reset() {
		base.Reset();
		blockEncoder.t();
		for ( int i = 0; i < WindowSize; i++ ) {
			hashHead[ i ] = - 1;
		}
		for ( int i = 0; i < 65535; i++ ) {
			hashPrev[ i ] = - 1;
		}
	}
	/// <summary>
	/// Walks the chain from the newest candidate. It stops at an empty link, at a candidate more
	/// than 32768 bytes behind, or when the budget runs out. Checking the byte at offset bestLength
	/// first skips candidates that cannot beat the current best.
	/// </summary>
	private void FindLongestMatch(int hash, int lookahead) {
		int chain = this.maxChainLength;
		int candidate = hashHead[ hash ] & 65535;
		int current = this.U + lookahead;
		while ( candidate != 65535 && candidate >= current - 32768 && chain-- > 0 ) {
			if ( base.r[ candidate + bestLength ] == base.r[ current + bestLength ] ) {
				int length = 0;
				while ( length < matchLength && base.r[ candidate + length ] == base.r[ current + length ] ) {
					length++;
				}
				if ( length > bestLength ) {
					bestLength = length;
					bestDistance = candidate;
					if ( length == matchLength ) {
						return;
					}
				}
			}
			// The budget is also counted down here. When it reaches zero, the candidate's link is
			// set to -1 before returning, so later walks stop there.
			if ( --chain == 0 ) {
				hashPrev[ candidate ] = - 1;
				return;
			}
			candidate = hashPrev[ candidate ] & 65535;
		}
	}
	private bool DeflateLazy(bool moreInput) {
		bool flushed = false;
		// Keeps 259 bytes ahead of this.U in the loop, so 258-byte matches and the three-byte hash
		// reads stay inside filled data.
		int limit = t - 257 - 2;
		matchLength = 258;
		while ( this.U < limit ) {
			int hash = HashOf( base.r[ this.U ], base.r[ this.U + 1 ], base.r[ this.U + 2 ] );
			bestLength = 0;
			if ( hashHead[ hash ] != - 1 ) {
				FindLongestMatch( hash, 0 );
			}
			// Lazy matching: if the match at the next position is longer, the current byte goes
			// out as a literal and the longer match is used. A 4-byte match followed by a 6-byte
			// one gives a literal and then the 6-byte match.
			if ( bestLength > 2 ) {
				int firstLength = bestLength;
				hash = HashOf( base.r[ this.U + 1 ], base.r[ this.U + 2 ], base.r[ this.U + 3 ] );
				if ( hashHead[ hash ] != - 1 ) {
					FindLongestMatch( hash, 1 );
					if ( firstLength < bestLength ) {
						InsertHash( base.r[ this.U ], base.r[ this.U + 1 ], base.r[ this.U + 2 ], this.U );
						flushed = blockEncoder.U( base.r[ this.U++ ] & 255 );
						if ( flushed ) {
							return true;
						}
					}
				}
				InsertHash( base.r[ this.U ], base.r[ this.U + 1 ], base.r[ this.U + 2 ], this.U );
				flushed = blockEncoder.t( bestLength, this.U - bestDistance );
				int matchEnd = this.U + bestLength;
				this.U++;
				if ( flushed ) {
					this.U = matchEnd;
					return true;
				}
				// Every position covered by the match is added to the chains so later searches can
				// find it.
				while ( this.U < matchEnd ) {
					int slot = (base.r[ this.U ] << 6 ^ base.r[ this.U + 1 ] << 3 ^ base.r[ this.U + 2 ]) & 16383;
					int previous = hashHead[ slot ];
					hashHead[ slot ] = (short) this.U;
					hashPrev[ this.U ] = (short) previous;
					this.U++;
				}
			}
			else {
				int slot = (base.r[ this.U ] << 6 ^ base.r[ this.U + 1 ] << 3 ^ base.r[ this.U + 2 ]) & 16383;
				int previous = hashHead[ slot ];
				hashHead[ slot ] = (short) this.U;
				hashPrev[ this.U ] = (short) previous;
				flushed = blockEncoder.U( base.r[ this.U++ ] & 255 );
			}
			if ( flushed ) {
				return true;
			}
		}
		// With moreInput the lookahead is kept for the next call; otherwise DeflateTail finishes
		// to the end.
		if ( moreInput ) {
			return false;
		}
		DeflateTail();
		return true;
	}
	private void DeflateTail() {
		bool flushed;
		// Match lengths are capped at the bytes left. The last two bytes are sent as literals
		// because no 3-byte hash fits there.
		while ( this.U < t - 2 ) {
			int hash = HashOf( base.r[ this.U ], base.r[ this.U + 1 ], base.r[ this.U + 2 ] );
			bestLength = 0;
			if ( hashHead[ hash ] != - 1 ) {
				matchLength = t - this.U < 258 ? t - this.U : 258;
				FindLongestMatch( hash, 0 );
			}
			InsertHash( base.r[ this.U ], base.r[ this.U + 1 ], base.r[ this.U + 2 ], this.U );
			if ( bestLength >= 3 ) {
				flushed = blockEncoder.t( bestLength, this.U - bestDistance );
				int matchEnd = this.U + bestLength;
				this.U++;
				while ( this.U < matchEnd ) {
					if ( this.U < t - 2 ) {
						InsertHash( base.r[ this.U ], base.r[ this.U + 1 ], base.r[ this.U + 2 ], this.U );
					}
					this.U++;
				}
			}
			else {
				flushed = blockEncoder.U( base.r[ this.U++ ] & 255 );
			}
			if ( flushed ) {
				return;
			}
		}
		while ( this.U < t ) {
			flushed = blockEncoder.U( base.r[ this.U++ ] & 255 );
			if ( flushed ) {
				return;
			}
		}
	}
	private void FillWindow() {
		// Before the array would overflow 65535 bytes, data is moved down so that 32768 bytes stay
		// behind this.U, the same distance FindLongestMatch accepts. With this.U at 40000 the
		// shift is 7232.
		if ( t + C - base.b >= 65535 ) {
			int shift = this.U - 32768;
			Clock.p( base.r, shift, base.r, 0, t - shift );
			SlideHashTables( shift );
			this.U -= shift;
			t -= shift;
		}
		int count = Math.Min( 65535 - t, C - base.b );
		Clock.p( eop, base.b, base.r, t, count );
		t += count;
		base.b += count;
	}
	/// <summary>
	/// Each call fills from pending input, compresses while 257 bytes of lookahead remain and, when
	/// a is 1 or 3, finishes the remaining bytes. Whenever a blockEncoder call returns true, the
	/// block is written to h, the encoder is reset, and output is produced through n.
	/// </summary>
	public override int CompressBuffer(byte[] buffer, int offset, int length) {
		if ( !this.h.e() ) {
			return n( buffer, offset, length );
		}
		if ( base.b < C ) {
			FillWindow();
		}
		if ( this.U + 257 <= t ) {
			if ( DeflateLazy( true ) ) {
				blockEncoder.o( this.h, false );
				blockEncoder.t();
				return n( buffer, offset, length );
			}
		}
		if ( a == 1 || a == 3 ) {
			DeflateLazy( false );
			if ( this.U != t ) {
				blockEncoder.o( this.h, false );
				blockEncoder.t();
				return n( buffer, offset, length );
			}
			blockEncoder.o( this.h, a == 1 );
			blockEncoder.t();
			if ( a == 1 ) {
				this.h.S();
			}
			// Ends a step: a becomes 2 after 1 and 0 after 3.
			a = a == 1 ? 2 : 0;
			return n( buffer, offset, length );
		}
		if ( a == 2 ) {
			return n( buffer, offset, length );
		}
		return 0;
	}
	public static int WindowSize = 16384;
}
/// <summary>
/// A leaf holds a symbol and no children. An inner node has symbol -1 and the weight of both
/// subtrees. A leaf's depth in WriteCodeLength becomes its code length.
/// </summary>
internal sealed class HuffmanNode {
	public int weight;
	public int symbol;
	public HuffmanNode left;
	public HuffmanNode right;
	public HuffmanNode(int nodeWeight, int nodeSymbol) {
		this.weight = nodeWeight;
		this.symbol = nodeSymbol;
		left = null;
		right = null;
	}
	public HuffmanNode(HuffmanNode leftNode, HuffmanNode rightNode) {
		left = leftNode;
		right = rightNode;
		this.weight = leftNode.weight + rightNode.weight;
		this.symbol = -1;
	}
	public void WriteCodeLength(byte[] lengths, int depth) {
		if ( left == null ) {
			lengths[ this.symbol ] = (byte) depth;
		}
		else {
			left.WriteCodeLength( lengths, depth + 1 );
			right.WriteCodeLength( lengths, depth + 1 );
		}
	}
}
internal sealed class MinHeap {
	internal HuffmanNode[] nodes;
	private void SiftDown(int index) {
		// A missing child gets SentinelWeight, so it is never chosen as the smaller child.
		int leftWeight = 2 * index + 1 < count ? nodes[ 2 * index + 1 ].weight : SentinelWeight;
		int rightWeight = 2 * index + 2 < count ? nodes[ 2 * index + 2 ].weight : SentinelWeight;
		int smallest = index;
		if ( leftWeight < nodes[ index ].weight ) {
			smallest = 2 * index + 1;
		}
		if ( rightWeight < nodes[ smallest ].weight ) {
			smallest = 2 * index + 2;
		}
		if ( smallest != index ) {
			HuffmanNode swap = nodes[ index ];
			nodes[ index ] = nodes[ smallest ];
			nodes[ smallest ] = swap;
			SiftDown( smallest );
		}
	}
	public int count = 0;
	/// <summary>
	/// Only nonzero weights become leaves. Fewer than two throws code 132, which BuildCodes
	/// catches, and RebalanceLengths turns into 199.
	/// </summary>
	public MinHeap(short[] weights, int capacity) {
		nodes = new HuffmanNode[ capacity ];
		count = 0;
		for ( int i = 0; i < weights.Length; i++ ) {
			if ( weights[ i ] != 0 ) {
				nodes[ count++ ] = new HuffmanNode( weights[ i ], i );
			}
		}
		if ( count < 2 ) {
			throw new CryptoException( 132, "Trivial heap exception." );
		}
		for ( int i = count / 2 - 1; i >= 0; i-- ) {
			SiftDown( i );
		}
	}
	public HuffmanNode ExtractMin() {
		if ( count < 1 ) {
			throw new CryptoException( 199, "extract attempted of empty heap" );
		}
		HuffmanNode min = nodes[ 0 ];
		nodes[ 0 ] = nodes[ count - 1 ];
		count--;
		SiftDown( 0 );
		return min;
	}
	public void Insert(HuffmanNode node) {
		if ( count == nodes.Length ) {
			throw new CryptoException( 199, "heap too large" );
		}
		count++;
		int index = count - 1;
		// Sift-up: heavier parents move down until the new node's weight fits.
		while ( index > 0 && nodes[ (index - 1) / 2 ].weight > node.weight ) {
			nodes[ index ] = nodes[ (index - 1) / 2 ];
			index = (index - 1) / 2;
		}
		nodes[ index ] = node;
	}
	public static int SentinelWeight = 50000000;
}
internal class HuffmanEncoder {
	public short[] frequencies;
	public short[] codes;
	public byte[] codeLengths;
	private static byte[] bitReverseTable;
	static HuffmanEncoder() {
		bitReverseTable = new byte[ 16 ];
		bitReverseTable[ 0 ] = 0;
		bitReverseTable[ 1 ] = 8;
		bitReverseTable[ 2 ] = 4;
		bitReverseTable[ 3 ] = 12;
		// Entries 4..15 are built from the first four: entry 5 is entry 1 plus 2, which is 10, and
		// entry 9 is entry 1 plus 1, which is 9.
		for ( int i = 0; i < 4; i++ ) {
			bitReverseTable[ 4 + i ] = (byte) (bitReverseTable[ i ] + 2 & 15);
			bitReverseTable[ 8 + i ] = (byte) (bitReverseTable[ i ] + 1 & 15);
			bitReverseTable[ 12 + i ] = (byte) (bitReverseTable[ i ] + 3 & 15);
		}
	}
	public static short ReverseBits16(int value) {
		// Each 4-bit group is mapped through the table into the mirrored group position, so the
		// low group's value becomes the high group.
		return (short) (bitReverseTable[ value & 15 ] << 12 | bitReverseTable[ value >> 4 & 15 ] << 8 | bitReverseTable[ value >> 8 & 15 ] << 4 | bitReverseTable[ value >> 12 ] & 15);
	}
	public byte maxCodeLength = 15;
	private BitOutput writer = null;
	public HuffmanEncoder(int symbolCount, int maxLength) {
		maxCodeLength = (byte) maxLength;
		frequencies = new short[ symbolCount ];
		codes = new short[ symbolCount ];
		codeLengths = new byte[ symbolCount ];
		for ( int i = 0; i < symbolCount; i++ ) {
			frequencies[ i ] = 0;
			codes[ i ] = 0;
			codeLengths[ i ] = 0;
		}
	}
	/// <summary>
	/// Steps run in order: tree, then lengths, then the limit to maxCodeLength, then canonical
	/// codes. An input with one or no used symbol takes the single-code path.
	/// </summary>
	public void BuildCodes() {
		try {
			HuffmanNode root = BuildTree( frequencies );
			root.WriteCodeLength( codeLengths, 0 );
			short[] lengthCounts = this.LimitCodeLengths( codeLengths );
			AssignCodes( codeLengths, lengthCounts );
		}
		catch ( CryptoException ex ) {
			if ( ex.W() == 132 ) {
				AssignSingleCode();
			}
			else {
				throw ex;
			}
		}
	}
	public void SetWriter(BitOutput output) {
		writer = output;
	}
	public void WriteSymbol(int symbol) {
		writer.W( codes[ symbol ], codeLengths[ symbol ] );
	}
	public int GetCodeCount() {
		// Returns the position after the last nonzero length, with a minimum of 1.
		int index = codeLengths.Length - 1;
		while ( codeLengths[ index ] == 0 && index > 0 ) {
			index--;
		}
		return index + 1;
	}
	/// <summary>
	/// Merges the two lightest nodes repeatedly until only the root is left.
	/// </summary>
	private HuffmanNode BuildTree(short[] weights) {
		MinHeap heap = new MinHeap( weights, weights.Length );
		while ( heap.count > 1 ) {
			HuffmanNode first = heap.ExtractMin();
			HuffmanNode second = heap.ExtractMin();
			heap.Insert( new HuffmanNode( first, second ) );
		}
		return heap.ExtractMin();
	}
	/// <summary>
	/// Each step moves one code from length bits to bits + 1, which frees 2^(maxCodeLength - bits)
	/// units of code space, until the overflow from clamping is covered.
	/// </summary>
	private void RebalanceLengths(byte[] lengths, short[] counts, int overflow) {
		int bits = maxCodeLength;
		while ( true ) {
			if ( counts[ --bits ] != 0 ) {
				do {
					counts[ bits ]--;
					counts[ bits + 1 ]++;
					overflow -= 1 << maxCodeLength - bits;
					bits++;
				} while ( overflow > 0 && bits < maxCodeLength );
				if ( overflow <= 0 ) {
					break;
				}
			}
		}
		// Evens out code space that was over-freed between the last two lengths.
		if ( overflow < 0 ) {
			counts[ maxCodeLength ] += (short) (overflow / 2);
			counts[ maxCodeLength - 1 ] -= (short) (overflow / 2);
		}
		try {
			// Lengths are reassigned by frequency: the heap gives the rarest symbols first, and
			// they receive the longest lengths.
			MinHeap heap = new MinHeap( frequencies, frequencies.Length );
			for ( int length = maxCodeLength; length >= 1; length-- ) {
				for ( int k = 0; k < counts[ length ]; k++ ) {
					lengths[ heap.ExtractMin().symbol ] = (byte) length;
				}
			}
		}
		catch ( CryptoException ex ) {
			if ( ex.W() == 132 ) {
				throw new CryptoException( 199, "Unexpected trivial heap." );
			}
			throw ex;
		}
	}
	/// <summary>
	/// Works from the deepest length toward maxCodeLength + 1, adding each level's clamped symbols
	/// plus half the carry from below. An odd carry reaching a level throws "Uneven overflow".
	/// </summary>
	private int CountOverflow(byte[] overflowCounts) {
		int total = 0;
		int carry = 0;
		for ( int i = maxCodeLength + 100 - 1; i >= maxCodeLength + 1; i-- ) {
			if ( carry % 2 != 0 ) {
				throw new CryptoException( 199, "Uneven overflow." );
			}
			carry /= 2;
			total += overflowCounts[ i ] + carry;
			carry += overflowCounts[ i ];
		}
		return total;
	}
	/// <summary>
	/// Lengths above maxCodeLength are clamped and recorded per original length, and counts gets
	/// the number of codes per length.
	/// </summary>
	private short[] LimitCodeLengths(byte[] lengths) {
		byte[] overflowCounts = new byte[ maxCodeLength + 100 ];
		for ( int i = 0; i < maxCodeLength + 100; i++ ) {
			overflowCounts[ i ] = 0;
		}
		bool overflowed = false;
		short[] counts = new short[ maxCodeLength + 1 ];
		for ( int i = 0; i <= maxCodeLength; i++ ) {
			counts[ i ] = 0;
		}
		for ( int i = 0; i < lengths.Length; i++ ) {
			if ( lengths[ i ] > maxCodeLength ) {
				overflowCounts[ lengths[ i ] ]++;
				lengths[ i ] = maxCodeLength;
				overflowed = true;
			}
			counts[ lengths[ i ] ]++;
		}
		if ( overflowed ) {
			RebalanceLengths( lengths, counts, CountOverflow( overflowCounts ) );
		}
		return counts;
	}
	/// <summary>
	/// Codes are left-aligned in 16 bits and must fill exactly 65536. Lengths {1, 2, 2} give starts
	/// 0, 32768 and 49152, with a total of 32768 + 2 * 16384 = 65536. Codes are stored
	/// bit-reversed.
	/// </summary>
	private void AssignCodes(byte[] lengths, short[] counts) {
		int code = 0;
		counts[ 0 ] = 0;
		int[] nextCode = new int[ maxCodeLength + 1 ];
		for ( int bits = 1; bits <= maxCodeLength; bits++ ) {
			nextCode[ bits ] = code;
			code += counts[ bits ] << 16 - bits;
		}
		if ( code != 65536 ) {
			throw new CryptoException( 199, "Codes do not add up" );
		}
		for ( int i = 0; i < lengths.Length; i++ ) {
			if ( lengths[ i ] != 0 ) {
				codes[ i ] = ReverseBits16( nextCode[ lengths[ i ] ] );
				nextCode[ lengths[ i ] ] += 1 << 16 - lengths[ i ];
			}
		}
	}
	/// <summary>
	/// Gives the first used symbol, or symbol 0 when none is used, length 1 and leaves its code at
	/// 0.
	/// </summary>
	private void AssignSingleCode() {
		int index = 0;
		while ( index < frequencies.Length && frequencies[ index ] == 0 ) {
			index++;
		}
		if ( index != frequencies.Length ) {
			codeLengths[ index ] = 1;
		}
		else {
			codeLengths[ 0 ] = 1;
		}
	}
}
/// <summary>
/// Encodes a code-length table with repeat symbols 16 (previous length 3 to 6 more times, 2 extra
/// bits), 17 (3 to 10 zeros, 3 bits) and 18 (11 to 138 zeros, 7 bits).
/// </summary>
internal sealed class LengthCodeEncoder : HuffmanEncoder {
	internal byte[] lengthCodes;
	internal int[] extraValues;
	internal int[] extraBits;
	internal int codeCount = 0;
	public LengthCodeEncoder(int symbolCount, int maxLength) : base( symbolCount, maxLength ) {
		this.codeCount = 0;
	}
	private int CountRun(int value, int start, int limit) {
		int run = 0;
		while ( start < codeLengths.Length && run < limit && codeLengths[ start++ ] == value ) {
			run++;
		}
		return run;
	}
	public void BuildLengthCodes() {
		int index = 0;
		lengthCodes = new byte[ codeLengths.Length ];
		this.extraValues = new int[ codeLengths.Length ];
		extraBits = new int[ codeLengths.Length ];
		while ( index < codeLengths.Length ) {
			int run;
			if ( codeLengths[ index ] == 0 ) {
				run = 1 + CountRun( 0, index + 1, 137 );
				// Trailing zeros are not written, but a table of all zeros still emits one 0.
				if ( index + run == codeLengths.Length ) {
					if ( this.codeCount == 0 ) {
						lengthCodes[ this.codeCount++ ] = 0;
					}
					return;
				}
				// 12 zeros give 18 with extra value 1, and 5 zeros give 17 with extra value 2; one
				// or two zeros go out singly.
				if ( run >= 11 ) {
					extraBits[ this.codeCount ] = 7;
					this.extraValues[ this.codeCount ] = run - 11;
					lengthCodes[ this.codeCount++ ] = 18;
					index += run;
				}
				else if ( run >= 3 ) {
					extraBits[ this.codeCount ] = 3;
					this.extraValues[ this.codeCount ] = run - 3;
					lengthCodes[ this.codeCount++ ] = 17;
					index += run;
				}
				else {
					lengthCodes[ this.codeCount++ ] = 0;
					index++;
				}
			}
			else {
				// The length is written once, and a run of 4 to 7 adds a 16 that covers the
				// remaining run - 1 copies with extra value run - 4.
				run = 1 + CountRun( codeLengths[ index ], index + 1, 6 );
				lengthCodes[ this.codeCount++ ] = codeLengths[ index ];
				index++;
				if ( run >= 4 ) {
					this.extraValues[ this.codeCount ] = (byte) (run - 4);
					extraBits[ this.codeCount ] = 2;
					lengthCodes[ this.codeCount++ ] = 16;
					index += run - 1;
				}
			}
		}
	}
	/// <summary>
	/// Symbols above 15 are followed by their extra bits, written through the same output.
	/// </summary>
	public void WriteLengthCodes(BitOutput output, HuffmanEncoder encoder) {
		encoder.SetWriter( output );
		for ( int i = 0; i < this.codeCount; i++ ) {
			encoder.WriteSymbol( lengthCodes[ i ] );
			if ( lengthCodes[ i ] > 15 ) {
				output.W( this.extraValues[ i ], extraBits[ i ] );
			}
		}
	}
	/// <summary>
	/// Adds these symbols' counts to another encoder's frequencies, ready for its BuildCodes.
	/// </summary>
	public void CountFrequencies(HuffmanEncoder encoder) {
		for ( int i = 0; i < this.codeCount; i++ ) {
			encoder.frequencies[ lengthCodes[ i ] ]++;
		}
	}
}}
