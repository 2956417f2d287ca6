/*
 * Float type fixed at precision 2 with no field or table, whose eV always uses the J version
 * table.
 */
namespace owo240q {
internal class RTi : RTW {
  // Constructors
  public RTi() : base(null) {}

  // Methods
  public override RvJ yQ() {
    return new RvW(null, yI());
  }

  protected internal override int eV(int version) {
    return J(version);
  }

  public override short yI() {
    return 2;
  }
}
}
