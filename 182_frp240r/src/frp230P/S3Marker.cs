/*
 * An empty class with no fields or methods.
 */
using System.Security.Cryptography;
namespace frp230P {
	internal class S3Marker {
	}
}
