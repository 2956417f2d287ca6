using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class Exj
	{
		public readonly Exj q;
		
		public readonly hlD<string, SlR<Ext>> I;
		
		/// <summary>
		/// Column types keyed by the lower-cased Q() name, filled by the binder as each catalog
		/// table is bound.
		/// </summary>
		protected internal hlD<string, ma> t;
		
		internal Exj(Exj parent)
		{
			this.q = parent;
			this.I = new hlD<string, SlR<Ext>>();
			this.t = new hlD<string, ma>();
		}
		
		public void k(Ext table)
		{
			// A table is listed under both names; if they lower-case to the same text, it appears
			// twice under one key.
			bool flag = !aa.SZ(table.r.Q());
			if (flag)
			{
				this.AddByName(table.r.Q().ToLower(), table);
			}
			flag = !aa.SZ(table.r.T());
			if (flag)
			{
				this.AddByName(table.r.T().ToLower(), table);
			}
		}
		
		private void AddByName(string name, Ext table)
		{
			bool flag = !this.I.ContainsKey(name);
			if (flag)
			{
				this.I.k(name, new SlR<Ext>());
			}
			this.I.k(name).Add(table);
		}
		
		public Ext Q(Sfv source, string name)
		{
			string lowerName = name.ToLower();
			Exj scope = this;
			while (scope != null)
			{
				Ext ext = scope.FindInScope(source, null, lowerName);
				bool flag = (ext != null);
				if (flag)
				{
					return ext;
				}
				scope = scope.q;
			}
			return null;
		}
		
		public Ext G(Sfv source, SOi table)
		{
			// The key is T() when xB() holds, else Q().
			string text = table.xB() ? table.T() : table.Q();
			string lowerName = text.ToLower();
			Exj scope = this;
			while (scope != null)
			{
				Ext ext = scope.FindInScope(source, table, lowerName);
				bool flag = (ext != null);
				if (flag)
				{
					return ext;
				}
				scope = scope.q;
			}
			return null;
		}
		
		private Ext FindInScope(Sfv source, SOi table, string name)
		{
			Ext result;
			bool flag = !this.I.ContainsKey(name);
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (table == null);
				if (flag)
				{
					// An unqualified lookup returns the first entry registered under the name in
					// that scope.
					result = this.I.k(name).nj(0);
				}
				else
				{
					// The given table is mapped through source.tK(T()) and matched by object
					// identity, not by name.
					table = source.tK(table.T());
					SlR<Ext> candidates = this.I.k(name);
					KKh<Ext> items = candidates.R();
					try
					{
						while (items.MoveNext())
						{
							Ext current = items.get_Current();
							flag = ((object)current.r != (object)table);
							if (!flag)
							{
								result = current;
								return result;
							}
						}
					}
					finally
					{
						if (items != null)
						{
							((System.IDisposable)items).Dispose();
						}
					}
					result = null;
				}
			}
			return result;
		}
		
		public hlD<string, ma> k()
		{
			hlD<string, ma> result = this.t;
			return result;
		}
	}
}
