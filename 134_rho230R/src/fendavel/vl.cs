/*
 * Produces this object's text from a vD built from it and t.
 */
namespace fendavel {
  internal class vl : vx {
    internal int t = 1;
    internal vl(){}

    public override string ToString() {
      // t is read at each call, so later changes show.
      vD ip=new vD(this,t);
      string r=ip.ToString();
      return r;
    }
  }
}
