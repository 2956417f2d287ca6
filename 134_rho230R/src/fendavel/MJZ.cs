/*
 * Defines the X12 interchange envelope for the parser: default delimiters, shared ISA, GS, GE and
 * IEA element definitions, and checks on parsed segments. PF reads the raw ISA line to learn the
 * element separator, segment terminator, component separator and version, then passes the
 * delimiters to uNQ. uyW later validates GS and ISA segments, and uyy requires control-number
 * elements to be present. The flag fields set by the constructors and setters shape both the
 * definitions and the checks, so the setters that touch definitions (k and uNK) update or rebuild
 * them.
 */
using System;

namespace fendavel
{
	/// <summary> An extension of the Control Structure Scheme for X12 transmission files.</summary>
	sealed class MJZ : MpJ
	{
		public MJZ()
		{
			// The flags are set before InitDefinitions runs because DefineLoop reads _shortGSDate
			// for the GS04 minimum length.
			_enforceVersion = false;
			_enforcePrecision = true;
			_relaxRequiredMinLengths = false;
			_useCommonDateTime = true;
			_shortGSDate = false;
			InitSegmentNames();
			InitDefinitions();
		}
		
		public MJZ(bool enforceVersion)
		{
			_enforceVersion = enforceVersion;
			_enforcePrecision = true;
			_relaxRequiredMinLengths = false;
			_useCommonDateTime = true;
			_shortGSDate = false;
			InitSegmentNames();
			InitDefinitions();
		}
		
		public void e(bool enforce)
		{
			_enforceVersion = enforce;
		}
		
		public void f(bool enforce)
		{
			_enforcePrecision = enforce;
		}
		
		/// <summary>
		/// Passing true makes uyW skip the minimum-length test on ISA elements; the maximum-length
		/// test still applies.
		/// </summary>
		public void H(bool enforce)
		{
			_relaxRequiredMinLengths = enforce;
		}
		
		public void q(bool setDefault)
		{
			_useCommonDateTime = setDefault;
		}
		
		/// <summary>
		/// The definitions are rebuilt only when the value differs from i(), which AddElement also
		/// reads for each element it adds.
		/// </summary>
		public override void uNK(bool setDefaults)
		{
			if (setDefaults != i())
			{
				base.uNK(setDefaults);
				InitDefinitions();
			}
		}
		
		/// <summary>
		/// Changes the existing GS04 definition (index 3 of _gs) in place rather than rebuilding.
		/// It passes the same 6-or-8 value that DefineLoop gives as GS04's minimum length, and a
		/// repeated value does nothing.
		/// </summary>
		public void k(bool shortDate)
		{
			if (shortDate != _shortGSDate)
			{
				_shortGSDate = shortDate;
				((MJt)_gs.f(3)).R(_shortGSDate?6:8);
			}
		}
		
		private bool _enforceVersion;
		private bool _enforcePrecision; // Enforce Precise Component/Elem sizes
		private bool _relaxRequiredMinLengths;
		private bool _useCommonDateTime;
		private bool _shortGSDate; // 6-character dates in GS04
		private MYt _X12Tables = new MYt();
		private MJD _isa = new MJD();
		private MJD _gs = new MJD();
		private MJD _ge = new MJD();
		private MJD _iea = new MJD();
		
		public override int uyV()
		{
			int nKeywords = 0;
			return nKeywords;
		}
		
		/// <summary>
		/// PF shows the roles of these setters: R takes the element separator, v the segment
		/// terminator, G the component separator, and Y a value read from ISA11.
		/// </summary>
		public override void uNr(Mpq delimiters)
		{
			delimiters.R('*');
			delimiters.v('~');
			delimiters.G('>');
			delimiters.Y('^');
			delimiters.U('\0');
		}
		
		/// <summary>
		/// Clears the tables and resets three flags; _enforcePrecision and _shortGSDate keep their
		/// current values.
		/// </summary>
		public override void uXW()
		{
			base.uXW();
			_X12Tables.l();
			_enforceVersion = false;
			_relaxRequiredMinLengths = false;
			_useCommonDateTime = true;
		}
		
		public override System.String uNb(Msi cElement)
		{
			System.String verNumber = cElement.KG(12);
			return verNumber;
		}
		
