namespace ixberia {
	/// <summary>
	///  This class is a REST Handler.
	/// </summary>
	internal class IHF : IHA {
		/// <summary>
		/// Takes all its behaviour from IHA.
		/// </summary>
		public IHF() {
		}
	}
}
