namespace ralriRen
{
	/// <summary>
	/// Represents a named entry holding raw data.
	/// </summary>
	internal sealed class fCg : Bog
	{
		private string name = "";
		private byte[] data = new byte[]{};

		/// <summary>
		/// Creates a new instance of a named entry.
		/// </summary>
		public fCg(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		/// <summary>
		/// Gets the name of the entry.
		/// </summary>
		/// <returns>The name of the entry.</returns>
		public string x()
		{
			string result = name;
			return result;
		}

		/// <summary>
		/// Gets the raw data of the entry.
		/// </summary>
		/// <returns>Raw binary data.</returns>
		public byte[] c()
		{
			byte[] result = data;
			return result;
		}

		/// <summary>
		/// Sets the raw data of the entry.
		/// </summary>
		/// <param name="data">Raw binary data.</param>
		public void T(byte[] data)
		{
			// Stored through BoE.T, whereas the constructor stores the array it is given as it is.
			this.data = BoE.T(data);
		}

		/// <summary>
		/// Clones an object.
		/// </summary>
		/// <returns>The cloned object.</returns>
		public override object Clone()
		{
			// This is a shallow copy, so the clone and the original share the same data array.
			object result = this.MemberwiseClone();
			return result;
		}
	}
}