		public override System.String uNV(Msi cElement)
		{
			System.String sControlNum = cElement.KG(5);
			return sControlNum;
		}
		
		public override System.String uNZ(Msi cElement)
		{
			System.String interchangeVerNum = cElement.KG(1);
			return interchangeVerNum;
		}
		
		public override System.String uNt(Msi cElement)
		{
			System.String transSetIdentifier = cElement.KG(0);
			return transSetIdentifier;
		}
		
		public override void uyW(Msi cElement)
		{
			if ("GS".Equals(cElement.k()))
			{
				// GS08 is index 7, so at least eight elements are needed before the version can be
				// read.
				if (cElement.v() > 7)
				{
					uNS(cElement.O(7).T()); // Version number from GS element
				}
				else
				{
					throw new MhD(1101, "Invalid segment: Missing elements in GS. Cannot parse version value.");
				}
			}
			else if ("ISA".Equals(cElement.k()))
			{
				// A full ISA has 16 elements, and the fixed indices used below and in PF assume
				// all of them exist.
				if (cElement.v() >= 16)
				{
					if (_enforcePrecision)
					{
						for (int i = 0; i < cElement.v(); ++i)
						{
							Mao cPart = cElement.O(i);
							MJt elementRep = (MJt) cPart.D();
							if (elementRep != null)
							{
								System.String value_Renamed = cPart.T();
								// Elements without a definition are skipped, and the minimum is
								// ignored when relaxed. For example, ISA13 is defined as 9 to 9,
								// so "12345" throws 1099 unless _relaxRequiredMinLengths is set.
								if (value_Renamed.Length > elementRep.uyN() || (!_relaxRequiredMinLengths && value_Renamed.Length < elementRep.p()))
								{
									throw new MhD(1099, "Value for field " + elementRep.Y() + " has length (" + value_Renamed.Length + ") outside of range [" + elementRep.p() + "," + elementRep.uyN() + "].");
								}
							}
						}
					}
					
					// Validate ISA lexicals
					Mao cPart2 = cElement.O(8);
					// ISA09 must be exactly six characters and pass both MpZ.f and MpZ.j; ISA10
					// below must be exactly four.
					System.String date = cPart2.T();
					if ((date.Length != 6) || !MpZ.f(date) || !MpZ.j(date, ""))
					{
						throw new MhD(1103, "ISA09 contains invalid date.");
					}
					cPart2 = cElement.O(9);
					System.String time = cPart2.T();
					if ((time.Length != 4) || !MpZ.f(time) || !MpZ.j(time, ""))
					{
						throw new MhD(1104, "ISA10 contains invalid time.");
					}
				}
				else
				{
					throw new MhD(1102, "Invalid segment: Missing elements in ISA or ISA too short.");
				}
			}
		}
		
		public override bool uXu()
		{
			System.String specVersion = uyb();
			// When MpZ.G holds for the version string the answer is false; otherwise a parsed
			// value of 402 or more yields true, so 401 gives false.
			if (MpZ.G(specVersion))
			{
				return false;
			}
			int version = MpZ.U(specVersion);
			return (version >= 402);
		}
		
