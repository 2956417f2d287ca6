namespace taldeza {
	/// <summary>
	/// TestConn
	/// </summary>
	internal class MFI : Mrb, qW, UU
	{
		#region MembersInterface Implementations

		private MLN context;

		public string QS() {
			string empty = "";
			return empty;
		} // function

		public void Va(MLN obj) {
			this.context = obj;
			n(context);

			string em = G(null, "ListTables");
			m.Qk("uri", em);
			m.Qk("repeatelement", "/");
			cfi.Clear();
			context.SC(new MFD(), m, this);
		} // function

		public void VQ(MIt row) {
			// Do nothing, as we don't do anything with the data except test the connection
		} // function

		#endregion MembersInterface Implementations
	} // class
} // namespace
