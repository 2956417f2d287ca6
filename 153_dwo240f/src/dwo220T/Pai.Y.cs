/*
 * Base for nodes computed from a row: PE forwards to Pi, precision and scale report int.MaxValue,
 * Bc is null, and gu returns the node itself.
 */
namespace dwo220T {
internal abstract class Paj : PWu, PWk, PWn, PWE, PWl {
  protected Paj(string name, PWn parent) : base(name, parent) { }
  protected override PWl PE(Pag row) { PWl result = this.Pi(row); return result; }
  public override int BA() { int result = int.MaxValue; return result;  }
  public override int BZ() { int result = int.MaxValue; return result;  }
  public override string Bc() { string result = null; return result;  }
  public override PWn[] gu() { PWn[] result = new PWn[] { this }; return result; }
  protected abstract PWl Pi(Pag row);
} // Paj
}
