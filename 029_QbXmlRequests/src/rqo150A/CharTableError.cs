/*
 * Defines an error type derived from lNm that forwards both constructor arguments to the base
 * unchanged.
 */
namespace rqo150A {
	 class CharTableError : lNm {
		/// <summary>
		/// Static, so all instances share one array, which is null until something assigns it.
		/// </summary>
		internal static char[] Table;
		public CharTableError(int a, string b) : base(a, b) { }
	}
}
