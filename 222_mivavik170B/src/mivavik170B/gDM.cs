namespace mivavik170B {
	/// <summary>
	/// A class that represents an object container for parsed field values of a shell command.
	/// </summary>
	internal abstract class gDM {
		/// <summary>
		/// The parts of the command that name the collection.
		/// </summary>
		protected internal wgD<string> K;
		protected internal gDM(wgD<string> collectionParts){
			K = collectionParts;
		}
		/// <summary>
		/// Returns the parts of the collection name.
		/// </summary>
		public wgD<string> y(){
			wgD<string> result = K;
			return result;
		}
	}
}
