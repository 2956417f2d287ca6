using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security;
using System.Text;
using Microsoft.DataWarehouse.Controls;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.QueryDesigners;

namespace Bootstrap
{
	internal sealed partial class AssemblyLoader
	{
		/// <summary>
		/// The type initializer registers the resolver before any member of AssemblyLoader is first
		/// used.
		/// </summary>
		[SecuritySafeCritical]
		static AssemblyLoader()
		{
			ResourceHelper.RegisterResourceResolver();
		}

		internal static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
		{
			// The arguments are the embedded data's length, the XOR seed and the AppDomain data
			// key. The tag argument is not read.
			return (Assembly)LoadEmbeddedAssembly('é', 1048, 115, "5f7536e0-3f87-4a4e-a0d1-6bf978507513", args);
		}

		internal static object LoadEmbeddedAssembly(char tag, int length, int seed, string dataKey, object eventArgs)
		{
			// A zero or negative length means there is no embedded data to decode.
			if (length <= 0)
			{
				return null;
			}
			Assembly currentAssembly = (Assembly)global::AssemblyLoader.GetCurrentAssembly(866, 786);
			ResolveEventArgs args = (ResolveEventArgs)eventArgs;
			// Only resource requests coming from this assembly are answered. Lookups from any
			// other assembly fall through to other handlers.
			if (ResourceHelper.ResolverUtilities.AssembliesDiffer<Assembly, Assembly>(ResourceHelper.GetRequestingAssembly<ResolveEventArgs>(args, ' ', 99), currentAssembly, 540, 'ɕ'))
			{
				return null;
			}
			string assemblyKey = JoinStrings<string, string>(dataKey, ResourceHelper.DecodeString(5, null, 3L, 561935895), 87, '>');
			AppDomain domain = GetCurrentAppDomain(339, 318);
			// The name table and the loaded assembly are cached in AppDomain data. The
			// decompression and load then run once per domain, not once per failed lookup.
			Dictionary<string, string> resourceNames = (Dictionary<string, string>)GetDomainData<AppDomain, string>(domain, dataKey, 121, 80);
			Assembly assembly;
			if (resourceNames != null)
			{
				// This may return null if an earlier call stored the table but failed before
				// storing the assembly.
				assembly = (Assembly)domain.GetData(assemblyKey);
			}
			else
			{
				resourceNames = new Dictionary<string, string>();
				// The table is stored before it is filled. A re-entrant resolve during loading
				// sees a non-null table and reads the assembly slot, which may still be null at
				// that point.
				QueryDesignerBinder.SetDomainData<string, object, AppDomain>(domain, dataKey, resourceNames, 601, 622);
				byte[] data = new byte[]{86, 43, 61, 104, 105, 102, 107, 108, 109, 172, 107, 79, 78, 129, 131, 88, 213, 54, 183, 191, 191, 120, 27, 189, 53, 71, 91, 183, 48, 243, 175, 37, 249, 109, 127, 75, 24, 45, 103, 174, 133, 136, 169, 97, 147, 147, 130, 170, 175, 135, 181, 118, 155, 168, 185, 130, 131, 160, 86, 162, 179, 72, 161, 181, 140, 120, 165, 142, 119, 104, 96, 147, 93, 172, 129, 142, 187, 88, 237, 219, 218, 97, 253, 44, 117, 250, 172, 250, 251, 225, 185, 38, 7, 231, 142, 131, 166, 102, 225, 54, 105, 106, 89, 232, 107, 234, 111, 112, 113, 17, 97, 140, 53, 116, 98, 56, 20, 16, 43, 9, 19, 14, 41, 51, 229, 255, 47, 40, 45, 188, 6, 41, 136, 173, 178, 237, 140, 187, 174, 113, 49, 190, 35, 0, 169, 52, 52, 59, 153, 131, 229, 196, 1, 55, 139, 202, 198, 202, 243, 132, 69, 6, 176, 57, 105, 59, 114, 204, 49, 65, 107, 238, 15, 27, 57, 17, 92, 198, 57, 57, 216, 242, 30, 170, 118, 204, 78, 105, 27, 39, 202, 93, 156, 175, 55, 95, 81, 42, 190, 28, 205, 196, 108, 122, 74, 227, 144, 48, 101, 62, 247, 62, 253, 125, 163, 20, 43, 248, 115, 165, 135, 4, 144, 8, 137, 138, 27, 216, 112, 138, 43, 175, 235, 142, 118, 191, 133, 179, 98, 217, 157, 218, 147, 50, 164, 237, 113, 97, 163, 216, 143, 187, 41, 209, 33, 143, 46, 237, 245, 219, 92, 40, 249, 39, 94, 229, 36, 34, 226, 57, 82, 24, 21, 98, 115, 44, 109, 152, 166, 57, 97, 92, 91, 60, 99, 94, 15, 224, 216, 67, 119, 28, 107, 40, 7, 48, 241, 149, 236, 237, 210, 194, 7, 133, 165, 248, 26, 241, 240, 247, 145, 105, 16, 149, 242, 205, 200, 168, 47, 53, 180, 238, 207, 165, 35, 35, 167, 26, 163, 67, 227, 57, 62, 188, 62, 71, 184, 196, 192, 183, 205, 183, 205, 201, 206, 74, 203, 54, 72, 55, 179, 180, 81, 192, 179, 164, 61, 165, 47, 63, 58, 27, 41, 0, 141, 72, 17, 30, 42, 112, 143, 255, 5, 71, 91, 244, 191, 248, 164, 249, 70, 103, 222, 92, 27, 26, 20, 156, 42, 35, 208, 44, 156, 0, 63, 171, 50, 15, 146, 213, 249, 166, 248, 168, 251, 170, 241, 220, 243, 110, 59, 36, 212, 112, 87, 116, 253, 70, 62, 141, 69, 131, 11, 50, 107, 222, 24, 82, 117, 161, 74, 166, 149, 176, 30, 57, 115, 172, 56, 20, 57, 150, 90, 234, 249, 225, 199, 57, 228, 140, 45, 232, 245, 86, 203, 18, 229, 64, 247, 68, 89, 123, 65, 238, 247, 197, 56, 74, 73, 253, 83, 216, 106, 155, 232, 150, 129, 75, 71, 56, 23, 228, 130, 239, 30, 78, 25, 200, 48, 110, 111, 48, 241, 175, 76, 104, 41, 98, 235, 143, 190, 31, 47, 78, 1, 130, 26, 50, 3, 112, 65, 182, 152, 224, 134, 228, 208, 236, 245, 36, 181, 58, 164, 58, 54, 215, 192, 99, 89, 163, 234, 88, 204, 139, 28, 13, 138, 203, 216, 180, 177, 59, 9, 188, 30, 223, 192, 16, 163, 215, 133, 230, 88, 248, 198, 38, 203, 31, 108, 77, 97, 242, 19, 32, 123, 82, 115, 217, 186, 62, 22, 213, 18, 124, 158, 114, 111, 189, 186, 57, 84, 129, 93, 178, 141, 92, 52, 14, 77, 201, 63, 3, 32, 11, 193, 229, 212, 51, 4, 21, 73, 143, 106, 82, 26, 69, 246, 189, 218, 1, 95, 111, 36, 164, 89, 119, 33, 217, 187, 169, 35, 251, 209, 94, 139, 196, 240, 63, 134, 13, 39, 103, 242, 186, 0, 203, 228, 89, 244, 195, 1, 225, 64, 139, 138, 129, 177, 66, 97, 18, 188, 84, 195, 219, 234, 219, 190, 101, 189, 164, 187, 135, 167, 36, 36, 38, 254, 129, 69, 8, 136, 33, 229, 14, 113, 125, 121, 125, 73, 73, 65, 126, 184, 54, 81, 155, 71, 116, 3, 248, 52, 56, 97, 89, 22, 211, 151, 159, 122, 37, 248, 27, 138, 161, 69, 115, 69, 228, 249, 22, 192, 128, 115, 132, 134, 114, 213, 39, 243, 136, 80, 86, 201, 43, 55, 4, 105, 38, 103, 122, 57, 177, 150, 169, 171, 196, 196, 80, 122, 234, 189, 236, 155, 239, 141, 85, 3, 28, 208, 182, 176, 200, 18, 171, 29, 16, 185, 206, 143, 62, 203, 135, 22, 7, 175, 195, 129, 166, 121, 110, 103, 120, 181, 188, 97, 214, 131, 7, 106, 41, 88, 203, 201, 157, 140, 143, 187, 183, 34, 140, 136, 60, 89, 175, 150, 113, 201, 4, 161, 116, 52, 11, 136, 225, 4, 131, 126, 175, 37, 85, 176, 121, 109, 101, 61, 75, 138, 1, 174, 95, 149, 28, 216, 55, 1, 199, 197, 246, 209, 226, 80, 199, 238, 214, 120, 165, 232, 48, 41, 234, 167, 68, 175, 142, 161, 66, 80, 213, 93, 138, 244, 193, 150, 155, 85, 41, 139, 24, 212, 107, 133, 220, 77, 89, 91, 47, 186, 158, 44, 204, 88, 125, 214, 146, 230, 95, 157, 244, 93, 130, 219, 38, 186, 243, 38, 58, 175, 205, 241, 220, 170, 217, 39, 45, 44, 188, 122, 48, 125, 25, 6, 128, 146, 194, 153, 19, 136, 145, 182, 96, 136, 62, 214, 133, 215, 77, 108, 21, 180, 209, 160, 47, 73, 22, 226, 169, 42, 220, 143, 193, 136, 35, 183, 39, 47, 251, 182, 175, 53, 156, 149, 146, 126, 220, 254, 32, 54, 179, 190, 41, 12, 8, 197, 9, 106, 24, 140, 25, 25, 156, 182, 149, 229, 62, 230, 134, 229, 75, 135, 124, 77, 236, 59, 189, 133, 125, 40, 142, 229, 141, 18, 184, 229, 144, 210, 146, 62, 39, 152, 160, 227, 129, 178, 150, 99, 41, 29, 67, 35, 172, 140, 32, 161, 78, 168, 45, 91, 177, 178, 81, 160, 169, 170, 21, 154, 0, 74, 205, 204, 97, 224, 166, 161, 91, 240, 191, 179, 180, 25, 177, 155, 166, 69, 173, 187, 144, 72, 3, 114, 208, 21, 171, 133, 178, 191, 184, 187, 188};
				for (int index = length - 1; index >= 0; index--)
				{
					// Each of the first length bytes is XORed with (index + length - seed) masked
					// to one byte. With length 1048 and seed 115, byte 0 is XORed with (0 + 1048 -
					// 115) & 255 = 933 & 255 = 165. Bytes past length are left as they are.
					data[index] ^= (byte)(index + length - seed & 255);
				}
				MemoryStream output = new MemoryStream();
				// The leaveOpen argument keeps the inner MemoryStream open after the DeflateStream
				// is disposed. The output stream is separate and is read afterwards.
				using (Stream input = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress, true))
				{
					byte[] buffer = new byte[1024];
					int read;
					// The loop copies in 1 KB chunks until the read returns 0, which marks the end
					// of the deflated data.
					while ((read = global::AssemblyLoader.ReadStream<Stream>(input, buffer, 0, buffer.Length, 'ɜ', 'ɩ')) > 0)
					{
						ResourceHelper.ResolverUtilities.WriteBytes<Stream>(output, buffer, 0, read, 906, 964);
					}
				}
				assembly = global::AssemblyLoader.LoadAssembly(ResourceHelper.ResolverUtilities.ReadStreamBytes<MemoryStream>(output, 813, 875), null, SecurityContextSource.CurrentAssembly, 709, 687) as Assembly;
				QueryDesignerBinder.SetDomainData<string, object, AppDomain>(domain, assemblyKey, assembly, 836, 883);
				string[] names = ResourceHelper.GetResourceNames<Assembly>(assembly, 'º', 184);
				for (int i = 0; i < names.Length; i++)
				{
					// Names are stored as both key and value, so repeated names only overwrite
					// each other.
					resourceNames[names[i]] = names[i];
				}
			}
			// The assembly is returned only when it actually contains the requested resource name.
			// A null result lets the runtime report the lookup as failed.
			if (resourceNames.ContainsKey(args.Name))
			{
				return assembly;
			}
			return null;
		}

