/*
 * Dictionary-encoding table of a field, where slot 4 holds the 64-bit dictionary id and slot 6 the
 * index type table.
 */
namespace dbo230h
{
  internal class KtG : KtW
  {
    public long E()
    {
      int offset = this.W(4);

      long rp = offset != 0 ? KCR.c(j, offset + this.t) : 0L;
      return rp;
    }

    public KtW B()
    {
      int offset = this.W(6);
      KtW rp;
      if (offset == 0)
      {
        // When there is no index type, Ktf.m falls back to signed 32-bit integers.
        rp = null;
      }
      else
      {
        rp = new KtW(this.P(offset + this.t), j);
      }
      return rp;
    }
  }
}
