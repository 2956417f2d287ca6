/*
 * Abstract base for statements, holding shared expressions, flags and settings, with get/set pairs
 * and defaults that subclasses such as ERF override. v() and k() evaluate the r and cbu
 * expressions to integers, with -1 meaning the expression is absent or could not be evaluated. Sy
 * copies these shared fields for lG clones.
 */
using System;

namespace sx230X
{
	public abstract class ERh : EII
	{
		protected EvT cbu;

		protected EvT r;

		protected EvT J;

		protected ERK cbw;

		protected EvT cbx;

		protected EgZ c;

		public abstract void SO(EIZ<ERT> orderBy);

		public abstract EIZ<ERT> TS();

		protected bool cbv = false;

		protected ERh(IU context) : base(context)
		{
		}

		public virtual bool Tl()
		{
			bool flag = false;
			return flag;
		}

		public virtual void SB(bool value)
		{
		}

		public virtual EIZ<Ega> TT()
		{
			// Returns a new empty list on each call, so changes made to it are not kept.
			return new EIZ<Ega>();
		}

		public virtual EIZ<EvT> TI()
		{
			return new EIZ<EvT>();
		}

		public virtual bool TD()
		{
			bool flag = false;
			return flag;
		}

		public void W(bool value)
		{
			this.cbv = value;
		}

		public bool a()
		{
			return this.cbv;
		}

		public void d(EvT value)
		{
			this.r = value;
		}

		public EvT C()
		{
			return this.r;
		}

		public void Y(EvT value)
		{
			this.cbu = value;
		}

		public EvT i()
		{
			return this.cbu;
		}

		public void o(EvT value)
		{
			this.cbx = value;
		}

		public EvT Y()
		{
			return this.cbx;
		}

		public int v()
		{
			// Returns -1 when r is null or when evaluating it throws; -1 is also the argument
			// passed to Y.
			int result = -1;
			int result3;
			try
			{
				if (this.r != null)
				{
					int result2 = this.r.TR().Y(result);
					result3 = result2;
					return result3;
				}
			}
			catch (System.Exception)
			{
			}
			result3 = result;
			return result3;
		}

		/// <summary>
		/// Evaluates cbu the same way v() evaluates r, returning -1 on null or on an exception.
		/// </summary>
		public int k()
		{
			int result = -1;
			int result3;
			try
			{
				if (this.cbu != null)
				{
					int result2 = this.cbu.TR().Y(result);
					result3 = result2;
					return result3;
				}
			}
			catch (System.Exception)
			{
			}
			result3 = result;
			return result3;
		}

		public ERK d()
		{
			return this.cbw;
		}

		public void a(ERK value)
		{
			this.cbw = value;
		}

		public bool j()
		{
			return EmB.W(this.lK());
		}

		public void u(EgZ value)
		{
			this.c = value;
		}

		public EgZ P()
		{
			return this.c;
		}

		/// <summary>
		/// cbu, r, cbw, cbx and c are assigned by reference, while J goes through lG().
		/// </summary>
		protected override void Sy(EII other)
		{
			base.Sy(other);
			ERh source = (ERh)other;
			this.cbu = source.cbu;
			this.r = source.r;
			this.J = ((source.J == null) ? null : ((EvT)source.J.lG()));
			this.cbv = source.cbv;
			this.cbw = source.cbw;
			this.cbx = source.cbx;
			this.c = source.c;
		}
	}
}
