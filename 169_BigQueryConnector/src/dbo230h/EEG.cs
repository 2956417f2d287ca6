namespace dbo230h
{
  internal sealed class EEG : jO
  {

    public readonly string A;

    public readonly KKq D;

    public readonly int[] ekd;

    public readonly int[] V;

    public readonly bool[] eke;

    public readonly int[] L;

    public readonly ESZ I;

    public readonly KtP d;

    public readonly string c;

    internal EEG(string streamName, KKq columnMapping, EKP columnInfo, ESZ schema, string format)
    {
      A = streamName;
      D = columnMapping;
      ekd = columnInfo.k();
      V = columnInfo.s();
      eke = columnInfo.N();
      L = columnInfo.z();
      I = schema;
      d = null;
      c = format;
    }

    internal EEG(string streamName, KKq columnMapping, EKP columnInfo, KtP schema, string format)
    {
      A = streamName;
      D = columnMapping;
      ekd = columnInfo.k();
      V = columnInfo.s();
      eke = columnInfo.N();
      L = columnInfo.z();
      I = null;
      d = schema;
      c = format;
    }

    public void rL()
    {
    }
  }
}
