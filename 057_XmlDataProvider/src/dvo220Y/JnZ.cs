/*
 * Decrypts bytes read from H one at a time. Each byte is XORed with dpd.K(), and the resulting
 * plain byte is then passed to dpd.j, so bytes must be handled strictly in order. The constructor
 * consumes a 12-byte header through CheckHeader at once, so a wrong password fails with FF 105
 * before any data is read.
 */
namespace dvo220Y
{
internal sealed class JnZ : so
{
    internal so H = null;
    internal Jnb dpd = null;
    internal long K = 0;
    internal long j = 0;

    public JnZ(so input, byte[] password, long crc, long dosTime)
    {
        H = input;
        dpd = new Jnb(password);
        K = crc;
        j = dosTime;
        this.CheckHeader();
    }

    private void CheckHeader()
    {
        for (int i = 0; i < 12; i++)
        {
            int b = H.sB();
            if (i == 11)
            {
                // The 12th decrypted byte must equal either the top byte of the crc or bits 8 to
                // 15 of dosTime, e.g. dosTime 0x5A21 gives 0x5A.
                byte check = (byte)(b ^ dpd.K());
                byte crcByte = (byte)(K >> 24);
                byte timeByte = (byte)(j >> 8);
                if (check != crcByte && check != timeByte)
                {
                    throw new FF(105, "The password supplied is incorrect.");
                }
            }
            dpd.j((byte)(b ^ dpd.K()));
        }
    }

    public override int sB()
    {
        int b = H.sB();
        if (b == -1)
        {
            int end = -1;
            return end;
        }
        int plain = (b & 255) ^ dpd.K();
        dpd.j((byte)plain);
        int result = plain & 255;
        return result;
    }

    public override int r(byte[] buffer, int offset, int count)
    {
        int read = H.r(buffer, offset, count);
        for (int i = 0; i < read; i++)
        {
            buffer[offset + i] = (byte)(((int)buffer[offset + i]) & 255 ^ dpd.K());
            dpd.j(buffer[offset + i]);
        }
        int result = read;
        return result;
    }
}

} // end of namespace dvo220Y
