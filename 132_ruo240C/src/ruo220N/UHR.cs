/*
 * Collects command text in a buffer and runs it through the inherited G's pg call, returning a
 * reader over the result. The constructor seeds the buffer, G appends to it, and each run hands
 * over the contents and then calls rr on the buffer.
 */
namespace ruo220N {
  internal sealed class UHR : Uli {
    private readonly UlR commandBuffer;
    private readonly string commandText;
    public UHR(UeD a, Ult d, string e)
    : base(a, d) {
      this.commandBuffer = UlR.B();
      this.commandText = e;
      Uli.m(T, this.commandBuffer);
      this.G(e, false);
    }
    public override USb OT() {
      Uek query = base.G.pg(this.commandBuffer.ry(), 0, this.commandBuffer.d(), 1);
      this.commandBuffer.rr();
      USb MyReader;
      MyReader = new USD(query, this.D);
      UFj.j(170, MyReader.h());
      USb MyReader2 = MyReader;
      return MyReader2;
    }
    public USV m() {
      Uek query = base.G.pg(Uli.C(this.commandBuffer.ry(), this.D.rX()), 0, this.commandBuffer.d(), 1);
      this.commandBuffer.rr();
      USV MyReader = new USV(query, this.D);
      return MyReader;
    }
    /// <summary>
    /// Adds a leading semicolon only when d is true.
    /// </summary>
    public void G(string a, bool d) {
      bool _g = !d;
      if (!_g) {
        Uwt.t(this.commandBuffer, ";" + a);
      } else {
        Uwt.t(this.commandBuffer, a);
      }
    }
  }
}
