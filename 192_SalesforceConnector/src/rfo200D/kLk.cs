/*
 * Declares delegate signatures nested in the partial class kLk for handlers, predicates,
 * evaluators, factories and converters over its nested types, plus a static class whose one method
 * reports a fixed flag value.
 */
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using EvdeFen.ODBCm.Salesforce;
using Microsoft.Win32;
using System.Web;
using System.Net.Security;
using System.Xml.Schema;

namespace rfo200D {
	internal partial class kLk {

		public delegate void ItemHandler (kLk.aah p0);
		
		public delegate bool ItemPredicate (kLk.aah p0);
		
		public delegate void EntryFlagsHandler (kLk.Dq p0, uint p1);
		
		public delegate void ItemCallback (kLk.aah p0);
		
		public delegate int ItemEvaluator (kLk.aah p0);
		
		public delegate int ObjectEvaluator (object p0);
		
		public delegate kLk.aah ItemFactory (int p0);
		
		public delegate kLk.Dq EntryFactory (int p0, bool p1);
		
		public delegate int IntMapper (int p0);
		
		public delegate kLk.DK EntryConverter (kLk.Dq p0, uint p1, int p2);
		
		/// <summary>
		/// The second argument is passed by reference, so an implementation can change the caller's
		/// value in place as well as return an int.
		/// </summary>
		public delegate int StateUpdater (kLk.zW p0, ref kLk.Oz p1);
		
		public delegate int EntryEvaluator (kLk.Dq p0);
		
		public delegate void EntryIndexHandler (kLk.Dq p0, int p1);
	}

	internal static class StaticFlags {
		
		/// <summary>
		/// Always returns false, because the local is set once and never reassigned.
		/// </summary>
		public static bool IsSet () {
			bool a;
			a = false;
			return a;
		}
	}
}
