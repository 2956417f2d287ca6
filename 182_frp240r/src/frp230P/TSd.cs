/*
 * Variant of TSc whose connection factory builds TSB connections, so S3 staging and COPY settings
 * apply to every connection it creates.
 */
namespace frp230P
{
	//-------------------------------------------------------------------------
	internal class TSd : TSc
	{
		public TSd( Ha connectionContext ) : base(connectionContext) { }

		//---------------------------------------------------------------------
		protected internal override TSN RP( HR connectionProperties, int behaviour )
		{
			TSN rts = new TSB(connectionProperties, behaviour, this);
			return rts;
		}
	}
}
