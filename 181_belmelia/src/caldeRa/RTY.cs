/*
 * Supplies a fixed one-row, one-column table, the result typing of the SQL aggregate functions,
 * and a wrapper that hands visitors to a child node. RTY serves one row holding "1" under column
 * "id" of a table whose name ends in "#DUMMY", and its static checks recognise such names. RTL
 * makes sure each aggregate gets exactly one argument and derives the result column from that
 * argument. SUM and the AVG family override how the result type code is chosen.
 */
using System;
using ceo2186;
using ceoF67A;
using ceoFg6a;
using EvdeFen.Client.System.Action;
namespace caldeRa
{
	class RTY : GF
	{
		object[] rows;

		kUY[] columns;

		private int current;

		public static RTY Y()
		{
			RTY result = new RTY();
			return result;
		}

		private RTY()
		{
			rows = new object[1]{new object[1]
			{ "1"}
			};
			columns = new kUY[1]{khN.i(0, "#DUMMY", "#DUMMY", "id", "id"
            , new kUY("id", 16, 0)) 
			};
            // -1 means "before the first row"; the first OM call moves it to 0.
            current = -1;
		}

		public static bool p(kbk node)
		{
			bool result = W(node.q());
			return result;
		}

		public static bool W(String tName)
		{
			bool result = tName != null && tName.EndsWith("#DUMMY");
			return result;

		}

		public static GF A()
		{
			GF result = Y();
			return result;
		}



		public bool Oj()
		{
			bool result = false;
			return result;
		}

		public bool OM()
		{
			// Returns true only on the step from -1 to 0, so a cursor loop sees exactly one row.
			// Later calls keep incrementing and return false.
			bool result = (current = current + 1) == 0;
			return result;
		}

		/// <summary>
		/// Only -1 is accepted as a position: it rewinds, so OM yields the row again. Any other
		/// value leaves current unchanged and returns false.
		/// </summary>
		public bool On(int newCurrent)
		{
			bool result;
			if (newCurrent == -1)
			{
				current = -1;
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void Or()
		{
		}

		public kUY[] Ot()
		{
			kUY[] result = columns;
			return result;
		}

		public object Oh(int i)
		{
			// Reads column i of the only row. With a single column, only i = 0 returns "1"; every
			// other index returns null.
			object result = i >= 0 && i < OD() ? ((object[])rows[0])[i] : null;
			return result;
		}

		public object vB(int j, int i)
		{
			// The row index i is not consulted; column j is read from the single row, as in Oh.
			object result = j >= 0 && j < OD() ? ((object[])rows[0])[j] : null;
			return result;
		}

		public int OD()
		{
			int result = columns.Length;
			return result;
		}

		public int OB()
		{
			int result = -1;
			return result;
		}

		public void OP(hC hC)
		{
		}
	}
}
namespace caldeRa
{
	abstract class RTL : bO
	{
		public static String p = "AVG";

		public static String O = "STDEV";

		public static String c = "STDEVP";

		public static String t = "VAR";

		public static String h = "VARP";

		public static String Y = "MEDIAN";

		public static String V = "SUM";

		public static String f = "MAX";

		public static String g = "MIN";

		public static String b = "COUNT";

		public static String X = "COUNT_BIG";

		protected RTL(String aFuncName, int funcId)
            : base(aFuncName, funcId, 1, 1)
		{
			fixedId = funcId;
		}

		/// <summary>
		/// -99 means no fixed result type. The initializer runs before the constructor body, so the
		/// funcId overload replaces it while the name-only overload keeps it.
		/// </summary>
		private readonly int fixedId = -99;

		protected RTL(String aFuncName)
            : base(aFuncName, -99, 1, 1)
		{
		}

