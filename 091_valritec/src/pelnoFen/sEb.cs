/*
 * Runs T and S, then calls Yd on the context with fq and q; rg returns empty text.
 */
namespace pelnoFen
{
  internal class sEb : scq, iU
  {
    // Methods

    public string rg()
    {
      string text = "";
      return text;
    }

    public void vd(sUx context)
    {
      T(context);
      scx operations = scx.V(this.L);
      this.S(operations);
      ((sUG) context).Yd(operations.fq(), this.q);
    }


    public sEb()
    {
    }
  }
}
