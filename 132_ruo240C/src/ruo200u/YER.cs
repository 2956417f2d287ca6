/*
 * Element with tag 4 whose Pr does not read its content. It sets y and advances the offset by ecb.
 */
namespace ruo200u
{
  internal sealed class YER : WQW
  {
    public YER() :

      base()
    {
      this.ebw = 4;
    }

    protected internal override int Pr(byte[] data, int offset)
    {
      this.y = true;
      return offset + this.ecb;
    }
  }
}
