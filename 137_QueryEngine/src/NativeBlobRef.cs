/*
 * Unsafe struct pairing a byte pointer and a length with a pointer to a native blob.
 */
namespace QueryEngine {
	internal struct NativeBlobRef {

		internal unsafe byte* Data;

		internal int Length;
		internal unsafe nsoftware.Sys.Internal.Public.CRYPT_BLOB* Blob;
	}
}
