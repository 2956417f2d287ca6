namespace ceo150m {
	using System;

	/// <summary>
	/// Registers the supported connection properties and the callback type for each operation.
	/// </summary>
	internal class fYo {
		public static bool K = false;
		public static bool f = false;
		public static string[] J = new string[] {};
		public static string[] n = null;
		public static fcj<string, System.Type> U = new fcj<string, System.Type>();
		public static fcj<string, System.Type> t = null;
		public static Yc D = new Yc();

		/// <summary>
		/// Initialize the static data.
		/// </summary>
		static fYo() {
			//Set the input that this callback will support.
			D.J("UseOAuth=*");
			D.J("XAuthProperties=User,Password");
			D.J("HasEmbeddedOAuthToken=True");

			// The registration runs once, when the type is first used.
			Go.m(new fYY());

			// Each statement kind is mapped to the type that handles it; lookups are by these
			// exact keys.
			U.H("MELMETRO.EXCHANGEADOOPS.SELECT", typeof(fYM));
			U.H("MELMETRO.EXCHANGEADOOPS.ADD", typeof(fYa));
			U.H("MELMETRO.EXCHANGEADOOPS.UPDATE", typeof(fYh));
			U.H("MELMETRO.EXCHANGEADOOPS.DELETE", typeof(fYv));
			U.H("MELMETRO.EXCHANGEADOOPS.EXECUTEOPERATION", typeof(fYG));
			U.H("MELMETRO.EXCHANGEADOOPS.TESTCONNECTION", typeof(fYl));
		}
	}
}
