/*
 * Defines the contract that every version-specific provider fills: nineteen abstract factory
 * methods returning VV handlers, plus a virtual gD settings check. The static j maps a version
 * string to one concrete subclass. Subclasses override gD to add their own required settings on
 * top of the shared expiry test defined here, and callers such as ASh use the chosen provider's Vy
 * handler.
 */
using System;

namespace valritec
{
	internal abstract class ASB
	{
		public abstract VV Vw();
		public abstract VV Vf();
		public abstract VV VN();
		public abstract VV VV();
		public abstract VV Vg();
		public abstract VV VD();
		public abstract VV Vr();
		public abstract VV Vu();
		public abstract VV VP();
		public abstract VV VT();
		public abstract VV VO();
		public abstract VV Vb();
		public abstract VV VA();
		public abstract VV Vh();
		public abstract VV Vi();
		public abstract VV Vq();
		public abstract VV VK();
		public abstract VV VS();
		public abstract VV Vy();
		public virtual bool gD(Ayy settings)
		{
			bool valid = true;
			string expiredTime = settings.GetAttr("_expiredtime");
			// When the stored expiry uses this same fixed-width layout with a trailing Z, a plain
			// string comparison orders the two by time, so a later "now" compares greater and
			// fails the check.
			string now = AnB.U().d("yyyy-MM-dd'T'HH:mm:ss") + "Z";
			// Settings for which Any.Rx holds on "_expiredtime" also fail.
			if (Any.Rx(expiredTime) || now.CompareTo(expiredTime) > 0)
			{
				valid = false;
			}
			bool result = valid;
			return result;
		}
		/// <summary>
		/// Tries the keys in the order below and returns null when none matches. Several keys share
		/// a provider: "CRM2013" and "CRM2011" both give ASi, their IFD forms both give ASm, and
		/// two online keys both give ASD.
		/// </summary>
		public static ASB j(string version)
		{
			ASB provider = null;
			if (AUB.m(version, "CRM4.0IFD"))
			{
				provider = new ASA();
			}
			else
			{
				if (AUB.m(version, "CRM4.0"))
				{
					provider = new ASj();
				}
				else
				{
					if (AUB.m(version, "CRM2013"))
					{
						provider = new ASi();
					}
					else
					{
						if (AUB.m(version, "CRM2011"))
						{
							provider = new ASi();
						}
						else
						{
							if (AUB.m(version, "CRM2011IFD"))
							{
								provider = new ASm();
							}
							else
							{
								if (AUB.m(version, "CRM2013IFD"))
								{
									provider = new ASm();
								}
								else
								{
									if (AUB.m(version, "CRMOnlineOffice365"))
									{
										provider = new ASD();
									}
									else
									{
										if (AUB.m(version, "CRMOnline"))
										{
											provider = new ASD();
										}
										else
										{
											if (AUB.m(version, "CRMOnlineWLID"))
											{
												provider = new ASy();
											}
										}
									}
								}
							}
						}
					}
				}
			}
			ASB result = provider;
			return result;
		}
	}
}
