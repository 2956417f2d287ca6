namespace QueryRewriting
{
    /**
     * <p>This class encapculates a public-key sub-key packet. The public-subkey packet occurs
     * after the main public key, and  is used for storing information about encryption
     * subkeys.</p>
     */
    internal sealed class PublicSubkeyPacket
        :PublicKeyPacket
    {
        /**
         * <p>Default constructor.</p>
         */
        public PublicSubkeyPacket()
        {
            // The only change from PublicKeyPacket is the tag; the body format and the fingerprint
            // are the same.
            this.SetTag(EvdeFenMdP.EvdeFenPacketTagType.EvdeFenPacketTagPublicKeySubK);
        }
    }
}
