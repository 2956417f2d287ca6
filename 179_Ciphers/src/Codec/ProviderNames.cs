/*
 * Holds four name strings for a provider and decides whether a given string identifies it. The
 * constructors fill the fields with decoded defaults, reuse one name for both Name and Label, or
 * take explicit values. MatchesName compares case-insensitively against Label, then Name, then the
 * composite from BuildName.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using nsoftware.Sys.Internal.Public;
using MelmeTro.core.j2cs;

namespace Codec {
	internal sealed class ProviderNames {

		public string Name;

		public string Title;

		public string Key;

		public string Label;

		static ProviderNames() {
			PacketCodec.RegisterResourceResolver();
		}

		public ProviderNames() {
			this.Name = StringResolver.Decode(8, typeof(ChunkReader), 2007796672, null);
			this.Title = StringResolver.Decode(7, typeof(IFullArchive), 2007796687, null);
			this.Key = StringResolver.Decode(5, typeof(StreamReader2), 2007796685, null);
			this.Label = StringResolver.Decode(7, typeof(FrameWriter), 2007796687, null);
		}

		public ProviderNames(string b) {
			this.Name = b;
			this.Title = StringResolver.Decode(0, typeof(PathHelper.ProviderKind), 2007796680, null);
			this.Key = StringResolver.Decode(2, typeof(AlgorithmIdentifier), 2007796682, null);
			this.Label = b;
		}

		/// <summary>
		/// Argument order differs from field order: b becomes Title and c becomes Name.
		/// </summary>
		public ProviderNames(string b, string c, string e, string h) {
			this.Name = c;
			this.Title = b;
			this.Key = e;
			this.Label = h;
		}

		/// <summary>
		/// Returns Key followed by Name. When Key is non-empty and does not already end with a
		/// decoded suffix, Name is first joined with a decoded separator so the two parts are not
		/// run together. An empty Key yields just Name.
		/// </summary>
		public string BuildName() {
			string text = this.Name;
			if (Block120.GetLength(this.Key, 313, 298) > 0
				&& !RoleGuard.EndsWithText(this.Key, CollectionVisitor.DecodeString(1539191347, 14, 1, '¨'), 449, 'ǭ')) {
				text = StreamWriter.JoinStrings(CollectionVisitor.DecodeString(1539191350, 14, 4, '%'), text, 439, 469);
			}
			return this.Key + text;
		}

		/// <summary>
		/// Each check ignores case, and the first match returns true.
		/// </summary>
		public bool MatchesName(string b) {
			if (Converter.GetEqualsIgnoreCase(this.Label, b)) {
				return true;
			}
			if (Converter.GetEqualsIgnoreCase(this.Name, b)) {
				return true;
			}
			return Converter.GetEqualsIgnoreCase(b, this.BuildName());
		}

		internal static string DecodeString<T0>(T0 b, byte[] c, char e, char h) where T0 : Encoding {
			return b.GetString(c);
		}

		/// <summary>
		/// c is cast to string and used as the method name, and e gives the parameter types. h and
		/// i are not used.
		/// </summary>
		internal static MethodInfo FindMethod<T0, T1>(T0 b, T1 c, Type[] e, short h, int i) where T0 : Type where T1 : class {
			return b.GetMethod((string)(object)c, e);
		}

		/// <summary>
		/// Fills c by reference and returns the result of RtlLib.SystemTimeToFileTime. e and h are
		/// not used.
		/// </summary>
		internal static bool ConvertFileTime(ref SYSTEMTIME b, ref MYFILETIME c, int e, int h) {
			return RtlLib.SystemTimeToFileTime(ref b, ref c);
		}

	}

}
