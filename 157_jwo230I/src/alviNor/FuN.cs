namespace alviNor
{
	internal sealed class FuN : Azz
	{
		/// <summary>
		/// Forwards d to the base with null first.
		/// </summary>
		public FuN(object d)
			: base(null, d)
		{
		}

		protected internal override ALv vvq()
		{
			// Each call creates a new FOP around this instance.
			ALv result = new FOP(false, this);
			return result;
		}
	}


}
