namespace owo240q
{
	/*===================================================================
	 *	This data reader overrides normal ResultSet logic for the purpose
	 *	of processing the results of staging commands such as PUT and GET.
	 *==================================================================*/
	internal sealed class RYT : eTe
	{
		
		/// <summary>
		/// This is deliberately empty.
		/// </summary>
		public override void nH()
		{
		}

		
		protected internal override Xf ne()
		{
			kp connection = this.G();
			mRL request = new mRL(chv, chw, null, null);
			// The connection executes the staging request and produces its result.
			e = dj(connection, request);

			Xf result = connection.Qg(this.e, chq, chu);

			return result;
		}
	}
}
