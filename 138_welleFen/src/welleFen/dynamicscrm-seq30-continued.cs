/*
 * Chooses, by version string, one of six CoB subclasses; each subclass is a table of 19 factory
 * methods returning Vp objects. Each subclass also decides whether values stored in a Cpt are
 * still usable. CoB.r maps the version to a subclass, and callers such as Cos.cB then take objects
 * from it, for example through VA. Jh in the base compares _expiredtime with the current time, and
 * each override except CoX's adds keys it requires. The subclasses fall into two families: Col and
 * CoX share one set of Vp types, while CoV, Cod, Cot and CoG share another and differ mainly in
 * VY.
 */
namespace welleFen
{
	/// <summary>
	/// Across the six subclasses, VR, VN and VE return null in Col and CoX, and VR also returns
	/// null in CoG; every other method creates a new object on each call.
	/// </summary>
	internal abstract class CoB
	{
		public abstract Vp VY();

		public abstract Vp Vc();

		public abstract Vp Vp();

		public abstract Vp VV();

		public abstract Vp VJ();

		public abstract Vp Vh();

		public abstract Vp VR();

		public abstract Vp VX();

		public abstract Vp VS();

		public abstract Vp VB();

		public abstract Vp Vt();

		public abstract Vp Vi();

		public abstract Vp Vm();

		public abstract Vp VN();

		public abstract Vp VE();

		public abstract Vp VQ();

		public abstract Vp VG();

		public abstract Vp Vd();

		public abstract Vp VA();

