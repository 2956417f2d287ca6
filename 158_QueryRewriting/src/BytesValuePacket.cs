/*
 * Typed-value packet using tag 19, readable and writable only as bytes.
 */
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class BytesValuePacket : TypedValuePacket {
		/**
		* Initialize 
		*/
		public BytesValuePacket() {
			Initialize(19, VALUE_BYTES);
		}
	}
}
