/*
 * Decrypting counterpart of CbcEncryptor: the key schedule from ႳႳႷ.ႠႳ is held in a
 * FrameReader.Lookup, and ProcessBlock picks the block routine from the cipher mode. The other
 * static members each wrap a single field, property or call.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed class CfbDecryptor : SymmetricTransformBase2
	{
		private FrameReader.Lookup lookup = new FrameReader.Lookup();

		internal CfbDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding)
			: base(iv, 8, 8, mode, padding)
		{
			lookup.Entries = ႳႳႷ.ႠႳ(key);
			ReuseEnabled = true;
			MultiBlockEnabled = true;
		}

		[SecuritySafeCritical]
		static CfbDecryptor()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		protected override void ProcessBlock()
		{
			// CFB and OFB decrypt by running the cipher forward, so they use ႳႳႷ.Ⴍ just as
			// CbcEncryptor does; every other mode goes through ႳႳႷ.Ⴗ.
			if (Mode == CipherMode.CFB || Mode == CipherMode.OFB)
			{
				ႳႳႷ.Ⴍ(InputBuffer, lookup.Entries);
				return;
			}
			ႳႳႷ.Ⴗ(InputBuffer, lookup.Entries);
		}

		[SecuritySafeCritical]
		internal static void SetSignatureAlgorithm(byte[] algorithm, ref CERT_INFO certInfo, int first, char second)
		{
			CertMgrLib.SetCertInfoSignatureAlg(algorithm, ref certInfo);
		}

		/// <summary>
		/// Only padding.Right is returned; the char and int arguments are ignored.
		/// </summary>
		[SecuritySafeCritical]
		internal static int ComputeRightPadding(ref Padding padding, char first, int second)
		{
			return padding.Right;
		}

		[SecuritySafeCritical]
		internal static bool IsControlEnabled<T>(T control, short first, char second) where T : Control
		{
			return control.Enabled;
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct CertificateRecord
		{
			internal int Version;

			internal string SerialNumber;

			internal string Issuer;

			internal string Subject;

			internal string Thumbprint;

			internal DateTime? ExpiryDate;
		}
	}
}
