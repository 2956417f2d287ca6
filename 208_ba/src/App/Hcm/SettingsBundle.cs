/*
 * Holds nine ConfigValue fields and an integer counter. Each getter returns the string that M
 * yields on its field, ResetAll calls t on every field and zeroes the counter, and Clone makes a
 * shallow copy.
 */
using System;
namespace App.Hcm
{
	internal sealed class SettingsBundle: ICloneable
	{
		private int counter;
		///<summary>Clear method</summary>
		public void ResetAll()
		{
			primaryValue.t();
			secondaryValue.t();
			tertiaryValue.t();
			quaternaryValue.t();
			counter = 0;
			quinaryValue.t();
			senaryValue.t();
			septenaryValue.t();
			octonaryValue.t();
			nonaryValue.t();
		}
		public string GetPrimaryValue(){string a = primaryValue.M(); return a;}
		public string GetSecondaryValue(){string a = secondaryValue.M(); return a;}
		public string GetTertiaryValue(){string a = tertiaryValue.M(); return a;}
		public string GetQuaternaryValue(){string a = quaternaryValue.M(); return a;}
		public int GetCounter(){int a = counter; return a;}
		public string GetQuinaryValue(){string a = quinaryValue.M(); return a;}
		public string GetSenaryValue(){string a = senaryValue.M(); return a;}
		public string GetSeptenaryValue(){string a = septenaryValue.M(); return a;}
		public string GetOctonaryValue(){string a = octonaryValue.M(); return a;}
		public string GetNonaryValue(){string a = nonaryValue.M(); return a;}
		public object Clone()
		{
			// MemberwiseClone copies each field as it stands, so reference-type fields end up
			// shared between the original and the clone rather than duplicated.
			object a = MemberwiseClone();
			return a;
		}
		/// <summary>
		/// Each field gets its instance from its initializer and is never reassigned in this class,
		/// so ResetAll and the getters always act on the same instances.
		/// </summary>
		private ConfigValue primaryValue = new ConfigValue();
		private ConfigValue secondaryValue = new ConfigValue();
		private ConfigValue tertiaryValue = new ConfigValue();
		private ConfigValue quaternaryValue = new ConfigValue();
		private ConfigValue quinaryValue = new ConfigValue();
		private ConfigValue senaryValue = new ConfigValue();
		private ConfigValue septenaryValue = new ConfigValue();
		private ConfigValue octonaryValue = new ConfigValue();
		private ConfigValue nonaryValue = new ConfigValue();
	}
}
