/*
 * Defines an internal driver exception whose constructors forward a code, a message, or both to
 * DriverException.
 */
namespace OdbcDriver {
	#region ProviderException
	/// <exclude />
	internal class ProviderException: DriverException {
		/// <summary>
		/// The parameterless form passes code zero to the base.
		/// </summary>
		public ProviderException(): 
				base(0) {
		}
		public ProviderException(
				int code, 
				string message): 
				base(code, message) {
		}
		public ProviderException(
				string message): 
				base(message) {
		}
	}
	#endregion
}
