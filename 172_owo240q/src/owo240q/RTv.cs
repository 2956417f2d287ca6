/*
 * Float type fixed at precision 1 with no field or table, whose eV always uses the a version
 * table.
 */
namespace owo240q {
internal class RTv : RTW {
  // Constructors
  public RTv() : base(null) {}

  // Methods
  public override RvJ yQ() {
    return new RvW(null, yI());
  }

  protected internal override int eV(int version) {
    return a(version);
  }

  public override short yI() {
    return 1;
  }
}
}
