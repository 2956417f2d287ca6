/*
 * Abstract base for expression items that carry a name and a label plus an optional EII attached
 * through L and read back through p. Subclasses override PC to supply a source; Y and R read from
 * that source only when it is present. R builds a dotted name from the source's M text and this
 * item's name, falling back to the label. j delegates to the expression returned by PI, or yields
 * EqD.w() when there is none. vJ copies only the attached EII from another EIJ.
 */
using System;

namespace eg220n
{
	internal abstract class EIJ : EID, EnX
	{

		private readonly string name;
		private readonly string label;
		private EII info;
		public abstract bool Equals(string value);

		protected EIJ(string name, string label) : base()
		{
			this.name = name;
			this.label = label;
		}

		public virtual string K()
		{
			string result = name;
			return result;
		}

		public virtual string V()
		{
			string result = label;
			return result;
		}

		public virtual ERZ PC()
		{
			ERZ result = null;
			return result;
		}

		public string Y()
		{
			ERZ source = PC();
			string result;
			if (source != null)
			{
				result = source.x();
			}
			else
			{
				result = null;
			}

			return result;
		}

		public string R()
		{
			aKa builder = new aKa();
			ERZ source = PC();
			string result;
			if (source != null)
			{
				builder.Ey(source.M());
			}
			// The dot is added only when the source contributed text, e.g. prefix "t" and name "c"
			// give "t.c", while a missing source gives just "c".
			if (builder.e() > 0)
			{
				builder.Ey(".");
			}
			if (this.K() != null)
			{
				builder.Ey(this.K());
			}
			else if (this.V() != null)
			{
				builder.Ey(this.V());
			}
			result = builder.ToString();
			return result;
		}

		public virtual EID PI()
		{
			EID result = null;
			return result;
		}

		public virtual bool PJ()
		{
			bool result = false;
			return result;
		}

		public virtual bool PF()
		{
			bool result = true;
			return result;
		}

		public virtual EqD j()
		{
			EID expression = PI();
			EqD result;
			if (expression != null)
			{
				result = expression.Pl();
			}
			else
			{
				result = EqD.w();
			}

			return result;
		}

		public virtual EID Pm()
		{
			EID result = null;
			return result;
		}

		public virtual bool PT()
		{
			bool differs = false;
			bool result;
			// True only when both name and label exist and differ; if either is null the result is
			// false.
			if (this.K() != null && this.V() != null)
			{
				if (this.K().Equals(this.V()))
				{
					differs = false;
				}
				else
				{
					differs = true;
				}
			}

			result = differs;
			return result;
		}

		public EII p()
		{
			EII result = info;
			return result;
		}

		public void L(EII value)
		{
			info = value;
		}

		public void vn(Enw visitor)
		{
			visitor.vu(this);
		}

		protected override void vJ(EID source)
		{
			// The cast throws InvalidCastException when source is not an EIJ.
			EIJ other = (EIJ)source;
			this.info = other.info;
		}
	}
}
