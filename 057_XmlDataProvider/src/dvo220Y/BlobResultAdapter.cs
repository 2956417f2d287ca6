namespace dvo220Y {
internal sealed class BlobResultAdapter : JRo {
  public BlobResultAdapter(JRP context, JhF factory) : base(context, factory) {
  }
  public override JXY gf(Jus source, gJZ options) {
    // The base result is cast to JRb, which throws InvalidCastException otherwise, then wrapped in
    // a new JhW.
    JRb baseResult=(JRb)base.gf(source, options);
    JXY result=new JhW(baseResult);
    return result;
  }
}
}
