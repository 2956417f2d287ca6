/*
 * Abstract base for query nodes that carry a row limit, a row count, a page value, an alias, a
 * hierarchy and a boolean flag. Limit and row count can be read as expressions or as integers: R
 * and a evaluate the expression and fall back to -1. Several virtual members return false or a new
 * empty list by default, for subclasses to override. vI copies these fields when a subclass clones
 * itself, and vF and Pv are left to subclasses.
 */
using System;

namespace eg220n
{
	/// <summary>
	/// Specialized expression that defines data access, managed from queries to metadata tables.
	/// <para>This class is not thread-safe.</para>
	/// </summary>
	internal abstract class ERR : EnZ
	{

		/// <summary>
		/// eqn is written by V and read by N and a; J is written by w and read by B and R; eqo is
		/// only copied by vI in this class.
		/// </summary>
		protected EID eqn;
		protected EID J;
		protected EID eqo;
		protected Eqa eqq;
		protected EID eqr;
		protected ERP eqs;
		protected bool eqp = false;

		protected ERR(cIP pScopeFactory) : base(pScopeFactory)
		{
		}

		public virtual bool PX()
		{
			bool result = false;
			return result;
		}

		public virtual void vm(bool value)
		{
		}

		public virtual EIT<Eoo> PP()
		{
			EIT<Eoo> result = new EIT<Eoo>();
			return result;
		}

		public virtual EIT<EID> Ph()
		{
			EIT<EID> result = new EIT<EID>();
			return result;
		}

		public virtual bool Pb()
		{
			bool result = false;
			return result;
		}

		public void p(bool value)
		{
			this.eqp = value;
		}

		public bool O()
		{
			bool result = eqp;
			return result;
		}

		public void w(EID limit)
		{
			J = limit;
		}

		public EID B()
		{
			EID result = J;
			return result;
		}

		public void V(EID rowCount)
		{
			eqn = rowCount;
		}

		public EID N()
		{
			EID result = eqn;
			return result;
		}

		public void c(EID rowPage)
		{
			eqr = rowPage;
		}

		public EID M()
		{
			EID result = eqr;
			return result;
		}

		/// <summary>
		/// Passes -1 as the fallback to c, so a missing limit, an unusable value or any exception
		/// during evaluation all yield -1.
		/// </summary>
		public int R()
		{
			int result = -1;

			try
			{
				if (null != J)
				{
					result = J.Pl().c(result);
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		/// <summary>
		/// Same rule as R, applied to the row-count expression.
		/// </summary>
		public int a()
		{
			int result = -1;

			try
			{
				if (null != eqn)
				{
					result = eqn.Pl().c(result);
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		public Eqa t()
		{
			return this.eqq;
		}

		public void H(Eqa alias)
		{
			this.eqq = alias;
		}

		/// <summary>
		/// Delegates the check to Emw.g on the result of Xz().
		/// </summary>
		public bool c()
		{
			bool result = Emw.g(Xz());
			return result;
		}

		public void B(ERP hierarchy)
		{
			this.eqs = hierarchy;
		}

		public ERP K()
		{
			ERP result = this.eqs;
			return result;
		}

		/// <summary>
		/// eqn, J and eqo are deep-cloned, but the eqq alias, eqr and eqs are shared.
		/// </summary>
		protected override void vI(EnZ pOperator)
		{
			base.vI(pOperator);
			ERR cSelect = (ERR)pOperator;

			this.eqn = null == cSelect.eqn ? null : (EID)cSelect.eqn.XS();
			this.J = null == cSelect.J ? null : (EID)cSelect.J.XS();
			this.eqo = null == cSelect.eqo ? null : (EID)cSelect.eqo.XS();
			this.eqp = cSelect.eqp;
			this.eqq = cSelect.eqq;
			this.eqr = cSelect.eqr;
			this.eqs = cSelect.eqs;
		}

		public abstract void vF(EIT<ERw> qpt);

		public abstract EIT<ERw> Pv();
	}

}
