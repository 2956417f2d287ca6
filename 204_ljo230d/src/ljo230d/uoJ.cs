/*
 * Pairs a mode with a level, both normalised at construction; the predicates test the mode and
 * Equals compares both fields.
 */
namespace ljo230d
{
	internal partial class uoJ
	{
		public uoJ(uoJ.lX kind) : this(kind, -1)
		{
		}

		private int level = -1;
		private uoJ.lX mode = (uoJ.lX)0;

		public uoJ(uoJ.lX kind, int value)
		{
			// Modes 1 and 4 raise the level to at least 1, so uoJ(1) and uoJ(1, 0) both give level
			// 1. Mode 2 with level 1 turns into mode 1, and other modes keep level -1.
			if (kind == (uoJ.lX)1 || kind == (uoJ.lX)4)
			{
				level = value;
				if (level <= 0)
				{
					level = 1;
				}
			}
			else if (kind == (uoJ.lX)2)
			{
				level = value;
				if (level == 1)
				{
					kind = (uoJ.lX)1;
				}
			}
			mode = kind;
		}

		public bool P()
		{
			bool result = !(mode == (uoJ.lX)0);
			return result;
		}

		public bool K()
		{
			bool result = mode == (uoJ.lX)1 || mode == (uoJ.lX)2;
			return result;
		}

		public bool e()
		{
			bool result = mode == (uoJ.lX)2;
			return result;
		}

		public bool r()
		{
			bool result = mode == (uoJ.lX)4;
			return result;
		}

		public int N()
		{
			int result = level;
			return result;
		}

		public override bool Equals(object other)
		{
			// Equality needs the same mode and level after normalisation, so uoJ(2, 1) equals
			// uoJ(1, 1).
			bool result = other is uoJ && ((uoJ)other).mode == mode && ((uoJ)other).level == level;
			return result;
		}
	}
}
