/*
 * Clones itself through the protected constructor, and renders text by passing the value from ed,
 * cast to dGj and wrapped alone in a list, to the formatter returned by dsn.A.
 */
namespace eo160w {
  internal class dwF : dkn, dkG, deB, dek, del, deM {
    public dwF(dGj source, dek parent, dyx context) : base((dsB)source, parent, context) {
   }

    protected dwF(int index, dwh.qq.qV kind, dwF original) : base(index, kind, (dkG)original) {
   }

    protected override dky we(int index, dwh.qq.qV kind) {
      dky copy = new dwF(index, kind, this);
      return copy;
   }

    public override string eu() {
      dsn formatter = dsn.A();
      dsv<dsB> items = new dsv<dsB>();
      items.Add((dGj)(object)this.ed());
      string result = formatter.HH(items);
      return result;
   }

    /// <summary>
    /// Returns true unconditionally, whatever the instance's state.
    /// </summary>
    public override bool uw() {
      bool result = true;
      return result;
   }
 }
}
