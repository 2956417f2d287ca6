/*
 * A function-call node holding an eHN and an array of argument nodes. Evaluation, text, moving,
 * the xM/xL/xT passes and cloning all recurse into the arguments, and argument values are handed
 * to the eHN in order.
 */
namespace rxo200P
{
	internal sealed class eHP : eHy
	{
		private eHN function;

		private eHy[] arguments = new eHy[0];

		public eHP(eHN function, eHy[] arguments, eWA workbook)
			: base(workbook)
		{
			this.function = function;
			this.arguments = arguments;
			l = workbook;
		}

		/// <summary>
		/// Arguments are evaluated left to right. An eiW from any argument is returned at once
		/// unless function.Sw() is true, in which case it is passed on like any other value. Sy()
		/// then chooses between qR, which is given l.w, and Dy, which is given the cell position.
		/// </summary>
		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			context.d(function.l());
			context.o(function.xj());
			object[] values = new object[arguments.Length];
			for (int index = 0; index < arguments.Length; index++)
			{
				// This checks the argument node against the shared marker node.
				if ((object)arguments[index] == (object)eHy.L && !function.xb(index))
				{
					return eiW.S;
				}
				values[index] = arguments[index].wb(row, column, sheet, context);
				if (values[index] is eiW && !function.Sw())
				{
					return values[index];
				}
			}
			if (function.Sy())
			{
				return function.qR(values, l.w);
			}
			return function.Dy(values, row, column);
		}

		/// <summary>
		/// Writes the xx() text followed by the argument texts in parentheses, separated by commas
		/// with no spaces; for example, F with arguments rendered as 1 and A1 gives F(1,A1).
		/// </summary>
		public override string DH(int row, int column, int sheet)
		{
			HFe hFe = new HFe();
			hFe.zj(function.xx());
			hFe.zj("(");
			for (int index = 0; index < arguments.Length; index++)
			{
				if (index > 0)
				{
					hFe.zj(",");
				}
				hFe.zj(arguments[index].DH(row, column, sheet));
			}
			hFe.zj(")");
			return hFe.V();
		}

		public override eHy Dw(int row, int column, int sheet)
		{
			if (arguments == null || arguments.Length == 0)
			{
				return this;
			}
			for (int index = 0; index < arguments.Length; index++)
			{
				if (arguments[index] != null)
				{
					// Each moved argument is written back into this node's own array, and the new
					// eHP receives that same array, so both nodes share the moved arguments.
					arguments[index] = arguments[index].Dw(row, column, sheet);
				}
			}
			return new eHP(function, arguments, l);
		}

		public override void xM(eWA.bM location)
		{
			if (arguments == null || arguments.Length == 0)
			{
				return;
			}
			for (int index = 0; index < arguments.Length; index++)
			{
				if (arguments[index] != null)
				{
					arguments[index].xM(location);
				}
			}
		}

		public override void xL(eWA.bM location)
		{
			if (arguments == null || arguments.Length == 0)
			{
				return;
			}
			for (int index = 0; index < arguments.Length; index++)
			{
				if (arguments[index] != null)
				{
					arguments[index].xL(location);
				}
			}
		}

		public bool F()
		{
			if (function != null)
			{
				return function.SH();
			}
			return false;
		}

		/// <summary>
		/// Clones every argument, but shares the eHN and l with this node.
		/// </summary>
		public override object Clone()
		{
			eHy[] copies = new eHy[arguments.Length];
			for (int index = 0; index < arguments.Length; index++)
			{
				copies[index] = (eHy)arguments[index].Clone();
			}
			return new eHP(function, copies, l);
		}

		public override void xT()
		{
			if (arguments == null || arguments.Length <= 0)
			{
				return;
			}
			for (int index = 0; index < arguments.Length; index++)
			{
				if (arguments[index] != null)
				{
					arguments[index].xT();
				}
			}
		}
	}
}
