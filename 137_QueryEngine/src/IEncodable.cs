/*
 * Returns the object's encoded form as a byte array.
 */
namespace QueryEngine {
	internal interface IEncodable {
		byte[] GetEncoded();
	}
}
