namespace rxo220u
{
	/// <summary>
	/// This object represents a function abstract interface.
	/// The base class is common for all kinds of functions.
	/// </summary>
	internal abstract class WAV
	{


		/// <summary>
		/// Returns the name of the function.
		/// </summary>
		public abstract string PD ();

		/// <summary>
		/// Returns the number of parameters the function requires.
		/// </summary>
		public abstract int PI();

		/// <summary>
		/// true by default.
		/// </summary>
		public virtual bool j ()
		{
			bool result=true;
			return result;
		}
		
		/// <summary>
		/// false by default.
		/// </summary>
		public virtual bool PH ()
		{
			bool result=false;
			return result;
		}

		/// <summary>
		/// Shared instances of WVM, WVh and WVA.
		/// </summary>
		public  static WAV M = new WVM();


		public static WAV d = new WVh();

		public static WAV q = new WVA();


		protected WAV () {}
	}
}
