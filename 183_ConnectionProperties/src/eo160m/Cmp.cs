/*
 * Holds an optional name and an optional CmA value: pB, A and Y read through the value with
 * fallbacks when it is absent, v and D(context) work on the name, and pG and pz together produce a
 * copy with a cloned value.
 */
using System;
using System.Runtime.CompilerServices;
namespace eo160m
{
	internal sealed class Cmp: Cov
	{
		public Cmp(Cmd command, string text)
			: this((string)null, new CmA(command, text))
		{
			
		}
		
		public Cmp(string name)
			: this(name, (CmA)(null))
		{
			
		}
		
		/// <summary>
		/// The name comes from source.O() and the value from source.m(null), so source must not be
		/// null.
		/// </summary>
		public Cmp(CmA source)
			: this(source.O(), source.m((CmA)(null)))
		{
			
		}
		
		public Cmp(string name, CmA value)
		{
			this.value = value;
			this.name = name;
		}
		
		public override CmA pB()
		{
			CmA result;
			bool isMissing = this.value == null;
			if (isMissing)
			{
			    // With no value stored, pB returns CmA.D() rather than null.
			    result = CmA.D();
			}
			else
			{
			    result = this.value;
			}
			return result;
		}
		
		public override bool pr()
		{
			bool hasValue = this.value != null;
			return hasValue;
		}
		
		public bool v()
		{
			// A null or empty name both count as unnamed.
			bool hasName = this.name != null && !this.name.Equals("");
			return hasName;
		}
		
		public string D()
		{
			string result = this.name;
			return result;
		}
		
		public object A()
		{
			object result;
			bool hasValue = this.value != null;
			if (hasValue)
			{
			    result = this.value.Y();
			}
			else
			{
			    result = null;
			}
			return result;
		}
		
		public int Y()
		{
			int result;
			bool hasValue = this.value != null;
			if (hasValue)
			{
			    result = this.value.I();
			}
			else
			{
			    // -1 stands for no stored value.
			    result = -1;
			}
			return result;
		}
		
		public string D(CIF context)
		{
			string format = WI.Y(context.j(), "@{0}");
			string trimmedName = "";
			string result;
			bool hasName = this.name != null && this.name.Length > 0;
			if (hasName)
			{
			    // When the name is null or empty, the placeholder gets an empty string.
			    trimmedName = ECB.S(this.name, 1);
			}
			string pattern = format;
			string[] arguments = new string[1];
			arguments[0] = trimmedName;
			result = WI.FK(pattern, arguments);
			return result;
		}
		
		public void t(CmA newValue)
		{
			this.value = newValue;
		}
		
		public override object pG()
		{
			// The name is readonly, so it is set through the constructor; pz then fills in the
			// value.
			Cmp copy = new Cmp(this.name, (CmA)null);
			copy.pz(this);
			object result;
			result = copy;
			return result;
		}
		
		protected override void pz(Cov source)
		{
			// The cast throws InvalidCastException if source is some other Cov type.
			Cmp other = (Cmp)source;
			// The copy gets its own clone of the value from pG instead of sharing it, and a null
			// value stays null.
			this.value = ((other.value != null) ? ((CmA)other.value.pG()) : null);
			return;
		}
		
		private CmA value;
		private readonly string name;
	}

}
