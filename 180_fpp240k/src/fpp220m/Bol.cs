namespace fpp220m
{
    ///<summary>Provides the GSS authentication.</summary>
    internal sealed class Bol : BoS
    {
        ///<summary>Passes server data to the stream, or returns the first message when there is none.</summary>
        ///<param name="data">The data received from the server.</param>
        ///<returns>The message to send.</returns>
        public override byte[] ly(byte[] data)
        {
            byte[] message;
            // Server data is written to the stream and an empty reply is returned.
            if (data != null && data.Length != 0)
            {
                B().hy(data);
                message = new byte[0];
            }
            else
            {
                // With no server data, the first message comes from the stream, which must be a
                // ByS.
                message = ((ByS)B()).M();
            }
            return message;
        }
    }
}
