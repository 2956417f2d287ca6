namespace taldeza {
	/// <summary>
	/// ListTables
	/// </summary>
	internal class MFW : Mrb, qW
	{
		public string QS()
		{
			string str = "";
			return str;
		} // function

		public void Va(MLN obj)
		{
			w = obj;
			n(w);
			cfi.Clear();
			w.kY(new Mbj(), m);
		} // function
	} // class
} // namespace
