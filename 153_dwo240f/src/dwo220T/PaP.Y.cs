/*
 * A list of PWl values that also carries a seed, a nesting level, a limit and an id taken from a
 * static counter. A value that is itself a Pag has its items copied in, one level deep. Copies
 * made through gB keep the seed and limit and raise the level by one. PK appends another row's
 * values and mixes that row's seed into this one through p.
 */
using System.Collections;
using System.Collections.Generic;
namespace dwo220T {
internal class PaP : gCx<PWl>, Pag, System.Collections.Generic.IList<PWl>, System.Collections.Generic.ICollection<PWl>, System.Collections.Generic.IEnumerable<PWl>, System.Collections.IEnumerable {
  private int seed;  private int level = 1;  private int limit = 0;  private int id = nextId++;
  private static int nextId = 0;
  public PaP(int seed) : base() { this.seed = seed; this.limit = seed; this.level = 1; }
  protected PaP(Pag source, int level) { foreach (PWl value in source) this.Pf(value);
    this.seed = source.gq(); this.limit = source.gh(); this.level = level; }
  public int gq() { int result = seed;  return result; }
  public int gP() { int result = this.level; return result; }
  public int gh() { int result = this.limit; return result; }
  public void Pj(int value) { this.limit = value;  }
  protected virtual PaP gm() { PaP result = new PaP((Pag)this, this.level + 1); return result; }
  public Pag gB() { Pag result = gm(); return result; }
  public virtual void Pf(PWl value) {
    if (value is Pag) { foreach (PWl item in (Pag) value) Add(item); }
    else { Add(value); }
  }
  public void Po(PWl value) { t(0, value); }
  public override int GetHashCode() {
    // List hash with multiplier 31, which changes with the contents; gg starts from seed + 1
    // instead, so rows that differ only in seed differ.
    int hash = 1; foreach (PWl item in this) hash = 31 * hash + ( item == null ? 0 : item.GetHashCode()); return hash;
  }
  public int gg() {
    int hash = seed + 1; foreach (PWl item in this) hash = 31 * hash + ( item == null ? 0 : item.GetHashCode()); return hash;
  }
  public void PK(Pag source) { foreach (PWl value in source) this.Pf(value); seed += (int)p(p(source.gq()) + 1000000L); }
  /// <summary>
  /// Values at or above prime pass through. Others are squared mod prime, and values above half of
  /// prime use prime minus that residue; p(3) is 9.
  /// </summary>
  private long p(long value) { long residue, result;
    if (value >= prime) result = value; else { residue = value * value % prime;
      result = value <= prime / 2L ? residue : prime - residue; } return result; }
  private static long prime = 4294967291L;
  public object BX() { object result = GetHashCode();  return result; }
  public int gE() { int result = this.id; return result; }
} // PaP
}
