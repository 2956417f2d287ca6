namespace QueryEngine {
    /// <summary>
    /// Sealed class holding twelve static string-to-int dictionaries shared by the whole process;
    /// it has no instance state.
    /// </summary>
    internal sealed class FieldCache {
		
		/// <summary>
		/// The class assigns none of these fields, so each starts null; a reader must check for
		/// null or run after the code that fills it.
		/// </summary>
		internal static System.Collections.Generic.Dictionary<string, int> Lookup1;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup2;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup3;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup4;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup5;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup6;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup7;
  		internal static System.Collections.Generic.Dictionary<string, int> Lookup8;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup9;
  		internal static System.Collections.Generic.Dictionary<string, int> Lookup10;
        internal static System.Collections.Generic.Dictionary<string, int> Lookup11;
  		internal static System.Collections.Generic.Dictionary<string, int> Lookup12;
	}

}
