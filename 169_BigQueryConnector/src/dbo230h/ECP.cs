/*
 * Groups nine xGZ settings and an integer count in one cloneable object; X calls Y on every
 * setting and zeroes the count, while each short accessor returns m() of its matching setting.
 */
using System;

namespace dbo230h
{
	// Holds configurable options that are stored apart from a connection so
	// they can be specified before the connection is opened.
	sealed class ECP : ICloneable
	{	
		public void X()
		{
			settingC.Y();
			settingV.Y();
			settingE.Y();
			settingO.Y();
			// The count is cleared between the Y calls, and I() reports it.
			countI = 0;
			settingK.Y();
			settingS.Y();
			settingN.Y();
			settingH.Y();
			settingZ.Y();
		}
		public string c(){ return settingC.m();}
		public string v(){ return settingV.m();}
		public string E(){ return settingE.m();}
		public string O(){ return settingO.m();}
		
		/// <summary>
		/// MemberwiseClone makes a shallow copy, so the clone shares the same xGZ instances with
		/// this object instead of holding its own.
		/// </summary>
		public object Clone()
		{
			Object aa;
			aa = this.MemberwiseClone();
			return aa;
		}
		private int countI = 0;
		public int I(){return countI;}
		public string k(){ return settingK.m();}
		public string s(){ return settingS.m();}
		public string N(){ return settingN.m();}
		public string H(){ return settingH.m();}
		public string z(){ return settingZ.m();}
		private xGZ settingC = new xGZ();
		private xGZ settingV = new xGZ();
		private xGZ settingE = new xGZ();
		private xGZ settingO = new xGZ();
		private xGZ settingK = new xGZ();
		private xGZ settingS = new xGZ();
		private xGZ settingN = new xGZ();
		private xGZ settingH = new xGZ();
		private xGZ settingZ = new xGZ();
	}
}