		public override Msi PF(Mpx cUsr, System.String line)
		{
			if (!(line.StartsWith("ISA", System.StringComparison.Ordinal)))
			{
				throw new MhD(1003, "Did not find ISA segment");
			}
			
			// The character right after "ISA" is taken as the element separator, e.g. '*' in
			// "ISA*00*".
			char eeDelim = line[3];
			
			Mpq delimiters = new Mpq();
			// A final CR or LF counts as a line break rather than a terminator and is cleared to
			// '\0'.
			char nlToReplace = line[line.Length - 1];
			if (nlToReplace == '\r' || nlToReplace == '\n')
			{
				nlToReplace = '\0';
			}
			delimiters.rV( T());
			delimiters.R( eeDelim);
			delimiters.v( nlToReplace);
			delimiters.G('\0');
			delimiters.Y('\0');
			
			MJD eeDef = uyu("ISA");
			// The ISA line is parsed on its own with only the element separator and terminator
			// set; the component and fourth delimiters stay zero until the parsed ISA supplies
			// them.
			_X12Tables.B();
			_X12Tables.n(delimiters);
			_X12Tables.uyF(eeDef);
			_X12Tables.U(cUsr, line);
			_X12Tables.uXc();
			Msi isa = _X12Tables.n();
			
			if (isa.v() >= 16)
			{
				Mao cPart = isa.O(isa.v() - 1);
				System.String last = cPart.T();
				// The component separator is the first character of the last element (ISA16). An
				// empty ISA16 gives '\0', and a space is dropped when _useCommonDateTime is false.
				char sep = (last.Length > 0?last[0]:'\0');
				if (!this._useCommonDateTime && sep == ' ')
				{
					sep = '\0';
				}
				delimiters.G( sep);
				
				cPart = isa.O(11);
				uNS(cPart.T()); // Set the version from ISA.
				// If the ISA12 version cannot be parsed, the exception is swallowed and 401 is
				// kept, which leaves the ISA11 branch below off.
				int version = 401;
                try
                {
                    version = MpZ.U(uyb());
                }
                catch (System.Exception)
                {
                }

				// ISA11's character becomes the fourth delimiter only when the version is 404 or
				// more and _enforceVersion is set; a 'U' leaves it at '\0'.
				if ((version >= 404) && _enforceVersion)
				{
					cPart = isa.O(10);
					if (cPart.x() != 'U')
					{
						delimiters.Y( cPart.x());
					}
				}
				
				// Delimiters reach uNQ only when the ISA has all 16 elements; a short segment is
				// just named "ISA" and returned.
				uNQ(delimiters);
			}
			else
			{
				isa.e("ISA");
			}
			
			return isa;
		}
		
