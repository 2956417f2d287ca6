/*
 * Certificate store contract for opening a named store, importing, finding, exporting and signing,
 * creating certificates and requests, and reaching keys and an underlying native handle.
 */
using System;

namespace DataProvider
{
	internal interface ICertificateStore
	{
		/// <summary>
		/// CreateCertificate and CreateRequest take identical parameter lists, so a call site
		/// switches between them by name alone.
		/// </summary>
		void CreateCertificate(string subject, int keySize, int validDays, int serial, Certificate issuer, CertificateRequest request, KeyUsage usage, string password, int flags, string fileName);
		void SetOptions(StoreOptions options);
		void Open(string name);
		/// <summary>
		/// LoadRequest is overloaded on byte[] versus string data, so a bare null second argument
		/// is ambiguous and needs a cast.
		/// </summary>
		CertificateRequest LoadRequest(string name, byte[] data);
		CertificateRequest LoadRequest(string name, string text);
		byte[] Export(string name);
		Certificate[] Find(string subject);
		/// <summary>
		/// GetHandle and Attach both use IntPtr, the pointer-sized type for native handles.
		/// </summary>
		IntPtr GetHandle();
		int GetCount();
		string GetProperty(string name, string property);
		bool Contains(string name);
		string GetThumbprint(string name);
		IPrivateKey GetPrivateKey(string name, string password);
		string Sign(string name, byte[] data);
		IPublicKey GetPublicKey(string name, byte[] data);
		/// <summary>
		/// Import is overloaded on a file-name string versus a byte[] first argument, so a bare
		/// null there is likewise ambiguous.
		/// </summary>
		void Import(string fileName, string password, string name, int flags);
		void Import(byte[] data, string password, string name, int flags);
		void CreateRequest(string subject, int keySize, int validDays, int serial, Certificate issuer, CertificateRequest request, KeyUsage usage, string password, int flags, string fileName);
		void SetProperty(int id, byte[] value, string name);
		void Close();
		void Attach(IntPtr handle);
		string Encode(byte[] data, long serial, int offset, int count, string format);
	}
}
