namespace DataProvider
{
    /// <summary>
    /// Represents a public subkey packet.
    /// </summary>
    /// <remarks>
    /// <para>The Public-Subkey packet has exactly the same format as the Public-Key packet.</para>
    /// </remarks>
    internal sealed class PublicSubkeyPacket : PublicKeyPacket
	{
		/// <summary>
		/// Uses the same format as the public-key packet, only tag 14 instead of 6.
		/// </summary>
		public PublicSubkeyPacket()
		{
			SetTag(14);
		}
	}
}
