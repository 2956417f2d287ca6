/*
 * Envelope scheme for a format whose segments are IXS, TXS, TXE and IXE instead of ISA, GS, GE and
 * IEA. All delimiters are zero, PF returns null, and the capability checks shown return false. uyW
 * splits a single-value segment into the fixed-width fields of its definition, and JM builds a TXS
 * header from fixed character offsets of an existing segment. The four definitions are shared
 * fields handed out by uyu, JM, yt and JN.
 */
using System;
using System.Text;

namespace fendavel
{
	/// <summary> An extension of the Control Structure Scheme for X12 transmission files.</summary>
	sealed class MJl : MpJ
	{
		public MJl()
		{
			InitTerminatingTypes();
			InitDefinitions();
		}
		
		private MJD _isa = new MJD();
		private MJD _gs = new MJD();
		private MJD _ge = new MJD();
		private MJD _iea = new MJD();
		
		public override void uyt()
		{
			base.uyt();
		}
		
		public override int uyV()
		{
			int nKeywords = 4;
			return nKeywords;
		}
		
		public override void uNr(Mpq delimiters)
		{
			delimiters.R('\0');
			delimiters.v('\0');
			delimiters.G('\0');
			delimiters.Y('\0');
			delimiters.U('\0');
		}
		
		public override System.String uNb(Msi cElement)
		{
			string verNumber = ""; // There is no version number for interchange components
			return verNumber;
		}
		
		public override System.String uNV(Msi cElement)
		{
			string sControlNum = ""; // There is no sControlNum for interchange components
			return sControlNum;
		}
		
		public override System.String uNZ(Msi cElement)
		{
			string interchangeVerNum = cElement.KG(2);
			return interchangeVerNum;
		}
		
		public override System.String uyX(Msi cElement)
		{
			string ackReqCode = ""; // There is no ackReqCode for interchange components
			return ackReqCode;
		}
		
		public override System.String uNt(Msi cElement)
		{
			string transSetIdentifier = cElement.O(0).m();
			return transSetIdentifier;
		}
		
		public override void uyW(Msi cElement)
		{
			if ("TXS".Equals(cElement.k()))
			{
				uNS(cElement.O(1).m()); // Version number from TXS element
			}
			else if (MpZ.e(cElement.k(), "TXE"))
			{
				uNS(""); // There is no versionNumber for the TXE element
			}
			else if (!"IXS".Equals(cElement.k()) && !"TXE".Equals(cElement.k()))
			{
				// search the definition for a size specifier
				MJD eeDir = cElement.f();
				// Splitting runs only when the segment holds exactly one element and its
				// definition has more than one.
				if (eeDir != null && cElement.v() == 1 && eeDir.f() > 1)
				{
					Mao cPart = cElement.O(0);
					System.String value_Renamed = cPart.T();
					
					for (int i = 0; i < eeDir.f(); ++i)
					{
						MJt elementRep = (MJt) eeDir.f(i);
						if (cElement.v() == i)
						{
							cElement.KH(new Mao());
						}
						cPart = cElement.O(i);
						System.String val_Renamed = value_Renamed;
						// Each field takes up to its maximum length and passes the rest on; a
						// shorter piece is padded with spaces and empties the remainder. With
						// maximums 3, 2 and 5 and the value "ABC01X", the fields become "ABC",
						// "01", then "X" padded to five characters. Missing elements are appended
						// as the loop reaches them.
						if (val_Renamed.Length > elementRep.uyN())
						{
							val_Renamed = Ghs.m(val_Renamed, 0, elementRep.uyN());
							value_Renamed = Ghs.ys(value_Renamed, elementRep.uyN());
						}
						else
						{
							StringBuilder buf = new StringBuilder(val_Renamed);
							MpJ.s(elementRep.uyN() - val_Renamed.Length, ' ', buf);
							val_Renamed = buf.ToString();
							value_Renamed = "";
						}
						cPart.B(val_Renamed);
					}
				}
			}
		}
		
		public override bool uXu()
		{
			return false;
		}
		
		public override bool uXM()
		{
			return false;
		}
		