		/// <summary>
		/// The result starts as valid and turns false when Kj is true for _expiredtime, or when
		/// now, formatted as yyyy-MM-dd'T'HH:mm:ss followed by Z, sorts after it. When the stored
		/// value uses the same fixed-width layout, string order follows time order. A stored time
		/// equal to now still counts as valid, because only a strictly greater now fails the check.
		/// </summary>
		public virtual bool Jh(Cpt cpt)
		{
			bool result = true;
			string text = cpt.Vi("_expiredtime");
			string text2 = CEa.C().Z("yyyy-MM-dd'T'HH:mm:ss") + "Z";
			bool condition = !CEt.Kj(text) && !(text2.CompareTo(text) > 0);
			if (!condition)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Tries the names in the order written and keeps the first for which Cma.W is true.
		/// CRM2013 and CRM2011 both give CoV, CRM2011IFD and CRM2013IFD give Cod, and
		/// CRMOnlineOffice365 and CRMOnline give Cot. A version that matches none returns null.
		/// </summary>
		public static CoB r(string version)
		{
			CoB coB = null;
			bool condition = !Cma.W(version, "CRM4.0IFD");
			if (!condition)
			{
				coB = new Col();
			}
			else
			{
				condition = !Cma.W(version, "CRM4.0");
				if (!condition)
				{
					coB = new CoX();
				}
				else
				{
					condition = !Cma.W(version, "CRM2013");
					if (!condition)
					{
						coB = new CoV();
					}
					else
					{
						condition = !Cma.W(version, "CRM2011");
						if (!condition)
						{
							coB = new CoV();
						}
						else
						{
							condition = !Cma.W(version, "CRM2011IFD");
							if (!condition)
							{
								coB = new Cod();
							}
							else
							{
								condition = !Cma.W(version, "CRM2013IFD");
								if (!condition)
								{
									coB = new Cod();
								}
								else
								{
									condition = !Cma.W(version, "CRMOnlineOffice365");
									if (!condition)
									{
										coB = new Cot();
									}
									else
									{
										condition = !Cma.W(version, "CRMOnline");
										if (!condition)
										{
											coB = new Cot();
										}
										else
										{
											condition = !Cma.W(version, "CRMOnlineWLID");
											if (!condition)
											{
												coB = new CoG();
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return coB;
		}
	}

	/// <summary>
	/// Differs from CoX only in Jh and in VY, which returns CGV rather than CGX.
	/// </summary>
	internal sealed class Col : CoB
	{
		public override bool Jh(Cpt cpt)
		{
			// Requires _crmticket in addition to the expiry check: an unexpired entry without
			// _crmticket is still rejected.
			bool valid = !CEt.Kj(cpt.Vi("_crmticket"));
			return base.Jh(cpt) && valid;
		}

		/// <summary>
		/// Every call creates a new instance, so two callers never share a returned Vp.
		/// </summary>
		public override Vp VY()
		{
			return new CGV();
		}

		public override Vp Vc()
		{
			return new CGN();
		}

		public override Vp Vp()
		{
			return new CGq();
		}

		public override Vp VV()
		{
			return new CGF();
		}

		public override Vp VJ()
		{
			return new CoR();
		}

		public override Vp Vh()
		{
			return new Ctm();
		}

		/// <summary>
		/// VR, VN and VE return null in this class and in CoX, so those three yield no object for
		/// either version.
		/// </summary>
		public override Vp VR()
		{
			return null;
		}

		public override Vp VX()
		{
			return new CtN();
		}

		public override Vp VS()
		{
			return new Ctj();
		}

		public override Vp VB()
		{
			return new Ctz();
		}

		public override Vp Vt()
		{
			return new CoU();
		}

		public override Vp Vi()
		{
			return new Cow();
		}

		public override Vp Vm()
		{
			return new Coi();
		}

		public override Vp VN()
		{
			return null;
		}

		public override Vp VE()
		{
			return null;
		}

		public override Vp VQ()
		{
			return new Cop();
		}

		public override Vp VG()
		{
			return new Ctl();
		}

		public override Vp Vd()
		{
			return new CGC();
		}

		public override Vp VA()
		{
			return new CGy();
		}
	}

	internal sealed class CoX : CoB
	{
		/// <summary>
		/// Adds nothing to the base check, so only _expiredtime decides the result.
		/// </summary>
		public override bool Jh(Cpt cpt)
		{
			return base.Jh(cpt);
		}

		public override Vp VY()
		{
			return new CGX();
		}

		public override Vp Vc()
		{
			return new CGN();
		}

		public override Vp Vp()
		{
			return new CGq();
		}

		public override Vp VV()
		{
			return new CGF();
		}

		public override Vp VJ()
		{
			return new CoR();
		}

		public override Vp Vh()
		{
			return new Ctm();
		}

		public override Vp VR()
		{
			return null;
		}

		public override Vp VX()
		{
			return new CtN();
		}

		public override Vp VS()
		{
			return new Ctj();
		}

		public override Vp VB()
		{
			return new Ctz();
		}

		public override Vp Vt()
		{
			return new CoU();
		}

		public override Vp Vi()
		{
			return new Cow();
		}

		public override Vp Vm()
		{
			return new Coi();
		}

		public override Vp VN()
		{
			return null;
		}

		public override Vp VE()
		{
			return null;
		}

		public override Vp VQ()
		{
			return new Cop();
		}

		public override Vp VG()
		{
			return new Ctl();
		}

		public override Vp Vd()
		{
			return new CGC();
		}

		public override Vp VA()
		{
			return new CGy();
		}
	}

	/// <summary>
	/// Shares every factory result with Cod and Cot except VY, which returns CGl here; VV and VJ
	/// both return a new CoF.
	/// </summary>
	internal sealed class CoV : CoB
	{
		public override bool Jh(Cpt cpt)
		{
			// Needs _securitydata in addition to an unexpired _expiredtime; the same rule is used
			// in Cot and CoG.
			bool valid = !CEt.Kj(cpt.Vi("_securitydata"));
			return base.Jh(cpt) && valid;
		}

		public override Vp VY()
		{
			return new CGl();
		}

		public override Vp Vc()
		{
			return new CGE();
		}

		public override Vp Vp()
		{
			return new CGi();
		}

		public override Vp VV()
		{
			return new CoF();
		}

		public override Vp VJ()
		{
			return new CoF();
		}

		public override Vp Vh()
		{
			return new CtH();
		}

		public override Vp VR()
		{
			return new CGo();
		}

		public override Vp VX()
		{
			return new CtE();
		}

		public override Vp VS()
		{
			return new Ctq();
		}

		public override Vp VB()
		{
			return new CtK();
		}

		public override Vp Vt()
		{
			return new CoC();
		}

		public override Vp Vi()
		{
			return new CGz();
		}

		public override Vp Vm()
		{
			return new CoH();
		}

		public override Vp VN()
		{
			return new CGK();
		}

		public override Vp VE()
		{
			return new CGs();
		}

		public override Vp VQ()
		{
			return new Coy();
		}

		public override Vp VG()
		{
			return new CtB();
		}

		public override Vp Vd()
		{
			return new CGw();
		}

		public override Vp VA()
		{
			return new CGR();
		}
	}

	internal sealed class Cod : CoB
	{
		/// <summary>
		/// Kj must be false for each of _securitydata, _assertionid and _proofToken. These are
		/// tested first, so base.Jh is not evaluated when any of them fails.
		/// </summary>
		public override bool Jh(Cpt cpt)
		{
			string securityData = cpt.Vi("_securitydata");
			string assertionId = cpt.Vi("_assertionid");
			string proofToken = cpt.Vi("_proofToken");
			bool valid = !CEt.Kj(securityData) && !CEt.Kj(assertionId) && !CEt.Kj(proofToken);
			return valid && base.Jh(cpt);
		}

		/// <summary>
		/// VY is the only factory method in which Cod differs from CoV, returning CGB here.
		/// </summary>
		public override Vp VY()
		{
			return new CGB();
		}

		public override Vp Vc()
		{
			return new CGE();
		}

		public override Vp Vp()
		{
			return new CGi();
		}

		public override Vp VV()
		{
			return new CoF();
		}

		public override Vp VJ()
		{
			return new CoF();
		}

		public override Vp Vh()
		{
			return new CtH();
		}

		public override Vp VR()
		{
			return new CGo();
		}

		public override Vp VX()
		{
			return new CtE();
		}

		public override Vp VS()
		{
			return new Ctq();
		}

		public override Vp VB()
		{
			return new CtK();
		}

		public override Vp Vt()
		{
			return new CoC();
		}

		public override Vp Vi()
		{
			return new CGz();
		}

		public override Vp Vm()
		{
			return new CoH();
		}

		public override Vp VN()
		{
			return new CGK();
		}

		public override Vp VE()
		{
			return new CGs();
		}

		public override Vp VQ()
		{
			return new Coy();
		}

		public override Vp VG()
		{
			return new CtB();
		}

		public override Vp Vd()
		{
			return new CGw();
		}

		public override Vp VA()
		{
			return new CGR();
		}
	}

	/// <summary>
	/// Same as CoV apart from VY, which returns CGd.
	/// </summary>
	internal sealed class Cot : CoB
	{
		public override bool Jh(Cpt cpt)
		{
			bool valid = !CEt.Kj(cpt.Vi("_securitydata"));
			return base.Jh(cpt) && valid;
		}

		public override Vp VY()
		{
			return new CGd();
		}

		public override Vp Vc()
		{
			return new CGE();
		}

		public override Vp Vp()
		{
			return new CGi();
		}

		public override Vp VV()
		{
			return new CoF();
		}

		public override Vp VJ()
		{
			return new CoF();
		}

		public override Vp Vh()
		{
			return new CtH();
		}

		public override Vp VR()
		{
			return new CGo();
		}

		public override Vp VX()
		{
			return new CtE();
		}

		public override Vp VS()
		{
			return new Ctq();
		}

		public override Vp VB()
		{
			return new CtK();
		}

		public override Vp Vt()
		{
			return new CoC();
		}

		public override Vp Vi()
		{
			return new CGz();
		}

		public override Vp Vm()
		{
			return new CoH();
		}

		public override Vp VN()
		{
			return new CGK();
		}

		public override Vp VE()
		{
			return new CGs();
		}

		public override Vp VQ()
		{
			return new Coy();
		}

		public override Vp VG()
		{
			return new CtB();
		}

		public override Vp Vd()
		{
			return new CGw();
		}

		public override Vp VA()
		{
			return new CGR();
		}
	}

	/// <summary>
	/// Like Cot, except that VY returns CGt and VR returns null.
	/// </summary>
	internal sealed class CoG : CoB
	{
		public override bool Jh(Cpt cpt)
		{
			bool valid = !CEt.Kj(cpt.Vi("_securitydata"));
			return base.Jh(cpt) && valid;
		}

		public override Vp VY()
		{
			return new CGt();
		}

		public override Vp Vc()
		{
			return new CGE();
		}

		public override Vp Vp()
		{
			return new CGi();
		}

		public override Vp VV()
		{
			return new CoF();
		}

		public override Vp VJ()
		{
			return new CoF();
		}

		public override Vp Vh()
		{
			return new CtH();
		}

		/// <summary>
		/// CoG is the only one of the four later classes whose VR gives null.
		/// </summary>
		public override Vp VR()
		{
			return null;
		}

		public override Vp VX()
		{
			return new CtE();
		}

		public override Vp VS()
		{
			return new Ctq();
		}

		public override Vp VB()
		{
			return new CtK();
		}

		public override Vp Vt()
		{
			return new CoC();
		}

		public override Vp Vi()
		{
			return new CGz();
		}

		public override Vp Vm()
		{
			return new CoH();
		}

		public override Vp VN()
		{
			return new CGK();
		}

		public override Vp VE()
		{
			return new CGs();
		}

		public override Vp VQ()
		{
			return new Coy();
		}

		public override Vp VG()
		{
			return new CtB();
		}

		public override Vp Vd()
		{
			return new CGw();
		}

		public override Vp VA()
		{
			return new CGR();
		}
	}
}
