/*
 * Builds the ordered list of buffer layouts a field type needs. T dispatches on the type's runtime
 * class, reads a width, precision, unit or mode from it where needed, and returns validity plus
 * one data buffer (FixedWidth), validity, offset and 8-bit data (VariableWidth), or a custom list;
 * a() reports how many were chosen. Unknown types, units, precisions and modes throw
 * NotImplementedException, while unsupported integer or time widths throw ArgumentException from
 * BufferLayout.u.
 */
using System;

namespace owo240q {
internal class Rvp {
  // Constructors
  private Rvp(epX<BufferLayout> layouts) {
    bufferLayouts = layouts;
  }

  // Methods
  public static Rvp T(RTp type) {
    // The is-checks run in order, so RTi and RTv, being RTW subclasses, reach the RTW branch.
    if (type is Rvm) {
      return new Rvp(new epX<BufferLayout>());
    } else if (type is RTh) {
      RTh intType = (RTh) type;

      // The integer bit width must be 8, 16, 32, 64 or 128, or BufferLayout.u throws.
      return FixedWidth(BufferLayout.u(intType.v()));
    } else if (type is RTW) {
      RTW floatType = (RTW) type;
      int bits = 0;
      int precision = floatType.yI();
      // Precision maps to width as Iv.efL 16, Iv.eft 32 and Iv.q 64 bits.
      switch (precision) {
        case (short) Iv.efL:
        {
          bits = 16;
          break;
        }

        case (short) Iv.eft:
        {
          bits = 32;
          break;
        }

        case (short) Iv.q:
        {
          bits = 64;
          break;
        }

        default:
        {
          throw new NotImplementedException(
              "Unsupported Precision: " + precision);
        }

      }
      return FixedWidth(BufferLayout.u(bits));
    } else if (type is RTJ || type is Rvf) {
      return VariableWidth();
    } else if (type is RTk) {
      return FixedWidth(BufferLayout.E());
    } else if (type is RTQ) {
      // This type always uses 128-bit values, the widest width BufferLayout.u allows.
      return FixedWidth(BufferLayout.u(128));
    } else if (type is RTa) {
      RTa dateType = (RTa) type;
      int dateUnit = dateType.yA();
      switch (dateUnit) {
        case (short) xd.efL:
        {
          return FixedWidth(BufferLayout.u(32));
        }

        case (short) xd.eft:
        {
          return FixedWidth(BufferLayout.u(64));
        }

        default:
        {
          throw new NotImplementedException(
              "Unknown date unit " + dateUnit);
        }

      }
    } else if (type is RvN) {
      RvN timeType = (RvN) type;

      // R() is 32 when W.J(6) is 0, so a time field without a stored width gets a 32-bit data
      // buffer.
      return FixedWidth(BufferLayout.u(timeType.R()));
    } else if (type is RvG || type is RTs) {
      return FixedWidth(BufferLayout.u(64));
    } else if (type is RTc) {
      RTc intervalType = (RTc) type;
      switch (intervalType.P()) {
        case (short) Iu.efL:
        {
          return FixedWidth(BufferLayout.u(32));
        }

        case (short) Iu.eft:
        {
          return FixedWidth(BufferLayout.u(64));
        }

        case (short) Iu.q:
        {
          return FixedWidth(BufferLayout.u(128));
        }

        default:
        {
          throw new NotImplementedException(
              "Unknown interval unit " + intervalType.P());
        }

      }
    } else if (type is RvB || type is Rve || type is RTL) {
      // Validity then offset, with no data buffer.
      epX<BufferLayout> layouts = new epX<BufferLayout>();
      layouts.Add(BufferLayout.D());
      layouts.Add(BufferLayout.b());

      return new Rvp(layouts);
    } else if (type is RvR || type is RTT) {
      epX<BufferLayout> layouts = new epX<BufferLayout>();
      // Validity alone, with no offset buffer.
      layouts.Add(BufferLayout.D());

      return new Rvp(layouts);
    } else if (type is RvO) {
      RvO unionType = (RvO) type;
      epX<BufferLayout> layouts = new epX<BufferLayout>();
      switch (unionType.u()) {
        case (short) Iw.efL:
        {
          layouts.Add(BufferLayout.P());
          break;
        }

        case (short) Iw.eft:
        {
          // The Iw.eft layout depends on the metadata version from type.i.L(): 4 gives type ids
          // and offsets, 3 puts validity in front of those, 2 gives type ids only, and any other
          // version leaves the list empty.
          int version = type.i.L();
          if (version == 4) {
            layouts.Add(BufferLayout.P());
            layouts.Add(BufferLayout.b());
          } else if (version == 3) {
            layouts.Add(BufferLayout.D());
            layouts.Add(BufferLayout.P());
            layouts.Add(BufferLayout.b());
          } else if (version == 2) {
            layouts.Add(BufferLayout.P());
          }
          break;
        }

        default:
        {
          throw new NotImplementedException(
              "Unsupported Union Mode: " + unionType.u());
        }

      }
      return new Rvp(layouts);
    } else if (type is RTD) {
      RTD binaryType = (RTD) type;
      // Example: u() of 16 gives a 128-bit data layout; since this is a new instance and not a
      // preset, BufferLayout.u's width check does not apply, and a u() of 0 gives width 0.
      return FixedWidth(new BufferLayout(1, binaryType.u() * 8));
    } else if (type is RTz || type is RTY) {
      return VariableWidth();
    } else {
      throw new NotImplementedException(
          "Unsupported type: " + type.GetType().Name);
    }
  }

  public int a() {
    // For example, 0 for Rvm, 2 for fixed-width types and 3 for variable-width ones.
    return bufferLayouts.HF();
  }

  private static Rvp VariableWidth() {
    epX<BufferLayout> layouts = new epX<BufferLayout>();
    layouts.Add(BufferLayout.D());
    layouts.Add(BufferLayout.b());
    layouts.Add(BufferLayout.v());

    return new Rvp(layouts);
  }

  /// <summary>
  /// Validity always comes first, so index 1 holds the data buffer.
  /// </summary>
  private static Rvp FixedWidth(BufferLayout dataLayout) {
    epX<BufferLayout> layouts = new epX<BufferLayout>();
    layouts.Add(BufferLayout.D());
    layouts.Add(dataLayout);

    return new Rvp(layouts);
  }

  private epX<BufferLayout> bufferLayouts;
}
}
