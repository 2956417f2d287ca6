/*
 * Decrypts blocks, choosing the key schedule by mode. It also adds static helpers, each gated on
 * an XOR of two arguments.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.ServiceProcess;
namespace Ciphers
{
	internal sealed class Logger : SymmetricTransformBase2
	{
		private MelmeTro.core.MySplitLine.ShortTable keySchedule;

		internal Logger(byte[] b, byte[] c, CipherMode e, PaddingMode h) : 
			base(c, 8, 8, e, h)
		{
			keySchedule = new MelmeTro.core.MySplitLine.ShortTable();
			keySchedule.Entries = new ushort[52];
			// CFB and OFB build their keystream by encrypting even when they decrypt, so only
			// other modes such as CBC get the inverted schedule.
			if (bw != CipherMode.CFB && bw != CipherMode.OFB)
			{
				CipherPrimitives.ExpandDecryptionKey(b, keySchedule.Entries);
			}
			else
			{
				CipherPrimitives.ExpandEncryptionKey(b, keySchedule.Entries);
			}
			bq = true;
			br = true;
		}
		
		protected override void ProcessBlock()
		{
			CipherPrimitives.ProcessBlock(bu, keySchedule.Entries);
		}

		[SecuritySafeCritical]
		static Logger()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		[SecuritySafeCritical]
		internal static void WaitForServiceStatus<T0>(T0 b, ServiceControllerStatus c, char e, int h) where T0 : ServiceController
		{
			// Waits only when e XOR h is 38.
			if ((e ^ h) - 38 == 0)
			{
				b.WaitForStatus(c);
			}
		}

		[SecuritySafeCritical]
		internal static int ReleaseCertificate(IntPtr b, char c, int e)
		{
			// (e XOR c) − 52 selects a native certificate call on b: 0 gets the chain count, 1 the
			// extension count and 2 frees the context. Any other value returns e without touching
			// b. For example, c = '4' (52) and e = 1 gives 1.
			switch ((e ^ c) - 52)
			{
			case 0:
				return nsoftware.Sys.Internal.Public.CertMgrLib.GetChainCount(b);
			case 1:
				return nsoftware.Sys.Internal.Public.CertLib.GetExtensionCount(b);
			case 2:
				return nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateContext(b);
			default:
				return e;
			}
		}
		
		[SecuritySafeCritical]
		internal static DirectoryInfo EnsureDirectory<T0>(T0 b, char c, char e) where T0 : class
		{
			// A result of 0 returns b's parent and 1 creates b, so b must be a string; any other
			// result returns null.
			switch ((c ^ e) - 29)
			{
			case 0:
				return Directory.GetParent((string) (object) b);
			case 1:
				return Directory.CreateDirectory((string) (object) b);
			default:
				return null;
			}
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct SharedState
		{
			internal BigNumber Payload;
		}
	}
}