		[SecuritySafeCritical]
		internal static string JoinStrings<T0, T1>(T1 first, T0 second, int check, char tag) where T0 : class where T1 : class
		{
			// Non-string arguments become null, and string.Concat treats null as empty.
			return string.Concat(first as string, second as string);
		}

		[SecuritySafeCritical]
		internal static AppDomain GetCurrentAppDomain(int check, int tag)
		{
			return AppDomain.CurrentDomain;
		}

		internal sealed class ResourceHelper
		{
			private static bool registered;

			private static readonly char[] keyChars;

			private static readonly char[] encodedStrings;

			private static readonly string[] stringCache;

			[SecuritySafeCritical]
			internal static void RegisterResourceResolver()
			{
				// Double-checked registration, so the handler is attached to the current domain
				// exactly once, even if several threads call this.
				if (registered)
				{
					return;
				}
				// Locking on the type object means any other code that locks this type shares this
				// lock.
				lock (typeof(ResourceHelper))
				{
					if (!registered)
					{
						registered = true;
						AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(AssemblyLoader.ResolveAssembly);
					}
				}
			}

			internal static string DecodeString(int selector, Assembly assembly, long check, int token)
			{
				// The offset into encodedStrings is the token XORed with a fixed value and the
				// selector. With token 561935895 and selector 5, the offset is 561935895 ^
				// 561935886 ^ 5 = 25 ^ 5 = 28.
				int offset = token ^ 561935886 ^ selector;
				char[] data = encodedStrings;
				// The cache slot comes from the same masked chars as the run header. With only two
				// slots, the index must decode to 0 or 1.
				int index = data[offset] ^ data[offset + 2];
				string cached = stringCache[index];
				if (cached != null)
				{
					return cached;
				}
				int position = offset;
				char mask = data[position];
				int header = data[position + 1] ^ mask;
				position += 3;
				// The low 5 bits and bits 6 through 15, shifted down by one, give the character
				// count. Bit 5 is left out of the count because it is the flag tested next.
				int count = header & 31 | (header & 65472) >> 1;
				if ((header & 32) != 0)
				{
					// When bit 5 of the header is set, one more masked char supplies the low 15
					// bits of a longer count.
					count = count << 15 | data[position++] ^ mask;
				}
				int keyLength = keyChars.Length;
				StringBuilder builder = new StringBuilder();
				for (int i = 1; i <= count; i++)
				{
					// Characters are read from the end of the run backwards. Each is unmasked with
					// both the run's first char and a key char picked by position, so the result
					// depends on this assembly's public key token.
					builder.Append((char)(mask ^ data[position + count - i] ^ keyChars[(i + position + 17) % keyLength]));
				}
				cached = builder.ToString();
				stringCache[index] = cached;
				return cached;
			}

