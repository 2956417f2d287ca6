using System.Data.Common;

namespace Formatters {
	/// <summary>
	///   A named record based on <see cref="NamedEntity"/>.
	/// </summary>
	sealed class NamedRecord : NamedEntity {
		/// <summary>
		///   Creates a new named record.
		/// </summary>
		/// <param name="id">The numeric identifier</param>
		/// <param name="name">The name</param>
		public NamedRecord(int id, string name)
			: base(id, name) 
    { }
	}
}
