namespace rxo220u
{
	/// <summary>
	/// This class defines the calculation environment that may be changed.
	/// </summary>
	internal class CalculationEnvironment
	{
		/// <summary>
		/// true if references are evaluated to the values of their cells,
		/// false if they are evaluated to ranges.
		/// </summary>
		private bool valueMode=true;

		/// <summary>
		/// the error evaluation mode.
		/// </summary>
		private bool errorMode=false;

		/// <summary>
		/// gets or sets whether references are evaluated to the values of their cells.
		/// </summary>
		public bool V ()
		{
			return this.valueMode;
			}
		public void V (bool value)
		{
			this.valueMode = value;
			}

		/// <summary>
		/// gets or sets the error evaluation mode.
		/// </summary>
		public  bool w ()
		{
			return errorMode;
		}
		public  void K (bool value)
		{
			errorMode=value;
		}
	}
}
