using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// Native certificate context. The pointers are owned by the native side and are only valid
	/// while the context is held.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct CERT_CONTEXT
	{
		public int dwCertEncodingType;
		public byte* pbCertEncoded; // __nullterminated unsigned char* pointer
		public uint cbCertEncoded;
		public CERT_INFO* pCertInfo; // CERT_INFO* pointer
		public void* hCertStore; // HCERTSTORE (HANDLE/void*)
	}
}
