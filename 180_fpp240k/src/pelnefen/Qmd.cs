/*
 * Works out how many characters of CSV text may go into one file so that its encoded bytes stay
 * near maxSize. At rows 100, 500 and 1000 it measures how much the encoding inflates the buffer
 * and lowers the limit; other rows reuse the last limit.
 */
using System.Text;

namespace pelnefen
{
internal class Qmd
{
    public Qmd (int maxSize, string encodingName)
    {
        this.maxSize = maxSize;
        this.encodingName = encodingName;
        this.currentLimit = maxSize;
    }

    /// <summary>
    /// Example: maxSize 1000, with 100 characters encoding to 120 bytes, gives overhead 0.2 and
    /// limit 800. Each cut starts from maxSize, so cuts do not compound; zero or negative overhead
    /// keeps maxSize.
    /// </summary>
    public int C (Feh buffer, int rowIndex)
    {
        int   limit = this.maxSize;
        bool  isCheckpoint = false;

        foreach(int checkpoint in checkpoints)
        {
            if (checkpoint == rowIndex)
            {
                isCheckpoint = true;
                break;
            }
        }

        int  result;

        if (!isCheckpoint)
        {
            result = this.currentLimit;
        }
        else
        {
            byte[]  bytes = Encoding.GetEncoding(this.encodingName).GetBytes(buffer.ToString());
            float   overhead = (float)(bytes.Length - buffer.H()) / (float)buffer.H();

            if (overhead > 0.00F)
            {
                limit = (int)(limit - limit * overhead);
            }

            this.currentLimit = limit;

            result = limit;
        }

        return result;
    }

    private int maxSize;
    private string encodingName;
    private int currentLimit;
    private static int[] checkpoints = new int[]{ 100, 500, 1000 };
}
}
