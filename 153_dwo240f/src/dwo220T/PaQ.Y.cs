/*
 * Binary node with optional left and right operands. It evaluates both and combines them through
 * Rv for Pw and RX for Pq. The child list is built lazily and rebuilt after any operand change.
 */
namespace dwo220T {
internal abstract class PaQ : Paj {
  protected PaQ(string name, PWn parent) : base(name, parent) { }
  internal void H(PWk operand) { this.left = operand; children = null;  }
  internal void Q(PWk operand) { right = operand; children = null;  }
  internal PWk C() { PWk result = left; return result; }
  internal PWk Q() { PWk result = right; return result; }
  public override gCx<PWk> Bg() {
    gCx<PWk> result;
    if (children != null) result = children;
    else {
      // With neither operand set, Bg returns null rather than an empty list, which C treats as a
      // leaf.
      if (this.left != null || this.right != null) {
        children = new gCx<PWk>();
        if (this.left != null) children.Add(this.left);
        if (this.right != null) children.Add(this.right);
      } result = children;
    } return result;
  } private gCx<PWk> children;
  public override void Ru(PWk oldChild, PWk newChild) {
    // Matches by identity; if left and right are the same object, both are replaced.
    if ((object)this.left == (object)oldChild) H(newChild);
    if ((object)right == (object)oldChild) Q(newChild);
  }
  public override bool Bh() { bool result = (this.left == null || this.left.Bh()) && (right == null || right.Bh()); return result; }
  public override void PX(Pat context) {
    if (this.left != null) this.left.PX(context);
    if (this.right != null) this.right.PX(context);
  }
  private PWk left;  private PWk right;
  protected override PWl Pi(Pag row) {
    // Both operands are required here, although Bh and PX accept missing ones.
    Pov.D( this.left != null && this.right != null); PWl result = this.Rv(this.left.Pw(row), this.right.Pw(row));
    return result;
  }
  public override PWl Pq(Pag row) {
    Pov.D( this.left != null && this.right != null); PWl result = this.RX(this.left.Pq(row), this.right.Pq(row));
    return result;
  }
  protected abstract PWl Rv(PWl leftValue, PWl rightValue);
  protected abstract PWl RX(PWl leftValue, PWl rightValue);
} // PaQ
}
