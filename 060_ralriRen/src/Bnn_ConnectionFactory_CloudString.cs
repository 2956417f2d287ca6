/*
 * Selects, by CRM version name, a factory that supplies concrete wT instances and decides whether
 * stored authentication properties can still be used. M maps a version string to one of six sealed
 * subclasses. Each subclass implements nineteen parameterless creator methods that return either a
 * new wT or null, and overrides VI(BTA) to add its own required property keys to the shared expiry
 * test. The two CRM 4.0 factories share every creator except tr. The four later factories also
 * share every creator except tr, apart from BSf returning null from tp.
 */
using AxZecdwB5SBUU7xITKJ.TmRYfNUfaSw7Z2gXjqD;
using ralriRen;
using System;
using EvdeFen.ODBC.DynamicsCRM.Remoting;
namespace ralriRen
{ 
	/// <summary>
	/// The creators in every shown subclass build a new instance on each call, so two calls never
	/// return the same wT object.
	/// </summary>
	internal abstract class Bnn
	{
		public abstract wT tr();
		public abstract wT tu();
		public abstract wT tO();
		public abstract wT th();
		public abstract wT ta();
		public abstract wT tG();
		public abstract wT tp();
		public abstract wT tD();
		public abstract wT tC();
		public abstract wT tF();
		public abstract wT tE();
		public abstract wT tj();
		public abstract wT tK();
		public abstract wT tX();
		public abstract wT tS();
		public abstract wT tZ();
		public abstract wT Vl();
		public abstract wT VW();
		/// <summary>
		/// This parameterless VI is the creator BSu and BnA pass to Bul.Wt. It shares its name with
		/// the bool VI(BTA) below but has a different job.
		/// </summary>
		public abstract wT VI();
		/// <summary>
		/// Fails when kj rejects _expiredtime or when the formatted BYH.B().xx string sorts after
		/// it. The pattern is fixed width, runs from year down to seconds and ends in a literal Z,
		/// so string order follows time order as long as _expiredtime has the same layout; an equal
		/// string still counts as valid.
		/// </summary>
		public virtual bool VI(BTA properties)
		{
			bool isValid = true;
			string expiredTime = properties.tY("_expiredtime");
			string now = BYH.B().xx("yyyy-MM-dd'T'HH:mm:ss") + "Z";
            bool result;
			if (BYn.kj(expiredTime) || now.CompareTo(expiredTime) > 0)
			{
				isValid = false;
			}
			result = isValid;
			return result;
		}
		/// <summary>
		/// Returns the factory for the first BEM.e test that succeeds, or null if none does.
		/// CRM2011 and CRM2013 both give BnZ, CRM2011IFD and CRM2013IFD give BSg, and CRMOnline and
		/// CRMOnlineOffice365 give BSB. CRM4.0IFD is tested before CRM4.0.
		/// </summary>
		public static Bnn M(string version)
		{
			Bnn factory = null;
            Bnn result;
			if (BEM.e(version, "CRM4.0IFD"))
			{
				factory = new BnS();
			}
			else
			{
				if (BEM.e(version, "CRM4.0"))
				{
					factory = new Bnr();
				}
				else
				{
					if (BEM.e(version, "CRM2013"))
					{
						factory = new BnZ();
					}
					else
					{
						if (BEM.e(version, "CRM2011"))
						{
							factory = new BnZ();
						}
						else
						{
							if (BEM.e(version, "CRM2011IFD"))
							{
								factory = new BSg();
							}
							else
							{
								if (BEM.e(version, "CRM2013IFD"))
								{
									factory = new BSg();
								}
								else
								{
									if (BEM.e(version, "CRMOnlineOffice365"))
									{
										factory = new BSB();
									}
									else
									{
										if (BEM.e(version, "CRMOnline"))
										{
											factory = new BSB();
										}
										else
										{
											if (BEM.e(version, "CRMOnlineWLID"))
											{
												factory = new BSf();
											}
										}
									}
								}
							}
						}
					}
				}
			}
			result = factory;
			return result;
		}
	}
	/// <summary>
	/// Used for CRM4.0IFD. It needs _crmticket on top of the expiry test, and its tp, tX and tS
	/// return null.
	/// </summary>
	internal sealed class BnS : Bnn
	{
		public override bool VI(BTA properties)
		{
			bool isValid = true;
			string ticket = properties.tY("_crmticket");
			bool result;
			if (BYn.kj(ticket))
			{
				isValid = false;
			}
			// base.VI is evaluated first, so the expiry test runs even when the ticket is missing;
			// both tests must pass.
			result = (base.VI(properties) && isValid);
			return result;
		}
		public override wT tr()
		{
			wT result = new Bng();
			return result;
		}
		public override wT tu()
		{
			wT result = new Bxx();
			return result;
		}
		public override wT tO()
		{
			wT result = new Bxw();
			return result;
		}
		public override wT th()
		{
			wT result = new Bxo();
			return result;
		}
		public override wT ta()
		{
			wT result = new BnY();
			return result;
		}
		public override wT tG()
		{
			wT result = new BPH();
			return result;
		}
		public override wT tp()
		{
			wT result = null;
			return result;
		}
		public override wT tD()
		{
			wT result = new BPx();
			return result;
		}
		public override wT tC()
		{
			wT result = new BPA();
			return result;
		}
		public override wT tF()
		{
			wT result = new BxC();
			return result;
		}
		public override wT tE()
		{
			wT result = new BnJ();
			return result;
		}
		public override wT tj()
		{
			wT result = new BnV();
			return result;
		}
		public override wT tK()
		{
			wT result = new Bnl();
			return result;
		}
		public override wT tX()
		{
			wT result = null;
			return result;
		}
		public override wT tS()
		{
			wT result = null;
			return result;
		}
		public override wT tZ()
		{
			wT result = new Bnk();
			return result;
		}
		public override wT Vl()
		{
			wT result = new BPr();
			return result;
		}
		public override wT VW()
		{
			wT result = new BxE();
			return result;
		}
		public override wT VI()
		{
			wT result = new Bxd();
			return result;
		}
	}
	/// <summary>
	/// Used for CRM4.0. It adds no key to the expiry test and matches BnS in every creator except
	/// tr, including the null from tp, tX and tS.
	/// </summary>
	internal sealed class Bnr : Bnn
	{
		public override bool VI(BTA properties)
		{
			bool result = base.VI(properties);
			return result;
		}
		public override wT tr()
		{
			wT result = new BxZ();
			return result;
		}
		public override wT tu()
		{
			wT result = new Bxx();
			return result;
		}
		public override wT tO()
		{
			wT result = new Bxw();
			return result;
		}
		public override wT th()
		{
			wT result = new Bxo();
			return result;
		}
		public override wT ta()
		{
			wT result = new BnY();
			return result;
		}
		public override wT tG()
		{
			wT result = new BPH();
			return result;
		}
		public override wT tp()
		{
			wT result = null;
			return result;
		}
		public override wT tD()
		{
			wT result = new BPx();
			return result;
		}
		public override wT tC()
		{
			wT result = new BPA();
			return result;
		}
		public override wT tF()
		{
			wT result = new BxC();
			return result;
		}
		public override wT tE()
		{
			wT result = new BnJ();
			return result;
		}
		public override wT tj()
		{
			wT result = new BnV();
			return result;
		}
		public override wT tK()
		{
			wT result = new Bnl();
			return result;
		}
		public override wT tX()
		{
			wT result = null;
			return result;
		}
		public override wT tS()
		{
			wT result = null;
			return result;
		}
		public override wT tZ()
		{
			wT result = new Bnk();
			return result;
		}
		public override wT Vl()
		{
			wT result = new BPr();
			return result;
		}
		public override wT VW()
		{
			wT result = new BxE();
			return result;
		}
		public override wT VI()
		{
			wT result = new Bxd();
			return result;
		}
	}
	/// <summary>
	/// Used for both CRM2011 and CRM2013. It requires _securitydata besides the expiry test, and
	/// its th and ta both produce Bno.
	/// </summary>
	internal sealed class BnZ : Bnn
	{
		public override bool VI(BTA properties)
		{
			bool isValid = true;
			string securityData = properties.tY("_securitydata");
			bool result;
			if (BYn.kj(securityData))
			{
				isValid = false;
			}
			result = (base.VI(properties) && isValid);
			return result;
		}
		public override wT tr()
		{
			wT result = new Bxr();
			return result;
		}
		public override wT tu()
		{
			wT result = new BxP();
			return result;
		}
		public override wT tO()
		{
			wT result = new Bxl();
			return result;
		}
		public override wT th()
		{
			wT result = new Bno();
			return result;
		}
		public override wT ta()
		{
			wT result = new Bno();
			return result;
		}
		public override wT tG()
		{
			wT result = new BPM();
			return result;
		}
		public override wT tp()
		{
			wT result = new Bnu();
			return result;
		}
		public override wT tD()
		{
			wT result = new BPP();
			return result;
		}
		public override wT tC()
		{
			wT result = new BPw();
			return result;
		}
		public override wT tF()
		{
			wT result = new BxT();
			return result;
		}
		public override wT tE()
		{
			wT result = new BnE();
			return result;
		}
		public override wT tj()
		{
			wT result = new BnC();
			return result;
		}
		public override wT tK()
		{
			wT result = new BnM();
			return result;
		}
		public override wT tX()
		{
			wT result = new BnT();
			return result;
		}
		public override wT tS()
		{
			wT result = new BnQ();
			return result;
		}
		public override wT tZ()
		{
			wT result = new Bnd();
			return result;
		}
		public override wT Vl()
		{
			wT result = new BPS();
			return result;
		}
		public override wT VW()
		{
			wT result = new BxV();
			return result;
		}
		public override wT VI()
		{
			wT result = new BxY();
			return result;
		}
	}
	/// <summary>
	/// Used for CRM2011IFD and CRM2013IFD. It has the same creators as BnZ except tr, but needs
	/// three keys to be valid.
	/// </summary>
	internal sealed class BSg : Bnn
	{
		public override bool VI(BTA properties)
		{
			bool isValid = true;
			string securityData = properties.tY("_securitydata");
			string assertionId = properties.tY("_assertionid");
			string proofToken = properties.tY("_proofToken");
			bool result;
			if (BYn.kj(securityData) || BYn.kj(assertionId) || BYn.kj(proofToken))
			{
				isValid = false;
			}
			// isValid is checked first, so base.VI is skipped when any of the three keys is
			// missing; the boolean result is the same either way.
			result = (isValid && base.VI(properties));
			return result;
		}
		public override wT tr()
		{
			wT result = new BxS();
			return result;
		}
		public override wT tu()
		{
			wT result = new BxP();
			return result;
		}
		public override wT tO()
		{
			wT result = new Bxl();
			return result;
		}
		public override wT th()
		{
			wT result = new Bno();
			return result;
		}
		public override wT ta()
		{
			wT result = new Bno();
			return result;
		}
		public override wT tG()
		{
			wT result = new BPM();
			return result;
		}
		public override wT tp()
		{
			wT result = new Bnu();
			return result;
		}
		public override wT tD()
		{
			wT result = new BPP();
			return result;
		}
		public override wT tC()
		{
			wT result = new BPw();
			return result;
		}
		public override wT tF()
		{
			wT result = new BxT();
			return result;
		}
		public override wT tE()
		{
			wT result = new BnE();
			return result;
		}
		public override wT tj()
		{
			wT result = new BnC();
			return result;
		}
		public override wT tK()
		{
			wT result = new BnM();
			return result;
		}
		public override wT tX()
		{
			wT result = new BnT();
			return result;
		}
		public override wT tS()
		{
			wT result = new BnQ();
			return result;
		}
		public override wT tZ()
		{
			wT result = new Bnd();
			return result;
		}
		public override wT Vl()
		{
			wT result = new BPS();
			return result;
		}
		public override wT VW()
		{
			wT result = new BxV();
			return result;
		}
		public override wT VI()
		{
			wT result = new BxY();
			return result;
		}
	}
	/// <summary>
	/// Used for CRMOnline and CRMOnlineOffice365. Its validity check is the same as BnZ's and its
	/// creators match except for tr.
	/// </summary>
	internal sealed class BSB : Bnn
	{
		public override bool VI(BTA properties)
		{
			bool isValid = true;
			string securityData = properties.tY("_securitydata");
			bool result;
			if (BYn.kj(securityData))
			{
				isValid = false;
			}
			result = (base.VI(properties) && isValid);
			return result;
		}
		public override wT tr()
		{
			wT result = new BnB();
			return result;
		}
		public override wT tu()
		{
			wT result = new BxP();
			return result;
		}
		public override wT tO()
		{
			wT result = new Bxl();
			return result;
		}
		public override wT th()
		{
			wT result = new Bno();
			return result;
		}
		public override wT ta()
		{
			wT result = new Bno();
			return result;
		}
		public override wT tG()
		{
			wT result = new BPM();
			return result;
		}
		public override wT tp()
		{
			wT result = new Bnu();
			return result;
		}
		public override wT tD()
		{
			wT result = new BPP();
			return result;
		}
		public override wT tC()
		{
			wT result = new BPw();
			return result;
		}
		public override wT tF()
		{
			wT result = new BxT();
			return result;
		}
		public override wT tE()
		{
			wT result = new BnE();
			return result;
		}
		public override wT tj()
		{
			wT result = new BnC();
			return result;
		}
		public override wT tK()
		{
			wT result = new BnM();
			return result;
		}
		public override wT tX()
		{
			wT result = new BnT();
			return result;
		}
		public override wT tS()
		{
			wT result = new BnQ();
			return result;
		}
		public override wT tZ()
		{
			wT result = new Bnd();
			return result;
		}
		public override wT Vl()
		{
			wT result = new BPS();
			return result;
		}
		public override wT VW()
		{
			wT result = new BxV();
			return result;
		}
		public override wT VI()
		{
			wT result = new BxY();
			return result;
		}
	}
	/// <summary>
	/// Used for CRMOnlineWLID. It matches BSB except that tr gives Bnf and tp gives null.
	/// </summary>
	internal sealed class BSf : Bnn
	{
		public override bool VI(BTA properties)
		{
			bool isValid = true;
			string securityData = properties.tY("_securitydata");
			bool result;
			if (BYn.kj(securityData))
			{
				isValid = false;
			}
			result = (base.VI(properties) && isValid);
			return result;
		}
		public override wT tr()
		{
			wT result = new Bnf();
			return result;
		}
		public override wT tu()
		{
			wT result = new BxP();
			return result;
		}
		public override wT tO()
		{
			wT result = new Bxl();
			return result;
		}
		public override wT th()
		{
			wT result = new Bno();
			return result;
		}
		public override wT ta()
		{
			wT result = new Bno();
			return result;
		}
		public override wT tG()
		{
			wT result = new BPM();
			return result;
		}
		/// <summary>
		/// The other three later-version factories return Bnu here.
		/// </summary>
		public override wT tp()
		{
			wT result = null;
			return result;
		}
		public override wT tD()
		{
			wT result = new BPP();
			return result;
		}
		public override wT tC()
		{
			wT result = new BPw();
			return result;
		}
		public override wT tF()
		{
			wT result = new BxT();
			return result;
		}
		public override wT tE()
		{
			wT result = new BnE();
			return result;
		}
		public override wT tj()
		{
			wT result = new BnC();
			return result;
		}
		public override wT tK()
		{
			wT result = new BnM();
			return result;
		}
		public override wT tX()
		{
			wT result = new BnT();
			return result;
		}
		public override wT tS()
		{
			wT result = new BnQ();
			return result;
		}
		public override wT tZ()
		{
			wT result = new Bnd();
			return result;
		}
		public override wT Vl()
		{
			wT result = new BPS();
			return result;
		}
		public override wT VW()
		{
			wT result = new BxV();
			return result;
		}
		public override wT VI()
		{
			wT result = new BxY();
			return result;
		}
	}
}
