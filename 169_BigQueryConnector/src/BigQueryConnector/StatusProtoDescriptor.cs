/*
 * Builds, once, the file descriptor that RpcStatus.Descriptor reads at index 0. It is made from an
 * embedded Base64 descriptor, the descriptor returned by AnyReflection.J, and a type entry linking
 * RpcStatus and its parser to the property names Code, Message and Details.
 */
using System;

namespace BigQueryConnector
{
	/// <summary>Holder for reflection information generated from google/rpc/status.proto</summary>
	internal static class StatusProtoDescriptor {
		private static FileDescriptor descriptor;

		public static FileDescriptor GetDescriptor() {
			return descriptor;
		}

		#region Descriptor
		/// <summary>
		/// A static constructor runs before the first access to any static member, so descriptor is
		/// already set when GetDescriptor returns it.
		/// </summary>
		static StatusProtoDescriptor() {
		byte[] descriptorData = global::System.Convert.FromBase64String(
			string.Concat(
				"Chdnb29nbGUvcnBjL3N0YXR1cy5wcm90bxIKZ29vZ2xlLnJwYxoZZ29vZ2xl",
				"L3Byb3RvYnVmL2FueS5wcm90byJOCgZTdGF0dXMSDAoEY29kZRgBIAEoBRIP",
				"CgdtZXNzYWdlGAIgASgJEiUKB2RldGFpbHMYAyADKAsyFC5nb29nbGUucHJv",
				"dG9idWYuQW55Ql4KDmNvbS5nb29nbGUucnBjQgtTdGF0dXNQcm90b1ABWjdn",
				"b29nbGUuZ29sYW5nLm9yZy9nZW5wcm90by9nb29nbGVhcGlzL3JwYy9zdGF0",
				"dXM7c3RhdHVzogIDUlBDYgZwcm90bzM="));
		descriptor = FileDescriptor.A(descriptorData,
			new FileDescriptor[] { AnyReflection.J(), },
			new GeneratedClrType(null, new GeneratedClrType[] {
				new GeneratedClrType(typeof(RpcStatus), RpcStatus.Parser, new[]{ "Code", "Message", "Details" }, null, null, null)
			}));
		}
		#endregion
	}
}
