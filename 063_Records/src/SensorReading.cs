namespace Records {
	class SensorReading
	{
		private int value;
		private byte status;
		public SensorReading()
		{
			// Starts both fields at zero.
			Reset();
		}

		private void Reset()
		{
			this.value = 0;
			this.status = 0;
		}

		/// <summary>
		/// Overwrites both fields from the source and always returns 0, because code is never
		/// changed.
		/// </summary>
		public int Load(ReadingSource source)
		{
			int code = 0;
			this.value = source.n();
			this.status = (byte)source.w();
			int result = code;
			return result;
		}
	}
}