		/// <summary>
		/// The same field instance is returned on every call, so in-place edits such as those made
		/// by k reach every later caller; any other name gives null.
		/// </summary>
		public override MJD uyu(System.String eeName)
		{
			MJD eed;
			if ("ISA".Equals(eeName))
			{
				eed = _isa;
			}
			else if ("GS".Equals(eeName))
			{
				eed = _gs;
			}
			else if ("GE".Equals(eeName))
			{
				eed = _ge;
			}
			else if ("IEA".Equals(eeName))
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
		
		/// <summary> Sets a default x12.00 ISA, in case none is provided</summary>
		public override void uyM(Msi isa)
		{
			isa.G(uyu("ISA"));
			// This must come after the default sizes are set
			isa.f(15, string.Concat(T().H()));
			isa.f(10, "U");
		}
		
		/// <summary> Sets a default x12.00 GS, in case none is provided</summary>
		public override void uyN(Msi gs)
		{
			gs.G(uyu("GS"));
			// GS08 receives the current version from uyb.
			gs.f(7, uyb());
		}
		
		/// <summary>
		/// With a null newMsg, st is only named "ST" and gets no definition before its first
		/// element is set to newST.
		/// </summary>
		public override void JM(MJx newMsg, System.String newST, Msi st)
		{
			if (newMsg != null)
			{
				st.G(newMsg.T(0));
			}
			else
			{
				st.e("ST");
			}
			st.f(0, newST);
		}
		
		/// <summary>
		/// Each branch requires the element that uNb (12), uNV (5) or uNZ (1) reads, and throws
		/// MpZ.ge with the segment's q() value when x reports it missing.
		/// </summary>
		public override void uyy(Msi cElement)
		{
			if (T(cElement.k()))
			{
				if (!cElement.x(12))
				{
					throw MpZ.ge(cElement.q(), "Control Number");
				}
			}
			else if (j(cElement.k()))
			{
				if (!cElement.x(5))
				{
					throw MpZ.ge(cElement.q(), "Control Number");
				}
			}
			else if (this.i(cElement.k()))
			{
				if (!cElement.x(1))
				{
					throw MpZ.ge(cElement.q(), "Control Number");
				}
			}
		}
		
		/// <summary>
		/// The element arguments are name, usage, minimum, maximum, enum flag and description.
		/// GS04's minimum follows _shortGSDate at build time, and a name matching no branch gets
		/// only the C and e calls.
		/// </summary>
		private void DefineLoop(System.String loopName, MJD eeDef)
		{
			eeDef.C(loopName);
			eeDef.e(loopName);
			if (MpZ.e(loopName, "ISA"))
			{
				AddElement(eeDef, "ISA01", 1, 2, 2, false, "Authorization Information Qualifier");
				AddElement(eeDef, "ISA02", 3, 10, 10, false, "Authorization Information");
				AddElement(eeDef, "ISA03", 1, 2, 2, false, "Security Information Qualifer");
				AddElement(eeDef, "ISA04", 3, 10, 10, false, "Security Information");
				AddElement(eeDef, "ISA05", 1, 2, 2, false, "Interchange ID Qualifier");
				AddElement(eeDef, "ISA06", 1, 15, 15, false, "Interchange Sender ID");
				AddElement(eeDef, "ISA07", 1, 2, 2, false, "Interchange ID Qualifier");
				AddElement(eeDef, "ISA08", 1, 15, 15, false, "Interchange Receiver ID");
				AddElement(eeDef, "ISA09", 5, 6, 6, false, "Interchange Date");
				AddElement(eeDef, "ISA10", 6, 4, 4, false, "Interchange Time");
				AddElement(eeDef, "ISA11", 1, 1, 1, false, "Interchange Control Standards Identifier");
				AddElement(eeDef, "ISA12", 1, 5, 5, false, "Interchange Control Version Number Code");
				AddElement(eeDef, "ISA13", 4, 9, 9, false, "Inter Control Number");
				AddElement(eeDef, "ISA14", 1, 1, 1, false, "Acknowlegment Requested Code");
				AddElement(eeDef, "ISA15", 1, 1, 1, false, "Interchange Usage Indicator Code");
				AddElement(eeDef, "ISA16", 1, 1, 1, false, "Component Element Separator");
			}
			else if (MpZ.e(loopName, "GS"))
			{
				AddElement(eeDef, "GS01", 1, 2, 2, false, "Functional Identifier Code");
				AddElement(eeDef, "GS02", 1, 2, 15, false, "Application Sender's Code");
				AddElement(eeDef, "GS03", 1, 2, 15, false, "Application Receiver's Code");
				AddElement(eeDef, "GS04", 5, _shortGSDate ? 6 : 8, 8, false, "Date");
				AddElement(eeDef, "GS05", 6, 4, 8, false, "Time");
				AddElement(eeDef, "GS06", 4, 1, 9, false, "Group Control Number");
				AddElement(eeDef, "GS07", 1, 1, 2, false, "Responsible Agency Code");
				AddElement(eeDef, "GS08", 1, 1, 12, false, "Version / Release / Industry Identifier Code");
			}
			else if (MpZ.e(loopName, "GE"))
			{
				AddElement(eeDef, "GE01", 4, 1, 6, false, "Number of Transaction Sets Included");
				AddElement(eeDef, "GE02", 4, 1, 9, false, "Group Control Number");
			}
			else if (MpZ.e(loopName, "IEA"))
			{
				AddElement(eeDef, "IEA01", 4, 1, 5, false, "Number of Included Functional Groups");
				AddElement(eeDef, "IEA02", 4, 9, 9, false, "Interchange Control Number");
			}
		}
		
		private void AddElement(MJD eeDef, System.String name, int usage, int minLength, int maxLength, bool isEnum, System.String desc)
		{
			eeDef.e(name, usage, minLength, maxLength, isEnum, desc);
			// When i() is true, the element just added (the last index) is passed to Mpn.m
			// together with its description.
			if (this.i())
			{
				MJt x = (MJt) eeDef.f(eeDef.f() - 1);
				Mpn.m(0, x, desc);
			}
		}
		
		private void InitSegmentNames()
		{
			// The six segment names sit in fixed positions; MJl fills the same array with empty
			// strings at positions 1 and 4.
			MJZ g = this;
			((MpJ)g).O = new String[]{"ISA", "GS", "ST", "SE", "GE", "IEA"};
		}
		
		private void InitDefinitions()
		{
			// H() runs on each definition before DefineLoop adds its elements again, and uNK
			// relies on this when it calls this method a second time.
			_isa.H();
			_gs.H();
			_ge.H();
			_iea.H();
			DefineLoop("ISA", _isa);
			DefineLoop("GS", _gs);
			DefineLoop("GE", _ge);
			DefineLoop("IEA", _iea);
		}
	}
}