			[SecuritySafeCritical]
			internal static Assembly GetRequestingAssembly<T0>(T0 args, char tag, short check) where T0 : ResolveEventArgs
			{
				return args.RequestingAssembly;
			}

			[SecuritySafeCritical]
			internal static bool TryInitStoredProcDesigner<T0>(T0 designer, short check, int tag) where T0 : VDTQueryDesigner
			{
				return designer.InitializeStoredProcQueryDesigner();
			}

			[SecuritySafeCritical]
			internal static void AttachServiceProvider<T0, T1>(T0 builder, T1 serviceProvider, int check, short tag) where T0 : QueryBuilderCtlWithToolBar where T1 : IServiceProvider
			{
				builder.ServiceProvider = serviceProvider;
			}

			[SecuritySafeCritical]
			internal static string[] GetResourceNames<T0>(T0 assembly, char tag, int check) where T0 : Assembly
			{
				return assembly.GetManifestResourceNames();
			}

			static ResourceHelper()
			{
				encodedStrings = new char[]{'쉞', '쉇', '쉞', '뵣', '貆', '뻉', '\uF651', 'ꉱ', 'ꑼ', 'ꕜ', '똙', '뵀', '貶', '뻇', '\uF672', 'ꉜ', 'ꐽ', 'ꕰ', '뙃', '뵀', '貆', '뺈', '\uF65B', 'ꉺ', 'ꑧ', 'ꕢ', '뙎', '뵲', 'ﯲ', 'ﯷ', 'ﯳ', '蒹', '딫', '蜹', '쿜', '鮞'};
				byte[] token = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
				int length = token.Length;
				char[] key = new char[length];
				for (int i = 0; i < length; i++)
				{
					int value = token[i] & 255;
					// Each token byte becomes a char holding the byte in its low 7 bits and the
					// byte shifted up by 7. An empty token gives an empty key, and the modulo in
					// DecodeString then divides by zero.
					key[i] = (char)(value ^ value << 7);
				}
				keyChars = key;
				stringCache = new string[2];
			}

