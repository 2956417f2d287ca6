using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed class SubMainForm : MainForm
	{
		/// <summary>
		/// The entry is bound after the base constructor has run, so the form exists before it is
		/// filled.
		/// </summary>
		public SubMainForm(FeedSession entry, int mode)
			: base(mode)
		{
			SetBinding(entry);
		}

		public FeedSession Binding()
		{
			EncodedRecord record = GetCurrentEntry();
			// Yields null when the current entry is not a FeedSession.
			return record as FeedSession;
		}

		public void SetBinding(FeedSession entry)
		{
			SetCurrentEntry(entry);
		}

		[System.Security.SecuritySafeCritical]
		static SubMainForm()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[System.Security.SecuritySafeCritical]
		internal static void ReleaseLock<T0>(T0 target, short tokenA, short tokenB)
		{
			// Monitor.Exit throws unless the calling thread holds the lock on target.
			Monitor.Exit(target);
		}

		[System.Security.SecuritySafeCritical]
		internal static void StoreCertificate(nint store, nint context, int flags, int tokenA, int tokenB)
		{
			CertLib.AddCertificateToStore(store, context, flags);
		}

		internal sealed class CryptoOptions
		{
			internal EcCurveParams Key;

			internal System.Security.Cryptography.PaddingMode Padding;

			internal bool UseEncryption;

			internal CryptoOptions()
			{
			}
		}
	}
}
