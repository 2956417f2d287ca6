namespace Ciphers
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Security;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

	internal abstract class DsaSignatureBase : AsymmetricAlgorithm
	{
		/// <summary>
		/// Offset and Length are not checked here against KeyBytes or HashBytes.
		/// </summary>
		internal sealed class SignatureState
		{
			internal string Tag;
			internal byte[] KeyBytes;
			internal byte[] HashBytes;
			internal Int32 Offset;
			internal Int32 Length;
		}

		[SecuritySafeCritical]
		internal static void LogMessage<T0>(T0 message, Int16 tokenA, Int32 tokenB) where T0 : class
		{
			// The "as" cast yields null whenever message is not a string, so any other reference
			// type is passed on as null rather than converted; tokenA and tokenB are ignored.
			TraceSink.ErrorLogger.U(message as String);
		}

		[SecuritySafeCritical]
		internal static TextWriter GetWriter<T0>(T0 listener, Int32 tokenA, Int32 tokenB) where T0 : TextWriterTraceListener
		{
			// Returns the listener's current writer as is, with no flush or copy; tokenA and
			// tokenB are ignored.
			return listener.Writer;
		}

		[SecuritySafeCritical]
		internal static String FormatMessage<T0>(T0 format, Object[] args, Int16 tokenA, Int16 tokenB) where T0 : class
		{
			// A non-string format becomes null through the "as" cast, and string.Format then
			// throws ArgumentNullException; tokenA and tokenB are ignored.
			return string.Format(format as String, args);
		}

		public override void FromXmlString(

			String xmlString

		)
		{

		}

		public override String ToXmlString(

			Boolean includePrivateParameters

		)
		{
			// The result does not depend on includePrivateParameters, and a non-string result from
			// DecodeString becomes null.
			return StringTable.DecodeString(1115147802, 8, null) as String;
		}

		protected DsaSignatureBase(

		)
		{

		}

		/// <summary>
		/// Defaults to false; nothing in this class reads or sets it.
		/// </summary>
		internal
		Boolean IsLegacyMode;

		/// <summary>
		/// When overridden in a derived class, calculates the signature value for the specified array of bytes. 
		/// </summary>
		///
		/// <param name="data">The array of bytes to calculate the signature value for.</param>
		///
		/// <returns>The value that was calculated for the specified array of bytes.</returns>
		public abstract Byte[] ComputeSignature(Byte[] data);

		/// <summary>
		/// When overridden in a derived class, exports the DSA parameters.
		/// </summary>
		///
		/// <param name="includePrivateParameters">true to include private parameters; otherwise, false.</param>
		///
		/// <returns>A DSAParameters object containing the DSA parameters.</returns>
		public abstract DSAParameters ExportParameters(Boolean includePrivateParameters);

		/// <summary>
		/// When overridden in a derived class, imports the specified DSA parameters.
		/// </summary>
		///
		/// <param name="parameters">The DSA parameters to import.</param>
		public abstract void ImportParameters(DSAParameters parameters);

		/// <summary>
		/// When overridden in a derived class, verifies the signature for the specified data.
		/// </summary>
		///
		/// <param name="data">The binary data that was signed.</param>
		/// <param name="signature">The signature for the specified data.</param>
		///
		/// <returns>true if the signature is valid; otherwise, false.</returns>
		public abstract Boolean VerifySignature(Byte[] data, Byte[] signature);
	}
}