			internal sealed class ResolverUtilities
			{
				[SecuritySafeCritical]
				internal static void ApplySupportedCommandTypes<T0>(T0 designer, CommandType[] commandTypes, int check, char tag) where T0 : InternalQueryDesigner
				{
					designer.SupportedCommandTypes = commandTypes;
				}

				[SecuritySafeCritical]
				internal static bool AssembliesDiffer<T0, T1>(T0 first, T1 second, int check, char tag) where T0 : Assembly where T1 : Assembly
				{
					return (Assembly)first != (Assembly)second;
				}

				[SecuritySafeCritical]
				internal static void WriteBytes<T0>(T0 stream, byte[] buffer, int offset, int count, short check, short tag) where T0 : Stream
				{
					stream.Write(buffer, offset, count);
				}

				[SecuritySafeCritical]
				internal static byte[] ReadStreamBytes<T0>(T0 stream, short check, short tag) where T0 : MemoryStream
				{
					return stream.ToArray();
				}
			}
		}

		internal sealed partial class QueryDesignerBinder
		{
			[SecuritySafeCritical]
			internal static void SetBuilderText<T0, T1>(T1 builder, T0 text, short check, int selector) where T0 : class where T1 : QueryBuilderCtlWithToolBar
			{
				// The selector XORed with check, minus 83, picks the property to set: 0 sets
				// ConnString, 1 sets InitDml and 2 sets ProviderInvariantName. Any other value
				// does nothing.
				switch ((selector ^ check) - 83)
				{
				case 0:
					// The as cast makes a non-string text argument store null rather than throw.
					builder.ConnString = text as string;
					break;
				case 1:
					builder.InitDml = text as string;
					break;
				case 2:
					builder.ProviderInvariantName = text as string;
					break;
				}
			}

			[SecuritySafeCritical]
			internal static bool TryInitQueryBuilder<T0>(T0 builder, int check, short tag) where T0 : QueryBuilderCtlWithToolBar
			{
				return builder.InitQueryBuilder();
			}
		}
	}
}
