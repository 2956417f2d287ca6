/*
 * Base item that by default rejects every attribute operation. KA, Kz, Kn, YQ and KU throw Tdm,
 * naming the item by V. Subclasses override KA and Kz. The remaining members are built on those
 * two, so one override enables them: reads, counts, lists and the set helpers. The set helpers
 * swallow failures, or in KW's case report them as a boolean.
 */
using System;
namespace quatedor
{
	 class TqY : TqC
	{
		public override void KU(TqC source, bool flag)
		{
			throw new Tdm("rsb:item", "CopyFrom operation is not supported by " + V);
		}
		/// <summary>
		/// Only index 1 is accepted, because this item holds a single value per attribute.
		/// </summary>
		public override string Xo(string name, bool flag, int index)
		{
			string value;
			if(index == 1)
			{
				value = KA(name, flag);
			}else{
				throw new Tdm("rsb:item", "Invalid index, there is only a single value for the attribute " + name + " in item " + V);
			}
			return value;
		}
		public override int KE(string name, bool flag)
		{
			int count = 1;
			// The count is 1 whenever KA returns anything non-null, including an empty string.
			if(KA(name, flag) == null)
			{
				count = 0;
			}
			int result = count;
			return result;
		}
		public override string KA(string name, bool flag)
		{
			throw new Tdm("rsb:item", "getAttr operation is not supported by " + V);
		}
		public override ObjectList Kd(string name, bool flag)
		{
			ObjectList values = new ObjectList();
			string value = null;
			try
			{
				// The exception from an unsupported KA is swallowed, so Kd returns null instead of
				// throwing.
				value = KA(name, flag);
			}catch(System.Exception){}
			ObjectList result;
			if(value != null)
			{
				values.Add(value);
			}else{
				values = null;
			}
			result = values;
			return result;
		}
		public override void Is(string name, ObjectList values)
		{
			if(values != null && values.x() > 0)
			{
				try
				{
					// Only the first value of the list is kept; the rest are ignored.
					Kz(name, (string)values.T(0));
				}catch(System.Exception){}
			}
		}
		public override void Is(string name, string value)
		{
			try
			{
				Kz(name, value);
			}catch(System.Exception){}
		}
		public override ObjectList Kb(string pattern, bool flag)
		{
			ObjectList names = new ObjectList();
			ObjectList result = names;
			return result;
		}
		public override void IX(string name, string value)
		{}
		public override void IF(string name, string value)
		{}
		/// <summary>
		/// Returns false instead of throwing when Kz rejects the set.
		/// </summary>
		public override bool KW(string name, string value)
		{
			bool ok;
			try
			{
				Kz(name, value);
				ok = true;
			}catch(System.Exception){
				ok = false;
			}
			return ok;
		}
		public override void Kz(string name, string value)
		{
			throw new Tdm("rsb:item", "setAttr operation is not supported by " + V);
		}
		public override void Kn(string name, string value)
		{
			throw new Tdm("rsb:item", "AppendAttr operation is not supported by " + V);
		}
		public override string Yo(string name)
		{
			string value = null;
			return value;
		}
		public override void YQ(string name)
		{
			throw new Tdm("rsb:item", "ClearAttr operation is not supported by " + V);
		}
		public override TOT Go()
		{
			TOT result = new TOT();
			return result;
		}
		/// <summary>
		/// The name used in error messages; each subclass replaces it in its constructor.
		/// </summary>
		public string V = "_dyntemp";
		public TqY(){}
	}
}
