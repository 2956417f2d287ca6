/*
 * Collects small helpers for the codec: ScaleFactor combines scale values by comparing factors,
 * ListViewHelper and the static setters change WinForms controls only when their two extra
 * arguments pass a XOR check, and NativeHandles turns a handle lookup into an exception when the
 * lookup reports zero. SecureRandom overrides Random so that its values come from a
 * RandomNumberGenerator, and Next and NextDouble share one 4-byte buffer.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Configuration.Install;
using MelmeTro;
using MelmeTro.core.j2cs;

namespace Codec {
	internal sealed class ScaleFactor : ScaleBase {
		static ScaleFactor() { PacketCodec.RegisterResourceResolver(); }

		internal sealed class MatchState {

			internal System.Text.RegularExpressions.MatchCollection Matches;

			internal int Index;

			internal string Text;

			internal MatchState() {}
		}

		internal int Factor = 1;

		internal ScaleFactor() { }

		internal ScaleFactor(int b) : base(b) { }

		/// <summary>
		/// Equal factors merge b into this instance; otherwise this factor is multiplied by
		/// GetFactor(b), so 2 and 3 give 2 * GetFactor(b).
		/// </summary>
		internal void CombineWith(ScaleFactor b) {
			if (Factor == b.Factor) {
				Merge(b);
			} else {
				Factor *= GetFactor(b);
			}
		}

		/// <summary>
		/// Merges only while this factor is still 1, and scales in every other case.
		/// </summary>
		internal void CombineWithBase(ScaleBase b) {
			if (Factor == 1) {
				Merge(b);
			} else {
				Factor *= GetFactor(b);
			}
		}

		/// <summary>
		/// Takes the opposite branches from CombineWith: equal factors multiply and unequal factors
		/// merge.
		/// </summary>
		internal void CombineWithBytes(ScaleFactor b) {
			if (Factor == b.Factor) {
				Factor *= GetFactor(b);
			} else {
				Merge(b);
			}
		}

		public override string ToString() {
			object b = new BitReader((ScaleBase)this, Factor);
			object c = DecodeException.Describe<object>((BitReader)b, 'ŀ', 'Ĝ');
			return c as string;
		}

		internal static void SetTabLocation<T0>(T0 b, Point c, char e, char h)
			where T0 : TabPage {
			// The location is set only when h XOR e equals 38; any other pair leaves the page
			// unchanged.
			if (((h ^ e) - 38) == 0) {
				((TabPage)b).Location = c;
			}
		}
	}

	internal sealed class ListViewHelper : DecodeException {
		static ListViewHelper() { PacketCodec.RegisterResourceResolver(); }

		public ListViewHelper(int b, string c) : base(b, c) { }

		internal static void SetAllowColumnReorder<T0>(T0 b, bool c, char e, int h)
			where T0 : ListView {
			if (((e ^ h) - 126) == 0) {
				b.AllowColumnReorder = c;
			}
		}

		internal static ListView.ColumnHeaderCollection GetColumns<T0>(T0 b, int c, short e)
			where T0 : ListView {
			object i;
			// Returns null instead of the collection when c XOR e is not 55.
			if (((c ^ e) - 55) == 0) {
				i = b.Columns;
			} else {
				i = null;
			}
			return i as ListView.ColumnHeaderCollection;
		}
	}

	internal sealed class NativeHandles {
		internal static IntPtr ResolveHandle(int b, string c) {
			IntPtr e = MelmeTro.core.j2cs.JavaHashtable.Ⴄ<string>(10, 0, IntPtr.Zero, b, c, 'À', 251);
			// When the HandlesEqual check against IntPtr.Zero passes, a DecodeException with code
			// 271 is thrown instead of returning the handle.
			if (Base64Helpers.HandlesEqual(e, IntPtr.Zero, 'Ĥ', 'ď')) {
				IComparable<string> h = StreamWriter.JoinStrings<string, string>(BlockTransformer.DecodeString(208581039, null, 19, 4), BlockCipher64.BuildErrorText(546, 636), 691, 721);
				throw new DecodeException(271, h as string);
			}
			return e;
		}

		public NativeHandles() { }

		static NativeHandles() { PacketCodec.RegisterResourceResolver(); }
	}

	internal sealed class SecureRandom
		: Random {

		private byte[] buffer;

		private CryptoProviders.CryptoSource cryptoSource;

		public override int Next() {
			// Refills the shared 4-byte buffer on every call, so the int is read from fresh bytes.
			WideKeyEncryptor.FillRandomBytes<Random>(this, this.buffer, 799, 873);
			return TeaCore.ReadInt(this.buffer, 0, 734, 674);
		}

		public override int Next(int b) {
			if (b < 0) {
				throw new ArgumentOutOfRangeException(NodeWriter.DecryptString(typeof(StringTokenEnumerator), 5, 2032559434, 'À'));
			}
			return DualKeyBlock.GenerateRandomValue<Random>(this, 0, b, 158, 247);
		}

		public override int Next(int b, int c) {
			if (b > c) {
				throw new ArgumentOutOfRangeException(NodeWriter.DecryptString(typeof(Crc32), 2, 2032559424, '8'));
			}
			// Computes b plus a drawn fraction times (c - b), minus 0.5, rounds it away from zero,
			// and then caps it at c with Math.Min; b == c yields b.
			int e = (int)Math.Min(DialogHelper.MaxValue(CbcEncryptor.RoundValue(b + MelmeTro.core.j2cs.DotNetOutputStream.Ⴐ<Random>(this, 'Ɩ', 384) * (c - b) - 0.5, 0, MidpointRounding.AwayFromZero, 'ǭ', 'Ơ'), b, 676, 749), (double)c);
			return e;
		}

		public override void NextBytes(byte[] b) {
			if (b == null) {
				// A null array raises ArgumentOutOfRangeException, not ArgumentNullException.
				throw new ArgumentOutOfRangeException(NumberHelper.DecodeText(2, 6, 1108397576));
			}
			CryptoSetup.GetBytes(cryptoSource.Generator, b, 0, b.Length);
		}

		public override double NextDouble() {
			WideKeyEncryptor.FillRandomBytes<Random>(this, this.buffer, 651, 765);
			uint b = Md5Hasher.ReadBlockWord(this.buffer, 0, 588, 'ȸ');
			// Dividing a uint by 2^32 keeps the result in [0, 1): 2147483648 gives 0.5.
			return b / 4294967296.0;
		}

		public SecureRandom() {
			cryptoSource = new CryptoProviders.CryptoSource();
			object b = CryptoSetup.CreateFromName(ConstantLookup.GetText(7, 824807517, 1));
			cryptoSource.Generator = b as RandomNumberGenerator;
			// Four bytes is the exact width read by Next and NextDouble.
			this.buffer = new byte[4];
		}

		internal static void SetCaretPosition<T0>(T0 b, int c, char e, int h)
			where T0 : TextBoxBase {
			if (((e ^ h) - 125) == 0) {
				b.SelectionStart = c;
			}
		}

		static SecureRandom() { PacketCodec.RegisterResourceResolver(); }
	}
}
