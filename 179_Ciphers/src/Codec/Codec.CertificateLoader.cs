/*
 * Decodes a wrapper around certificate data and passes the inner element to the base Initialize
 * along with a descriptor code. The constructor compacts the BER input and skips a leading
 * integer. It then reads one element and checks bit 16 of the byte reported by ReadCurrentByte. If
 * that bit is set, it reads an OID and then either a nested structure or an OID code, and hands
 * the next element to Initialize. The static helpers act only when key XOR check equals a fixed
 * constant, and return null or do nothing otherwise.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Reflection;
using System.ServiceProcess;

namespace Codec
{
	internal sealed class CertificateLoader : CertificateReader
	{
		public CertificateLoader(byte[] data, string password)
		{
			BerCodec reader = new BerCodec(data);
			try
			{
				reader.Compact();
				reader.ReadInt();
			}
			catch (Exception)
			{
				// Any failure in Compact or ReadInt is rethrown as DecodeException 280, and the
				// original exception is discarded.
				throw new DecodeException(280, CollectionVisitor.DecodeString(1539194016, 10, 3, '²') as string);
			}
			byte[] body = reader.ReadAllBytes() as byte[];
			// When bit 16 is clear, Initialize is never called, so Target, Descriptor and Source
			// keep their defaults.
			if ((reader.ReadCurrentByte() & 16) == 16)
			{
				BerCodec inner = new BerCodec(body);
				inner.ReadOid();
				string code = null;
				// If the next byte has bit 16 set, the descriptor is decoded as a nested structure
				// and the code is derived from it; otherwise an OID string is read and parsed into
				// the descriptor.
				if ((inner.PeekByte() & 16) == 16)
				{
					base.Descriptor = CertificateReader.ReadStructure(inner.ReadAllBytes());
					code = SignatureWriter.Encode(SettingsLoaderBase.ResolveCode(base.Descriptor));
				}
				else
				{
					code = inner.ReadOid();
					base.Descriptor = SettingsLoaderBase.ParseDescriptor(code);
				}
				body = reader.ReadAllBytes() as byte[];
				this.Initialize(body, password, code);
			}
		}

		static CertificateLoader()
		{
			PacketCodec.RegisterResourceResolver();
		}

		internal static Assembly LoadExecutingAssembly(char key, short check)
		{
			Assembly assembly = null;
			// For example, key 'a' (97) XOR check 21 gives 116, so the assembly is returned; any
			// other result returns null.
			if ((key ^ check) - 116 == 0)
			{
				assembly = Assembly.GetExecutingAssembly();
			}
			return assembly;
		}

		internal static void ApplyPassword<T0, T1>(T1 installer, T0 password, short key, short check) where T0 : class where T1 : ServiceProcessInstaller
		{
			if ((key ^ check) - 33 == 0)
			{
				// The cast through object throws InvalidCastException unless password is a string
				// or null.
				installer.Password = (string)(object)password;
			}
		}

		internal static IDictionaryEnumerator EnumerateEntries<T0>(T0 table, char key, short check) where T0 : Hashtable
		{
			IDictionaryEnumerator enumerator = null;
			if ((key ^ check) - 59 == 0)
			{
				enumerator = table.GetEnumerator();
			}
			return enumerator;
		}

		internal static object ReadConfigSection<T0>(T0 sectionName, int key, char check) where T0 : class
		{
			object section = null;
			if ((key ^ check) - 36 == 0)
			{
				section = ConfigurationSettings.GetConfig((string)(object)sectionName);
			}
			return section;
		}

		/// <summary>
		/// Holds two uint arrays, which the constructor leaves null.
		/// </summary>
		internal sealed class DigestState
		{
			internal uint[] Primary;

			internal uint[] Secondary;

			internal DigestState()
			{
			}
		}
	}
}
