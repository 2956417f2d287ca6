namespace lordaro {
	//Save the personal drive id when we make a call to "me/drive" during a schema creation. So we don't do this again during requests.
	internal sealed class VfR : Jp {

		/// <summary>
		/// Created from the first drive row of a "me/drive" listing.
		/// </summary>
		internal VfR(string driveId, bool flag) {
			this.driveId = driveId;
			this.flag = flag;
		}
		public string M() {
			string result = driveId;
			return result;
		}
		/// <summary>
		/// Returns the flag given at construction.
		/// </summary>
		public bool W() {
			bool result = this.flag;
			return result;
		}
		public void XD(){

		}
		private string driveId;
		private bool flag;
	}
}
