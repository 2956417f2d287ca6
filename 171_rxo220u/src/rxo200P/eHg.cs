/*
 * A named-reference node whose target can be the eHy.t marker until it is first used. Resolve then
 * parses the stored formula in the stored scope and caches the result. Evaluation, c() and the
 * xM/xL/xT passes all go through Resolve. Text, moving and cloning keep this same node, so every
 * holder shares one target.
 */
namespace rxo200P
{
	internal sealed class eHg : eHy
	{
		private string name;

		private eHy target;

		private string formula;

		private string scope;

		public eHg(string name, eHy target, eWA workbook)
			: base(workbook)
		{
			this.name = name;
			this.target = target;
			formula = null;
			scope = null;
			l = workbook;
		}

		public eHg(string name, eHy target, eWA workbook, string formula, string scope)
			: base(workbook)
		{
			this.name = name;
			this.target = target;
			this.formula = formula;
			this.scope = scope;
			l = workbook;
		}

		protected internal override object wb(int row, int column, int sheet, eHc context)
		{
			if (target == null)
			{
				return null;
			}
			return Resolve().wb(row, column, sheet, context);
		}

		public override string DH(int row, int column, int sheet)
		{
			return name;
		}

		public string B()
		{
			return name;
		}

		public eHy c()
		{
			return Resolve();
		}

		public void r(eHy value)
		{
			target = value;
		}

		public string Q()
		{
			return scope;
		}

		public string U()
		{
			return formula;
		}

		public override eHy Dw(int row, int column, int sheet)
		{
			return this;
		}

		public override void xM(eWA.bM location)
		{
			if (target != null)
			{
				Resolve().xM(location);
			}
		}

		public override void xL(eWA.bM location)
		{
			if (target != null)
			{
				Resolve().xL(location);
			}
		}

		public override object Clone()
		{
			return this;
		}

		public override void xT()
		{
			if (target != null)
			{
				Resolve().xT();
			}
		}

		private eHy Resolve()
		{
			if (target == eHy.t)
			{
				// l.eho is false only during the parse and is restored on both the success path
				// and the eie path; a parsed eHX also gets r(l.ehr).
				bool saved = l.eho;
				l.eho = false;
				try
				{
					eHy parsed = l.c(formula, eWX.U(scope, 0));
					l.eho = saved;
					if (parsed == eHy.R)
					{
						throw new eie(508, "Unable to parse the reference or formula defined by {" + name + "}.");
					}
					if (parsed is eHX)
					{
						((eHX)parsed).r(l.ehr);
					}
					target = parsed;
				}
				catch (eie ex)
				{
					l.eho = saved;
					l.ehj.r().GE(ex.F(), ex.n());
					// Resolve parses only while target is eHy.t, so storing eHy.R stops later
					// reparsing; the eie is reported through l.ehj first.
					target = eHy.R;
				}
			}
			return target;
		}
	}
}
