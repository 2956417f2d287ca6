/*
 * Abstract base for named query items that carry a name, an alias and a replaceable PTu binding.
 * Subclasses override sw() to supply an owning PcF; with the default null, o() returns null and
 * S() yields only the name. S() joins the table's U() and the name with a dot, or uses the alias
 * when the name is null, so table "t" and name "id" give "t.id". b() folds the expression from
 * sN() through su(), or returns PNu.W() when there is none.
 */
using System;
using dgq230Bj;
using dqT8;
using dp8B;
using dwk6j;
using dwb1k;

namespace dgp230B
{
	public abstract class PTG : PTX, PHv
	{
		private readonly string name;
		private readonly string alias;
		private PTu binding = null;

		public abstract bool Equals(string other);

		protected PTG(string name, string alias)
		{
			this.name = name;
			this.alias = alias;
		}

		public virtual string U()
		{
			string result = this.name;
			return result;
		}

		public virtual string X()
		{
			string result = this.alias;
			return result;
		}

		public virtual PcF sw()
		{
			PcF table = null;
			return table;
		}

		public string o()
		{
			PcF table = this.sw();
			string result;
			if (table != null)
			{
				result = table.D();
			}
			else
			{
				result = null;
			}
			return result;
		}

		public string S()
		{
			vkk builder = new vkk();
			PcF table = this.sw();
			string result;
			if (table != null)
			{
				builder.PV(table.U());
			}
			if (builder.f() > 0)
			{
				builder.PV(".");
			}
			if (this.U() != null)
			{
				builder.PV(this.U());
			}
			else if (this.X() != null)
			{
				builder.PV(this.X());
			}
			result = builder.ToString();
			return result;
		}

		public virtual PTX sN()
		{
			PTX expression = null;
			return expression;
		}

		public virtual bool sH()
		{
			bool result = false;
			return result;
		}

		public virtual bool sC()
		{
			bool result = true;
			return result;
		}

		public virtual PNu b()
		{
			PTX expression = this.sN();
			PNu result;
			if (expression != null)
			{
				result = expression.su();
			}
			else
			{
				result = PNu.W();
			}
			return result;
		}

		public virtual PTX sM()
		{
			PTX expression = null;
			return expression;
		}

		public virtual bool sj()
		{
			// Stays false when either the name or the alias is null. Only two non-null, ordinally
			// unequal strings give true.
			bool differs = false;
			bool result;
			if (this.U() != null && this.X() != null)
			{
				if (this.U().Equals(this.X()))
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

		public PTu W()
		{
			PTu result = this.binding;
			return result;
		}

		public void G(PTu value)
		{
			this.binding = value;
		}

		public void TN(PHI visitor)
		{
			visitor.TH(this);
		}

		/// <summary>
		/// Only the binding is carried over. The source must be a PTG, or the cast throws
		/// InvalidCastException.
		/// </summary>
		protected override void Ts(PTX source)
		{
			PTG other = (PTG)source;
			this.binding = other.binding;
		}
	}
}
