using System;
using System.Collections;
using System.Collections.Generic;
using ruo199u;

namespace ruo200u
{
	/// <summary>
	/// Property store that keeps a list of string values per lower-cased name; only the
	/// string-keyed members are served, the index-keyed ones throw.
	/// </summary>
	internal class WRb : FnW
	{
		private Fud<string, FCE<string>> KV_CACHE = new Fud<string, FCE<string>>(); 
		public WRb()
		{
		}

		public string lC(string a)
		{
			string ret = null;
			return ret;
		}

		public void kd(string a, string c)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		/// <summary>
		/// 返回属性的值。
        /// Returns properties of value.
		/// </summary>
		public string lw(string a)
		{
			string ret = kX(a, 0);
			return ret;
		}
		/// <summary>
		/// 返回名称和索引对应的元素值。
        /// Returns the name and corresponding index elements values.
		/// </summary>
		public string kX(string a, int c)
		{
			// Names are lower-cased on both read and write, so "Host" and "host" address the same
			// entry.
			a = a.ToLower();
			string ret;
			// A missing name or an empty list yields an empty string rather than null.
			if(this.KV_CACHE.ContainsKey(a))
			{
               FCE<string> array = this.KV_CACHE.M(a);
				if(array != null && array.M() > 0)
				{
					ret = array.v(c);
				}
				else
					ret = "";
			}
			else
				ret = "";
			
			return ret;          
		}
		

		/// <summary>
		/// 返回属性的数目。
        /// Returns the number of properties.
		/// </summary>
		public int lU(string a)
		{
			// Counts distinct names in the store, not values under the given name; the argument is
			// ignored.
			int ret = KV_CACHE.q();
			return ret;
		}

		/// <summary>
		/// 返回由属性名称组成的 String 数组，
		/// 实现 TDataItem 接口。
        /// Return the property names composed of string array,
        /// Implement tdataitem interface.
		/// </summary>
		public string[] dB()
		{	
			string[] ret = ls("");
		
			return ret;
		}

		/// <summary>
		/// 返回以此的名称组成的 String 数组，实现 TDataItem 接口。
        /// Return to this name string array, implement the tdataitem interface.
		/// </summary>
		public string[] ls(string a)
		{
			// Collects every stored name; the argument is not used as a filter.
			FCE<string> al = new FCE<string>();       
			FCb keys = KV_CACHE.a();
			while (keys.Xh())
			{			
				al.Add((string)keys.XI());
			}
			string[] ret = (String[])al.ToArray(typeof(string));
			return ret;
		}

		public void ko(string a, string c)
		{
			Ct(a, c, 0);
		}

        public void kt(string a, string c)
        {
            // A negative index always appends, whatever the list's length.
            Ct(a, c, -1);
        }

        /// <summary>
        /// Overwrites the value at index when it lies within the list; any other index, including
        /// negative ones, appends instead.
        /// </summary>
        public void Ct(string name, string value, int index)
        {
            name = name.ToLower();
            FCE<string> al = null;
            if (this.KV_CACHE.ContainsKey(name))
                al = this.KV_CACHE.M(name);

            if (al == null)
            {
                al = new FCE<string>();
                this.KV_CACHE.c(name, al);
            }

            if (index > -1 && index < al.M())
            {
                al[index] = value;
            }
            else
            {
                al.Add(value);
            }
        }
		public void ko(int a, string c)
		{
			throw new Ev("MySqlDataItem", "Not supported.");
		}

		public void Ct(int a, string c, int d)
		{
			throw new Ev("MySqlDataItem", "Not supported.");
		}
        public void lk(string a)
        {
            this.KV_CACHE.Clear();
        }

		/// <summary>
		/// 赋值内容
        /// Assignment content
		/// </summary>
		public void lP(FnW a)
		{
			// The store is emptied before copying, so entries not present in the source do not
			// survive.
			lk("");
			
			WRb b = (WRb)a;
			if(b!=null)
			{
				FCb keys = b.KV_CACHE.a();
				while (keys.Xh())
				{
					string key = (string)keys.XI();
					FCE<string> al = b.KV_CACHE.M(key);
					// Each list is copied into a new one, so later changes to the source lists do
					// not show here.
					this.KV_CACHE.c(key, new FCE<string>((ICollection)al));
				}
			}
		}

		public void ly(bool a)
		{
		}

		/// <summary>
		/// 数据是否存在
        /// Whether data exists
		/// </summary>
		public bool df()
		{
			bool ret = false;
			return ret;
		}

		public Hashtable dl()
		{
			 throw new Ev("TDSDataItem", "Not supported.");
		}

		public void lA(Hashtable a)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public ArrayList dd()
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public void ln(ArrayList a)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public void kJ(string a, ArrayList c)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public int lB(string a)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public string lw(int a)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public string kX(int a, int c)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}

		public int lU(int a)
		{
			throw new Ev("TDSDataItem", "Not supported.");
		}	
	}
}
