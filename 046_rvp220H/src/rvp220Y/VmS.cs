namespace rvp220Y {
  internal class VmS : Vkd {
    public FOV R;
    public  VmS() : base(){}
    public  VmS(SaX context) : base(context){}
    public  VmS(SaX context, bool flag) : base(context,flag){}
    public override void eie() {
      base.eie();
      R.I(C);
    }
    public override void zR(string text) {
      R.H(text);
    }
    /// <summary>
    /// Creates R from the context only on the first call; later calls reuse it.
    /// </summary>
    public override void zV(SaX context) {
      if((R==null))
        R = new FOV(context);
      R.A(true);
      R.FA(false);
      p(context);
      // A count of exactly 1 passes the lone element fh(0) to R.k; any other count, zero included,
      // hands all of f to R.S.
      if(((f.fK())==1))
        R.k(f.fh(0));
      else
        R.S(f);
      R.p(m);
      R.Z(l);
    }
    /// <summary>
    /// Null or non-Fbn values are ignored.
    /// </summary>
    public override void zJ(object value) {
      if(((value!=null)&&(value is Fbn)))
        R.r(((Fbn)value));
    }
    public override void eih() {
      // Same single-element split as in zV, applied to N.
      if(((N.fK())==1))
        R.v(J, N.fh(0), true);
      else
        R.F(J, N, true);
    }
    public override void Yc(char[] buffer, int offset, int count) {
      R.y(buffer, offset, count);
    }
    public override void eiU() {
      F = R.u();
      if((R!=null))
        R.r();
    }
  }
}
