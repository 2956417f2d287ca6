/*
 * Wraps PPY with an integer Multiplier that starts at 1. Each combining method compares
 * multipliers and then either hands the operand to the base y call or multiplies Multiplier by the
 * base w result. ToString renders through a PqY built from this instance and its Multiplier.
 */
namespace App.Reporting {
  internal sealed class Accumulator : PPY {
    internal int Multiplier = 1;

    internal Accumulator() : base() {
    }

    internal Accumulator(int length) : base(length) {
    }

    internal void MultiplyWith(Accumulator product) {
      if (Multiplier == product.Multiplier) {
        y((PPY) product);
      } else {
        Multiplier *= w((PPY) product);
      }
    }

    /// <summary>
    /// Unlike MultiplyWith, this tests Multiplier against 1 rather than against an operand
    /// multiplier.
    /// </summary>
    internal void ApplyOperand(PPY product) {
      if (Multiplier == 1) {
        y(product);
      } else {
        Multiplier *= w(product);
      }
    }

    /// <summary>
    /// The branches are the reverse of MultiplyWith: equal multipliers scale Multiplier by w, and
    /// unequal ones go to y.
    /// </summary>
    internal void MultiplyReversed(Accumulator dividend) {
      if (Multiplier == dividend.Multiplier) {
        Multiplier *= w((PPY) dividend);
      } else {
        y((PPY) dividend);
      }
    }

    public override string ToString() {
      PqY numExp = new PqY((PPY) this, Multiplier);

      string strExp = numExp.ToString();
      return strExp;
    } // ToString

  } // Accumulator
} // ns App.Reporting
