/*
 * Declares a set of delegate signatures and one small struct nested in the partial class GJY, and
 * adds a static helper class GJq. Nothing here runs on its own: the delegates only fix the shapes
 * that callbacks must match, and GJq.w returns a constant.
 */
namespace fendavel {
	using System.Windows.Forms;
	using System.Data.Common;
	using System.Resources;
	using System.Security;
	using System.Net.Sockets;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Authentication;
	using Microsoft.Win32;
	
	using System.Data.Odbc;

	internal partial class GJY {
		/// <summary>
		/// The count is passed apart from the items array, and the signature does not force it to
		/// equal items.Length.
		/// </summary>
		public delegate void efr(
			GJY.eLI source,
			int count, 
			GJY.eLt[] items);
		public delegate void eft(
			object sender,
			int code, 
			string first, 
			string second,
			string third,
			string fourth);
		public delegate void efv(
			object sender, 
			string text, 
			long amount);
		public delegate void efw(
			object sender);
		/// <summary>
		/// The text is passed by ref, so a handler can replace the caller's string and not just
		/// read it.
		/// </summary>
		public delegate void efx(
			ref string text);
		public delegate void efz(
			GJY.eLI source);
		/// <summary>
		/// As a struct it is copied by value, so setting fields on a copy leaves the original
		/// unchanged; a default instance has g = 0 and i = null.
		/// </summary>
		public struct eow {
			public GJY.eov k;
			public int g;
			public string i;
		}
		public delegate void eqA(
			GJY.eAd item);
		public delegate void eqG(
			object state);
		public delegate int eqH();
		/// <summary>
		/// Gives back an int and also writes through result, so the caller receives two outputs.
		/// </summary>
		public delegate int eqI(
			GJY.eLH handle,
			ref GJY.etz result);
		public delegate bool eqL(
			GJY.eAd item);
		public delegate int eqM(
			byte[] buffer);
		public delegate bool eqN(
			GJY.eAd item);
		public delegate int eqP(
			GJY.eoe entry);
		public delegate void eqS(
			GJY.eoe entry,
			uint value);
		public delegate void eqU(
			GJY.eoe entry,
			int value);
		public delegate void eqY(
			GJY.eoe entry,
			GJY.eoA element,
			bool flag);
		public delegate GJY.eAd eqb(
			int index);
		/// <summary>
		/// The entry is passed by ref, so a handler may swap the caller's variable for another one.
		/// </summary>
		public delegate void eqc(
			ref GJY.eoe entry);
		public delegate int eqd(
			GJY.eLH handle,
			GJY.eNx options);
		public delegate int eqe(
			int value);
		public delegate int eqf();
		public delegate int eqk(
			object state);
		public delegate int eqo(
			GJY.eAd item);
		public delegate void eqq(
			GJY.eAd item);
		public delegate void eqt(
			GJY.eAd item);
		public delegate GJY.eoA eqv(
			GJY.eoe entry,
			uint offset,
			int length);
		public delegate void eqw(
			GJY.eoe entry,
			GJY.eoA element,
			uint offset,
			uint length);
		public delegate GJY.eoe eqx(
			int size,
			bool flag);
	}

	internal static class GJq {
		/// <summary>
		/// Always returns false, because the local is set once and never changed.
		/// </summary>
		public static bool w() {
			bool b = false;
			return b;
		}
	}
}
