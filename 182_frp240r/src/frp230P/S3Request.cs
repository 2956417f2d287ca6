/*
 * Carries the bucket, credentials, target key parts and extra headers for S3 operations;
 * VirtualHostStyle starts as true.
 */
using System.Security.Cryptography;

namespace frp230P {
	internal class S3Request {
		public string Bucket;
		public string Region;
		public string AccessKey;
		public string SecretKey;
		public string SessionToken;
		public bool Recursive;
		public string FileName;
		public string Folder;
		public TIJ Headers;
		public bool VirtualHostStyle = true;
	}
}
