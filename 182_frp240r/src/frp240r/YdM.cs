using System.Runtime.Versioning;
using System.Security.Principal;

namespace frp240r {
	/// <summary>
	/// Quotes SQL identifier using double quote.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Quotes SQL identifier using double quote.
	/// </para>
	/// </remarks>
	sealed class YdM : TdP {

		// Methods
		/// <summary>
		/// Returns the quote character used for identifiers.
		/// </summary>
		/// <returns>
		/// The quote character used for identifiers.
		/// </returns>
		/// <remarks>
		/// <para>
		/// Returns the quote character used for identifiers.
		/// </para>
		/// </remarks>
		public override char mi()
		{
			char mi = '"';
			return mi;
		}
		

	};
} // namespace
