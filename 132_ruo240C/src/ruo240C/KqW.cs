using System;

namespace ruo240C;

internal class KqW : KYi
{
    private static System.Text.Encoding Ascii = System.Text.Encoding.ASCII;

    private static System.Text.Encoding Unicode = System.Text.Encoding.Unicode;

    private byte[] buffer;

    private int position;

    private int length;

    private int markPosition;

    private byte[] EmptyBuffer = new byte[0];

    public KqW(byte[] data)
    {
        // A null array is replaced by an empty buffer, so every read simply reaches the end.
        markPosition = -1;
        position = -1;
        if (data != null)
        {
            buffer = data;
            length = data.Length;
        }
        else
        {
            buffer = EmptyBuffer;
            length = 0;
        }
    }

    /// <summary>
    /// True while at least one unread byte remains.
    /// </summary>
    public bool TP()
    {
        return (position + 1) < length;
    }

    /// <summary>
    /// Advances first and then reads. At the end it throws IOException with ErrorMessages.xu, so
    /// the -1 is never returned and position is left past the end.
    /// </summary>
    public int TX()
    {
        position = position + 1;
        int value, result;
        if (position < length)
        {
            value = (255 & (buffer[position]));
        }
        else
        {
            value = -1;
            ThrowEndOfStream();
        }

        result = value;
        return result;
    }

    /// <summary>
    /// Two bytes, low byte first: 34 12 gives 0x1234.
    /// </summary>
    public int TK()
    {
        int b0 = TX();
        int b1 = TX();
        int result = ((b1 << 8) | b0);
        return result;
    }

    public int Tw()
    {
        int b0 = TX();
        int b1 = TX();
        int b2 = TX();
        int result = ((b2 << 16) | (b1 << 8) | b0);
        return result;
    }

    /// <summary>
    /// Four bytes, low byte first; a last byte of 0x80 or more makes the int negative.
    /// </summary>
    public int Tl()
    {
        int b0 = TX();
        int b1 = TX();
        int b2 = TX();
        int b3 = TX();
        int result = ((b3 << 24) | (b2 << 16) | (b1 << 8) | b0);
        return result;
    }

    /// <summary>
    /// The bytes are held as long so that shifts above 31 keep their bits.
    /// </summary>
    public long TY()
    {
        long b0 = TX();
        long b1 = TX();
        long b2 = TX();
        long b3 = TX();
        long b4 = TX();
        long b5 = TX();
        long b6 = TX();
        long b7 = TX();
        long result = ((b7 << 56) | (b6 << 48) | (b5 << 40) | (b4 << 32) | (b3 << 24) | (b2 << 16) | (b1 << 8) | b0);
        return result;
    }

    /// <summary>
    /// Reads four bytes through I, which interprets them in the machine's byte order.
    /// </summary>
    public float Tg()
    {
        float value = this.I();
        return value;
    }

    public double TV()
    {
        double value = x();
        return value;
    }

    /// <summary>
    /// Big-endian counterpart of TK: 34 12 gives 0x3412.
    /// </summary>
    public int TR()
    {
        int b0 = TX();
        int b1 = TX();
        int result = ((b0 << 8) | b1);
        return result;
    }

    public int TM()
    {
        int b0 = TX();
        int b1 = TX();
        int b2 = TX();
        int result = ((b0 << 16) | (b1 << 8) | b2);
        return result;
    }

    public int TN()
    {
        int b0 = TX();
        int b1 = TX();
        int b2 = TX();
        int b3 = TX();
        int result = ((b0 << 24) | (b1 << 16) | (b2 << 8) | b3);
        return result;
    }

    /// <summary>
    /// Big-endian counterpart of TY, with the first byte read becoming the most significant.
    /// </summary>
    public long TF()
    {
        long b0 = TX();
        long b1 = TX();
        long b2 = TX();
        long b3 = TX();
        long b4 = TX();
        long b5 = TX();
        long b6 = TX();
        long b7 = TX();
        long result = ((b0 << 56) | (b1 << 48) | (b2 << 40) | (b3 << 32) | (b4 << 24) | (b5 << 16) | (b6 << 8) | b7);
        return result;
    }

    /// <summary>
    /// Returns 0 without reading, so the position does not move; Te does the same for double.
    /// </summary>
    public float Tc()
    {
        float value = 0.0f;
        return value;
    }

    public double Te()
    {
        double value = 0.0d;
        return value;
    }

    /// <summary>
    /// Copies count bytes starting just after the last consumed byte, then advances the position by
    /// count.
    /// </summary>
    public byte[] uR(int count)
    {
        byte[] bytes = new byte[count];
        KtU.I(buffer, (position + 1), bytes, 0, count);
        position += count;
        byte[] result = bytes;
        return result;
    }

    /// <summary>
    /// Decodes count bytes starting just after the last consumed byte with the given encoding, then
    /// advances the position by count.
    /// </summary>
    public string RV(int count, System.Text.Encoding encoding)
    {
        string text = L(buffer, position + 1, count, encoding);
        position = position + count;
        string result = text;
        return result;
    }

    /// <summary>
    /// Consumes four bytes through uR and interprets them in the machine's byte order, as
    /// BitConverter does.
    /// </summary>
    public float I()
    {
        float value = BitConverter.ToSingle(uR(4), 0);
        return value;
    }

    public double x()
    {
        double value = BitConverter.ToDouble(uR(8), 0);
        return value;
    }

    ///<summary>
    /// Throws the IO exception for the end of the stream.
    ///</summary>
    ///<exception cref="System.IO.IOException">The end of the stream was reached.</exception>
    private void ThrowEndOfStream()
    {
        ThrowIOException((System.Exception)null);
    }

    ///<summary>
    /// Throws an IO exception with the message of the given exception,
    /// or with the end-of-stream message when none is given.
    ///</summary>
    ///<param name="error">The exception whose message is used.</param>
    ///<exception cref="System.IO.IOException">Always thrown.</exception>
    private void ThrowIOException(System.Exception error)
    {
        string message;
        if (error != null)
        {
            message = error.Message;
            throw new System.IO.IOException(message);
        }
        else
        {
            throw new System.IO.IOException(ErrorMessages.xu);
        }
    }

    /// <summary>
    /// Decodes a String from a byte array with the count bytes from the offset position.
    /// </summary>
    /// <param name="bytes">array of bytes to be decoded from</param>
    /// <param name="offset">index in bytes array to start decoding</param>
    /// <param name="count">number of bytes to decode from offset</param>
    /// <param name="encoding">Encoding format</param>
    /// <returns>decoded String</returns>
    /// <exception cref="System.IO.IOException">The bytes could not be decoded.</exception>
    public static string L(byte[] bytes, int offset, int count, System.Text.Encoding encoding)
    {
        string result;
        // A null array yields null instead of throwing, while decoding errors, such as a range
        // past the end of the array, become IOException.
        if (bytes == null)
        {
            result = null;
        }
        else
        {
            try
            {
                result = encoding.GetString(bytes, offset, count);
            }
            catch (System.Exception ex)
            {
                throw new System.IO.IOException(KaK.E(ex));
            }
        }

        return result;
    }
}
