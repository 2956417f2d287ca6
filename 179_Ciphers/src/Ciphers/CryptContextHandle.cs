/*
 * Wraps a Windows CryptoAPI provider context and one key handle, freeing both explicitly or from
 * the finalizer. AcquireContext or AcquireContextWithFlags must run first: it turns the provider
 * string into a provider type through ParseProviderType and stores the context in handles.Head.
 * GenerateKey and ImportKey then put a key made in that context into handles.Tail. Release frees
 * the context, then the key. The last three static methods are small wrappers around a block size
 * setter, a reflection call and a combo box's item list.
 */
using System;
using System.Security;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed class CryptContextHandle
	{
		/// <summary>
		/// Head holds the provider context and Tail the key handle; zero means nothing is held.
		/// </summary>
		private MelmeTro.core.j2cs.JavaCollectionEnumeration.Cursor handles;
		internal CryptContextHandle()
		{
			this.handles.Head = System.IntPtr.Zero;
			this.handles.Tail = System.IntPtr.Zero;
		}
		~CryptContextHandle()
		{
			// Frees the native handles if the owner never called Release.
			this.Release();
		}
		internal nint GetProviderHandle()
		{
			return handles.Head;
		}
		internal void Release()
		{
			// Each step resets its handle to zero after freeing it, so calling Release more than
			// once skips handles already freed.
			this.ReleaseProvider();
			this.DestroyKey();
		}
		private void ReleaseProvider()
		{
			// The native release runs only when this check against IntPtr.Zero passes.
			bool flag = FileWriteStream.IsDifferentHandle(handles.Head, System.IntPtr.Zero, 'ɽ', 534);
			if (flag)
			{
				WinSSL.CryptReleaseContext.Invoke(handles.Head, 0u);
				this.handles.Head = System.IntPtr.Zero;
			}
		}
		private void DestroyKey()
		{
			bool flag = FileWriteStream.IsDifferentHandle(handles.Tail, System.IntPtr.Zero, 'ì', 135);
			if (flag)
			{
				WinSSL.CryptDestroyKey.Invoke(handles.Tail);
				this.handles.Tail = System.IntPtr.Zero;
			}
		}
		/// <summary>
		/// Returns 1 when provider is null or blank, and also when nothing below matches.
		/// </summary>
		public static uint ParseProviderType(ref string provider)
		{
			bool flag = !ByteConverter.IsNullOrBlank(provider);
			if (!flag)
			{
				return 1u;
			}
			int num = CryptoUtil.IndexOfChar<string>(provider, ':', 'ɳ', 612);
			// A colon before the first character is skipped. With a later colon, the text after it
			// is parsed as the type and provider keeps only the part before the colon. A parse
			// failure is swallowed, and the whole string goes on to the name checks below.
			if (num > 0)
			{
				try
				{
					uint result = CertificateUtils.ParseUInt<string>(SymmetricCipher2.DecodeString<string>(provider, num + 1, 'ŭ', 314), 382, 321);
					provider = KeyContainerBase.ExtractSubstring<string>(provider, 0, num, 245, 205);
					return result;
				}
				catch (Exception)
				{
				}
			}
			// Known provider names map to fixed types, tested in this order. The first match wins,
			// and two different names both give 13.
			if (MelmeTro.core.j2cs.JavaVectorEnumeration.CompareStrings<string, string>(provider, StringDecoder.DecodeString(657496709, typeof(BufferedCodec), 6), true, 244, 160) == 0)
			{
				return 13u;
			}
			if (MelmeTro.core.j2cs.JavaVectorEnumeration.CompareStrings<string, string>(provider, Program.DecryptString(620692570, typeof(AsymmetricKeyExporter), 2, null), true, 291, 375) == 0)
			{
				return 3u;
			}
			if (MelmeTro.core.j2cs.JavaVectorEnumeration.CompareStrings<string, string>(provider, StringTable.DecodeString(1115144586, 7, null), true, 970, 926) == 0)
			{
				return 18u;
			}
			if (MelmeTro.core.j2cs.JavaVectorEnumeration.CompareStrings<string, string>(provider, ContextHolder.DecodeString(110436761, 2, typeof(ResourceProvider.CompositeEntry)), true, 434, 486) == 0)
			{
				return 13u;
			}
			if (MelmeTro.core.j2cs.JavaVectorEnumeration.CompareStrings<string, string>(provider, Program.DecryptString(620692662, typeof(DsaSignatureBase), 1, null), true, 386, 470) == 0)
			{
				return 24u;
			}
			if (string.Compare(provider, StringDecoder.DecodeString(657496647, typeof(CipherSettings), 5), true) == 0)
			{
				return 12u;
			}
			return 1u;
		}
		internal void AcquireContext(string provider, string container)
		{
			this.AcquireContextWithFlags(provider, container, 0u);
		}
		internal void AcquireContextWithFlags(string provider, string container, uint flags)
		{
			// Frees any earlier context and key first, so reuse does not orphan them.
			this.Release();
			bool flag = provider != null;
			if (flag)
			{
				flag = (LengthHelper.GetLength<string>(provider, 963, 1002) != 0);
			}
			else
			{
				flag = true;
			}
			if (!flag)
			{
				// An empty name is passed on as null, the same as no name.
				provider = null;
			}
			uint num = ParseProviderType(ref provider);
			bool flag2 = WinSSL.CryptAcquireContext.Invoke(ref handles.Head, container, provider, num, flags);
			if (flag2)
			{
				return;
			}
			// A failure with bit 16 set in flags throws at once, without a retry.
			bool flag3 = (flags & 16u) == 16u;
			if (flag3)
			{
				throw new TextCodecException(221, string.Format(StringTable2.DecodeString(1617506774, typeof(MelmeTro.core.j2cs.JavaArrayList<>), 5), NSSystem.FormatLastError()));
			}
			// Only this one status allows a second attempt; any other failure throws.
			if (-2146893802 != SegmentDecoder.ComputeStatus(497, 388))
			{
				throw new TextCodecException(221, string.Format(StringTable2.DecodeString(1617506774, typeof(MelmeTro.core.j2cs.JavaArrayList<>), 5), NSSystem.FormatLastError()));
			}
			// Retries the same call with bit 8 added to the caller's flags.
			flag2 = WinSSL.CryptAcquireContext.Invoke(ref handles.Head, container, provider, num, 8u | flags);
			if (!flag2)
			{
				throw new TextCodecException(221, (object)ChaCha20Encryptor.FormatString<string, object>(Program.DecryptString(620692732, typeof(ScaledInt), 3, null), FileWriteStream.GetLastErrorText(802, 769), 746, 684) as string);
			}
		}
		internal void GenerateKey(int algorithmId, uint keyBits)
		{
			// Passes 1 as the low key flags.
			this.GenerateKeyWithFlags(algorithmId, keyBits, 1);
		}
		internal void GenerateKeyWithFlags(int algorithmId, uint keyBits, int keyFlags)
		{
			// The key length goes in the upper 16 bits of the flags. For example, 2048 bits with
			// keyFlags 1 gives 0x08000001.
			bool flag = WinSSL.CryptGenKey.Invoke(handles.Head, algorithmId, keyBits << 16 | (uint)keyFlags, ref handles.Tail);
			if (!flag)
			{
				throw new TextCodecException(222, EncodedRecord.DecodeString(null, 2130583651, 4, 15));
			}
		}
		internal void ImportKey(byte[] keyBlob, uint importFlags)
		{
			// Needs the context from AcquireContext. No import key is passed, and a null keyBlob
			// throws on reading its Length.
			bool flag = WinSSL.CryptImportKey.Invoke(handles.Head, keyBlob, keyBlob.Length, System.IntPtr.Zero, importFlags, ref handles.Tail);
			if (!flag)
			{
				throw new ErrorContext(SegmentDecoder.ComputeStatus(78, 59), StringResolver.DecodeString(null, 8, null, 985243164));
			}
		}
		[SecuritySafeCritical]
		static CryptContextHandle()
		{
			// Runs once, before any member of the class is used.
			ResourceProvider.RegisterResourceResolver();
		}
		[SecuritySafeCritical]
		internal static void SetBlockSize<T0>(T0 algorithm, int blockSize, char e, short h) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			algorithm.BlockSize = blockSize;
		}
		[SecuritySafeCritical]
		internal static object InvokeMethod<T0, T1>(T1 method, T0 target, object[] arguments, char h, int i) where T1 : System.Reflection.MethodBase
		{
			return method.Invoke(target, arguments);
		}
		[SecuritySafeCritical]
		internal static ComboBox.ObjectCollection GetComboItems<T0>(T0 comboBox, short c, short e) where T0 : ComboBox
		{
			return comboBox.Items;
		}
	}
}
