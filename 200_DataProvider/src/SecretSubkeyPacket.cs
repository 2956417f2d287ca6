namespace DataProvider
{
	/// <summary>
	/// Secret-Subkey packet (Tag 7):
	/// Secret Subkey packets (tag 7) are exactly like and in the same
	/// format as Secret Key packets.
	/// </summary>
	internal sealed class SecretSubkeyPacket : SecretKeyPacket
	{
		/// <summary>
		/// The cast calls PacketBase.SetTag to set the real tag to 7. The SetTag declared on
		/// SecretKeyPacket would change the S2K usage instead.
		/// </summary>
		public SecretSubkeyPacket() : base()
		{
			((PacketBase)this).SetTag(7);
		}
	}
}
