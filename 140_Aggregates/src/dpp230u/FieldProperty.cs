/*
 * Pairs a field with an array of values; oN deep-copies each value into a new array of the same
 * length, while the clone shares the original field reference.
 */
namespace dpp230u
{
  internal sealed class FieldProperty : GEl
  {
    private GFm field;

    private GXh[] values;

    public FieldProperty(GFm b, GXh[] c)
    {
      this.field = b;
      this.values = c;
    }

    public GFm Field()
    {
      GFm result = this.field;
      return result;
    }

    public GXh[] Values()
    {
      GXh[] result = this.values;
      return result;
    }

    public object oN()
    {
      GXh[] array = new GXh[this.values.Length];
      for (int i = 0; i < array.Length; i++)
      {
        array[i] = (GXh)this.values[i].oN();
      }
      FieldProperty copy = new FieldProperty(this.field, array);
      object result = copy;
      return result;
    }
  }
}
