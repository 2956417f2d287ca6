/*
 * Declares delegate signatures nested in the partial SWI class for callbacks over objects, ints,
 * byte arrays and SWI's nested types; nothing here holds state or runs code.
 */
namespace dgp200P {
    internal partial class SWI {
		public delegate int ObjectToIntHandler (object p0);
		public delegate int IntToIntHandler (int p0);
		public delegate bool ItemPredicate (SWI.xt p0);
		public delegate void EntryIndexAction (SWI.zj p0, int p1);
		public delegate int ItemToIntHandler (SWI.xt p0);
		public delegate void ItemAction (SWI.xt p0);
		public delegate SWI.zj EntryFactory (int p0, bool p1);
		public delegate int BytesToIntHandler (byte[] p0);
		/// <summary>
		/// The ref parameter lets a handler replace the caller's array itself, not only change its
		/// elements.
		/// </summary>
		public delegate void BytesRefAction (ref byte[] p0);
		public delegate byte[] BytesTransform (byte[] p0, int p1);
		public delegate void ObjectAction (object p0);
		public delegate int IntProvider ();
		public delegate void IntArrayRefAction (ref int[] p0);
		public delegate void RecordRefAction (ref SWI.Zb p0);
		public delegate int[] IntArrayFactory (int p0);
		public delegate int IntGetter ();
		public delegate void ItemCallback (SWI.xt p0);
		/// <summary>
		/// A handler gives back an int and can also overwrite the caller's second argument through
		/// ref.
		/// </summary>
		public delegate int StateQueryHandler (SWI.Zt p0, ref SWI.abh p1);
	}
}