		protected virtual ksG FF(ksG[] cmp)
		{
			kUY d = cmp[0].PQ();
            ksG result;
			if (d == null)
			{
        result = null;
      }
      else
      {
        // The result column takes the argument's type code unless fixedId is set, so COUNT over
        // any argument yields type code 11. d.I() is carried over from the argument.
        result = new ksT(new khN(-1, "", "", "", "", at(), at(), (fixedId != -99) ? fixedId : d.R(), 0, d.I(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
      }
      return result;
		}

		public override bool nO()
		{
			bool result = true;
			return result;
		}

		public override Object kw(ZZ aAsgTrace, Object[] argv)
		{
			Object result = null;
			return result;
		}

		public override bool az()
		{
			bool result = true;
			return result;
		}

		public override bool nL()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Rejects any call without exactly one argument. When FF returns null, the result falls
		/// back to the argument's kbE type, or kbE.T() if it has none.
		/// </summary>
		public override ksG ah(ksG[] cmp)
		{
			ksG result;
			if (cmp.Length != 1)
			{
				throw new Exception("Wrong list of parameters in the aggregate function " + at());
			}

			ksG val = FF(cmp);
			if (val != null)
			{
				result = val;
			}
			else
			{
				kbE tpe = cmp[0].Px();
				if (tpe == null)
				{
					tpe = kbE.T();
				}

				result = new ksT(null, tpe);
			}

			return result;
		}
	}
	sealed class RTE : RTL
	{
		public RTE()
            : base(RTL.b, 11)
		{
		}
	}
	sealed class RTa : RTL
	{
		public RTa()
            : base(RTL.X, 12)
		{
		}
	}
	sealed class RTb : RTL
	{
		public RTb()
            : base(RTL.V)
		{
		}

		protected override ksG FF(ksG[] cmp)
		{
			kUY d = cmp[0].PQ();
            ksG result;
			if (d == null)
			{
        result = null;
      }
      else
      {
				// Type code 2 becomes 11, and 10 or 11 become 12; other codes pass through. For
				// example, an argument of type 10 sums to type 12.
				int type2 = d.R();
				int num = type2;
				if (num != 2) {
					if (num == 10 || num == 11) {
						type2 = 12;
					}
				}
				else
				{
					type2 = 11;

        }
        result = new ksT(new khN(-1, "", "", "", "", at(), at(), type2, 0, d.I(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
      }
      return result;
		}
	}
    class RTV : RTL
	{
		public RTV()
			: base(RTL.p)

		{
		}

		protected RTV(String aFuncName)
			: base(aFuncName)
		{
		}

		protected override ksG FF(ksG[] cmp)
		{

            ksG result;

			kUY d = cmp[0].PQ();
			if (d == null)
			{
                result = null;
            }
            else
            {
				// Any argument type other than 7 becomes 8. AVG and the MEDIAN, STDEV, STDEVP, VAR
				// and VARP subclasses share this rule.
				int type = d.R();
				if (type != 7)
				{
					type = 8;
				}

                result = new ksT(new khN(-1, "", "", "", "", at(), at(), type, 0, d.I(), 0, 0, false, false, false, true, true, false, false, null, null, null), null);
			}

            return result;
		}
	}
	sealed class RTj : RTV
	{
		public RTj()
            : base(RTL.Y)
		{
		}
	}
	sealed class RTI : RTV
	{
		public RTI()
            : base(RTL.O)
		{
		}
	}
	sealed class RTd : RTV
	{
		public RTd()
            : base(RTL.c)
		{
		}
	}
	sealed class RTU : RTV
	{
		public RTU()
            : base(RTL.t)
		{
		}
	}
	sealed class RTh : RTV
	{
		public RTh()
            : base(RTL.h)
		{
		}
	}
	/// <summary>
	/// MIN and MAX keep fixedId at -99, so their result keeps the argument's type code.
	/// </summary>
	sealed class RTF : RTL
	{
		public RTF()
            : base(RTL.g)
		{
		}
	}
	sealed class RTO : RTL
	{
		public RTO()
            : base(RTL.f)
		{
		}
	}
}
namespace caldeRa
{
	abstract class RPk<TNode>
    : RTZ<TNode>
	{
    private RTZ<TNode> r;

    public RPk(RTZ<TNode> aChild) {
      r = aChild;
    }

    protected abstract void Fw<TResult>(RYq<TResult, TNode> aVisitor);

    /// <summary>
    /// Fw runs only for a non-null visitor; a null visitor is ignored. Exceptions from Fw propagate
    /// unchanged through the rethrow.
    /// </summary>
    public void Fs<TResult>(RYq<TResult, TNode> aVisitor) {
      try {
        if (aVisitor != null) {
          Fw<TResult>(aVisitor);
        }
      }
      catch (Exception) {
        throw;
      }
    }

    public RTZ<TNode> wt() {
      RTZ<TNode> result = r;
      return result;
    }

  }
}
