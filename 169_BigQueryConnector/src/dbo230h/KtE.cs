/*
 * Holds a start offset, a byte array and a version value, which the KtC and Ktx buffer readers
 * read their entries from.
 */
namespace dbo230h
{
  internal class KtE
  {
    protected internal int A;
    protected internal byte[] q;
    protected internal int D;

    public KtE(int start, byte[] buffer, int length)
    {
      A = start;
      q = buffer;
      D = length;
    }

    public void k()
    {
      q = null;
    }
  }
}