		public override bool uXN()
		{
			return false;
		}
		
		public override bool uXy()
		{
			return false;
		}
		public override bool uXX()
		{
			return false;
		}
		
		/// <summary> Syntax Errors</summary>
		public override bool uXg()
		{
			return false;
		}
		public override int uXF()
		{
			return 3;
		}
		
		public override Msi PF(Mpx cUsr, System.String line)
		{
			return null;
		}
		
		public override MJD uyu(System.String eeName)
		{
			MJD eed;
			if ("IXS".Equals(eeName))
			{
				eed = _isa;
			}
			else if ("TXS".Equals(eeName))
			{
				eed = _gs;
			}
			else if ("TXE".Equals(eeName))
			{
				eed = _ge;
			}
			else if ("IXE".Equals(eeName))
			{
				eed = _iea;
			}
			else
			{
				eed = null;
			}
			return eed;
		}
		
		public override System.String uyZ()
		{
			System.String trailString = ""; // nothing special about trailing hilites.
			return trailString;
		}
		
		/// <summary> Sets a default IXS, in case none is provided</summary>
		public override void uyM(Msi isa)
		{
			isa.G(_isa);
		}
		
		public override void uyN(Msi gs)
		{
		}
		
		public override void JM(MJx newMsg, System.String newST, Msi st)
		{
			if (st.v() == 1)
			{
				Mao cPart = st.O(0);
				System.String field = "";
				System.String value_Renamed = cPart.T();
				int x = 0;
				// Leading CR and LF characters are skipped before any offset is taken.
				while (x < value_Renamed.Length && (value_Renamed[x] == '\r' || value_Renamed[x] == '\n'))
				{
					x++;
				}
				// From the first non-break character x, the two characters at x+3 and x+4 become
				// the version, and x+28 through x+32 become the third field when the value is long
				// enough. A value shorter than x+5 leaves the version unchanged and the field
				// empty.
				if (value_Renamed.Length >= x + 5)
				{
					field = Ghs.m(value_Renamed, x + 3, x + 5);
					uNS(field);
					if (value_Renamed.Length >= x + 33)
					{
						field = Ghs.m(value_Renamed, x + 28, x + 33);
					}
					else
					{
						field = "";
					}
				}
				st.f(0, newST);
				st.f(1, uyb());
				st.f(2, field);
			}
			else
			{
				st.G(_gs);
			}
			// The TXS definition receives newMsg whichever branch ran.
			_gs.D(newMsg);
		}
		
		public override void yt(MJx newMsg, Msi st, Msi se, int count)
		{
			se.G(_ge);
		}
		
		public override void JN(Msi isa, Msi iea, int count)
		{
			iea.G(_iea);
		}
		
		public override void uyy(Msi msg)
		{
		}

		private void InitTerminatingTypes()
		{
			// Positions 1 and 4 are empty where MJZ names GS and GE.
			O = new System.String[] { "IXS", "", "TXS", "TXE", "", "IXE" };
		}
		
		private void InitDefinitions()
		{
			_isa.H();
			_gs.H();
			_ge.H();
			_iea.H();
			DefineLoop("IXS", _isa);
			DefineLoop("TXS", _gs);
			DefineLoop("TXE", _ge);
			DefineLoop("IXE", _iea);
		}
		
		private void DefineLoop(System.String loopName, MJD eeDef)
		{
			eeDef.C(loopName);
			eeDef.e(loopName);
			if ("TXS".Equals(loopName))
			{
				// TXS fields have fixed widths of 3, 2 and 5, which set where uyW cuts a single
				// value; IXS and IXE get only their names.
				eeDef.e("Type", 4, 3, 3, true, "Message Type");
				eeDef.e("Version", 4, 2, 2, true, "Version Number");
				eeDef.e("CtrlNum", 4, 5, 5, true, "Control Number");
			}
			else if ("TXE".Equals(loopName))
			{
				eeDef.e("", 4, 1, 10, false, "Number of Included Segments");
				eeDef.e("", 4, 1, 5, false, "Number of Included Functional Groups");
			}
		}
	}
}
