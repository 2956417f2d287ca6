/*
 * Describes the HL7 envelope segments for the parser. The constructor builds six segment
 * descriptors: the FHS, BHS and MSH headers and the TXE, BTS and FTS trailers, each with its
 * elements and typed composites. The overrides then read these descriptors or attach them to
 * segments. Yn is the entry point for a header line: it checks the segment name and length, takes
 * the delimiters from the characters after the name, and hands them with the matching descriptor
 * to profileBuilder, which returns the parsed segment. firstHeaderName is set by the first Yn call
 * and cleared by qFR, so what qFb returns depends on that order.
 */
using System;

namespace Compression {
	// Encapsulates the HL7 protocol.  For begin/end messages, defines MSH, TXE, BTS, and FTS.
	// Specifically for headers, defines FHS and BHS.
	internal sealed class EdiEnvelopeV4 : IEdiSyntax {
		/// <summary>
		/// Builds all six descriptors once at construction, so later calls only reuse them.
		/// </summary>
		public EdiEnvelopeV4() {
			InitHeaderNames();
			InitProfiles();
		}
		public override void qFV() {
			base.qFV();
			profileBuilder.y(null);
		}
		public override int qFF() {
			int ret = 5;
			return ret;
		}
		/// <summary>
		/// Sets default delimiters through the same five setters that Yn fills from header
		/// positions 3 to 7, plus '\r' through j, as Yn also does.
		/// </summary>
		public override void qIW(IEdiCompositeElement protocol) {
			protocol.j('\r');
			protocol.o('|');
			protocol.i('^');
			protocol.h('~');
			protocol.e('\\');
			protocol.X('&');
		}
		/// <summary>
		/// After this reset, the next Yn call records its segment name as the first header again.
		/// </summary>
		public override void qFR() {
			base.qFR();
			profileBuilder.D();
			firstHeaderName = "";
		}
		public override string qIJ(EdiSegmentData m) {
			// Field 10 is read only when the segment has more than 10 fields; a shorter segment
			// yields an empty string.
			string ret = m.m() > 10 ? m.gi(10) : "";
			return ret;
		}
		public override string qIY(EdiSegmentData m) {
			string ret = m.m() > 10 ? m.gi(10) : "";
			return ret;
		}
		public override string qIg(EdiSegmentData m) {
			// Unlike qIJ and qIY, field 9 is read without checking the field count.
			string ret = m.gi(9);
			return ret;
		}
		public override string qIH(EdiSegmentData m) {
			string ret = "";
			return ret;
		}
		public override string qIn(EdiSegmentData m) {
			// Joins the first two occurrences of field 8 with an underscore and ignores later
			// ones: occurrences "A", "B", "C" give "A_B", a single "A" gives "A", and none gives
			// an empty string.
			FieldCursor f = m.LQ(8);
			string infoPath = "";
			if(f.GetOccurrenceCount() > 0) {
				infoPath = f.GetValueAt(0);
				if(f.GetOccurrenceCount() > 1)
					infoPath += "_" + f.GetValueAt(1);
			}
			string ret = infoPath;
			return ret;
		}
		public override void qIE(EdiSegmentData ss) {
			// Only MSH segments are checked; other names pass with no action. An MSH needs at
			// least 12 fields so that index 11 exists. The first occurrence of that field goes to
			// qIU, or the field's label when it has no occurrences.
			if("MSH".Equals(ss.w())) {
				if(ss.m() < 12)
					throw new PgpException(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
				FieldCursor fld = ss.LQ(11);
				if(fld.GetOccurrenceCount() > 0)
					qIU(fld.GetValueAt(0));
			else
					qIU(fld.CurrentLabel());
			}
		}
		public override bool qFU() {
			bool ret = true;
			return ret;
		}
		public override bool qFb() {
			// True only when the first header Yn saw since construction or the last qFR was FHS.
			// For example, an FHS, BHS, MSH sequence gives true, while a lone MSH gives false.
			bool ret = "FHS".Equals(firstHeaderName);
			return ret;
		}
		public override bool qFn() {
			bool ret = false;
			return ret;
		}
		public override bool qIt(EdiSegmentData ss) {
			// Any segment with at least one field is accepted.
			bool ret = ss.m() > 0;
			return ret;
		}
		public override bool qFJ() {
			bool ret = false;
			return ret;
		}

		protected internal override void qIp(IEdiCompositeElement proto) {
			base.qIp(proto);
		}
		public override EdiSegmentData Yn(Measurement ty, string buffer) {
			// Only a line starting with FHS, BHS or MSH is accepted, compared ordinally; anything
			// else fails with code 1003 before the length check runs.
			if(!buffer.StartsWith("FHS", System.StringComparison.Ordinal) && !buffer.StartsWith("BHS", System.StringComparison.Ordinal) && !buffer.StartsWith("MSH", System.StringComparison.Ordinal)) {
				throw new PgpException(1003, "Did not find MSH segment.");
			}
			// At least 10 characters are required, so the delimiter reads at indexes 3 to 7 and
			// the Remove(0, 8) below stay within the string.
			if(buffer.Length < 10) {
				throw new PgpException(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
			}
			IEdiCompositeElement proto = new IEdiCompositeElement();
			proto.tY(base.i());
			proto.j('\r');
			// In the HL7 header layout, the character right after the three-letter name is the
			// field separator and the next four are the encoding characters. Each one goes to the
			// same setter that qIW uses for its default.
			proto.o(buffer[3]);
			proto.i(buffer[4]);
			proto.h(buffer[5]);
			proto.e(buffer[6]);
			proto.X(buffer[7]);
			string name = buffer.Substring(0, 3);
			// Only the first header seen is kept, so an FHS followed by an MSH leaves FHS here.
			if(firstHeaderName.Length == 0)
				firstHeaderName = name;
			profileBuilder.f();
			profileBuilder.h(proto);
			// The descriptor comes from qIx; all three names that pass the check above map to a
			// non-null descriptor.
			profileBuilder.qIL(qIx(name));
			// The segment text is rebuilt as the name, two proto.u() characters, then the buffer
			// after its first eight characters, so the delimiter block at indexes 3 to 7 is
			// dropped from what profileBuilder.i receives. For "MSH|^~\&|APP" the kept tail is
			// "|APP".
			name += proto.u();
			name += proto.u();
			name += buffer.Remove(0, 8);
			profileBuilder.i(ty, name);
			profileBuilder.qFE();
			qIp(proto);
			EdiSegmentData ret = profileBuilder.c();
			// After parsing, fields 0 and 1 are relabelled from proto: field 0 from one of its
			// characters and field 1 from four of them joined.
			FieldCursor ssName = ret.LQ(0);
			ssName.SetLabel(proto.u() + "");
			FieldCursor ssPath = ret.LQ(1);
			ssPath.SetLabel(proto.j() + "" + proto.i() + "" + proto.o() + "" + proto.a() + "");
			return ret;
		}
		public override EdiSegmentDescriptor qIx(string name) {
			EdiSegmentDescriptor ret;
			// Returns null for any name other than the six envelope segments, so callers get no
			// descriptor for unknown names.
			if("FHS".Equals(name))
				ret = fileHeader;
			else if("BHS".Equals(name))
				ret = batchHeader;
			else if("MSH".Equals(name))
				ret = messageHeader;
			else if("TXE".Equals(name))
				ret = transmissionTrailer;
			else if("BTS".Equals(name))
				ret = batchTrailer;
			else if("FTS".Equals(name))
				ret = fileTrailer;
			else
				ret = null;
			return ret;
		}
		public override string qFC() {
			string ret = "";
			return ret;
		}
		public override void qId(EdiSegmentData m) {
			m.i(fileHeader);
		}
		public override void qIM(EdiSegmentData m) {
			m.i(batchHeader);
		}
		/// <summary>
		/// Attaches the MSH descriptor to pStatus and passes the message schema to it; infoPath is
		/// not read.
		/// </summary>
		public override void Un(EdiSchema message, string infoPath, EdiSegmentData pStatus) {
			pStatus.i(messageHeader);
			messageHeader.P(message);
		}
		/// <summary>
		/// Only m is used; the TXE descriptor is attached to it whatever the other arguments are.
		/// </summary>
		public override void IA(EdiSchema segment, EdiSegmentData segGroup, EdiSegmentData m, int cardinality) {
			m.i(transmissionTrailer);
		}
		/// <summary>
		/// Attaches the BTS descriptor to user_fields; fields and userCardinality are not read.
		/// </summary>
		public override void UY(EdiSegmentData fields, EdiSegmentData user_fields, int userCardinality) {
			user_fields.X(batchTrailer);
		}
		/// <summary>
		/// Same as UY but with the FTS descriptor.
		/// </summary>
		public override void UJ(EdiSegmentData fields, EdiSegmentData user_fields, int userCardinality) {
			user_fields.X(fileTrailer);
		}
		public override void qIS(EdiSegmentData pStatus) {
		}
		void 
		AddElement(EdiSegmentDescriptor cs, string id, int type, int minLength, int maxLength, bool optional, string description) {
			// The element is appended to cs, so the one just added sits at index cs.P() - 1. When
			// c() is true, its description is also registered with a first argument of 0.
			cs.j(id, type, minLength, maxLength, optional, description);
			if(c())
				EdiDescriptionRegistry.G(0, (EdiField)cs.w(cs.P() - 1), description); // add description
		}
		void 
		AddComponent(EdiCompositeNode fld, int type, int minLength, int maxLength, bool optional, string description) {
			// Same pattern as AddElement for a component inside a composite, registered with a
			// first argument of 1.
			fld.m(type, minLength, maxLength, optional, description);
			if(c())
				EdiDescriptionRegistry.G(1, (EdiField)fld.c(fld.m() - 1), description); // add description
		}
		void AddComposite(EdiSegmentDescriptor cs, string id, bool optional, string description, string dataType) {
			// Adds the composite first, then fetches it by the last index so that components can
			// be appended to it. Which fixed list applies is chosen by dataType through
			// EdiStringUtil.l: HD gets three components, TS two, MSG three, PT two, VID one, CWE
			// six, EI four and XON one.
			cs.j(dataType, optional, description);
			EdiCompositeNode subf = cs.D(cs.P() - 1);
			if(EdiStringUtil.l(dataType, "HD")) {
				AddComponent(subf, 3, 1, 20, false, "Namespace ID");
				AddComponent(subf, 3, 1, 199, true, "Universal ID");
				AddComponent(subf, 3, 1, 6, true, "Universal ID Type");
			}
			else if(EdiStringUtil.l(dataType, "TS")) {
				AddComponent(subf, 6, 1, 24, false, "Time");
				AddComponent(subf, 1, 1, 1, true, "Degree Of Precision");
			}
			else if(EdiStringUtil.l(dataType, "MSG")) {
				AddComponent(subf, 1, 1, 3, false, "Message Code");
				AddComponent(subf, 1, 0, 3, false, "Trigger Event");
				AddComponent(subf, 1, 1, 7, true, "Message Structure");
			}
			else if(EdiStringUtil.l(dataType, "PT")) {
				AddComponent(subf, 1, 1, 3, false, "Processing Id");
				AddComponent(subf, 1, 1, 3, true, "Processing Mode");
			}
			else if(EdiStringUtil.l(dataType, "VID")) {
				AddComponent(subf, 1, 1, 8, false, "Version ID");
			}
			else if(EdiStringUtil.l(dataType, "CWE")) {
				AddComponent(subf, 1, 1, 20, false, "Identifier");
				AddComponent(subf, 1, 1, 199, true, "Text");
				AddComponent(subf, 1, 1, 20, true, "Name Of Coding System");
				AddComponent(subf, 1, 1, 20, true, "Alternate Identifier");
				AddComponent(subf, 1, 1, 199, true, "Alternate Text");
				AddComponent(subf, 1, 1, 20, true, "Name Of Alternate Coding System\n");
			}
			else if(EdiStringUtil.l(dataType, "EI")) {
				AddComponent(subf, 1, 1, 199, true, "Entity Identifier");
				AddComponent(subf, 1, 1, 20, true, "Namespace ID");
				AddComponent(subf, 1, 1, 199, true, "Universal ID");
				AddComponent(subf, 1, 1, 6, true, "Universal ID Type");
			}
			else if(EdiStringUtil.l(dataType, "XON")) {
				AddComponent(subf, 1, 1, 50, true, "Organization Name");
			}
			// Applied after the branches, so a data type matching none of the listed codes gets no
			// components but still receives its id.
			subf.o(id);
		}
        // Support for addtl header/trailer segments.
		void InitHeaderNames() {
           
		// Lists the six segment names handled here, in the same order in which InitProfiles builds
		// them.
		this.jev = new string[] {"FHS","BHS","MSH","TXE","BTS","FTS"};
		}
		void InitProfiles() {
			// X() is called on each descriptor before BuildProfile fills it; the field
			// initializers have already created all six by the time the constructor runs this.
			fileHeader.X();
			batchHeader.X();
			messageHeader.X();
			transmissionTrailer.X();
			batchTrailer.X();
			fileTrailer.X();
			BuildProfile("FHS", fileHeader);
			BuildProfile("BHS", batchHeader);
			BuildProfile("MSH", messageHeader);
			BuildProfile("TXE", transmissionTrailer);
			BuildProfile("BTS", batchTrailer);
			BuildProfile("FTS", fileTrailer);
		}
		void BuildProfile(string name, EdiSegmentDescriptor cs) {
			// The name is given to the descriptor through both i and e before any elements are
			// added. Elements are appended in call order, so positions follow the numbering in
			// their ids: MSH.9 is the ninth added.
			cs.i(name);
			cs.e(name);
            
		if(EdiStringUtil.l(name,"FHS")) {
            AddElement(cs, "FHS.1" , 3, 1, 1, false, "File Field Separator");
            AddElement(cs, "FHS.2" , 1, 4, 4, false, "File Encoding Characters");
            AddComposite(cs, "FHS.3" , true, "File Sending Application", "HD");
            AddComposite(cs, "FHS.4" , true, "File Sending Facility", "HD");
            AddComposite(cs, "FHS.5" , true, "File Receiving Application", "HD");
            AddComposite(cs, "FHS.6" , true, "File Receiving Facility", "HD");
            AddElement(cs, "FHS.7" , 6, 1, 24, true, "File Creation Date/Time");
            AddElement(cs, "FHS.8" , 1, 0, 40, true, "File Security");
            AddElement(cs, "FHS.9" , 1, 0, 20, true, "File Name/ID");
            AddElement(cs, "FHS.10" , 1, 0, 80, true, "File Header Comment");
            AddElement(cs, "FHS.11" , 1, 0, 20, true, "File Control ID");
            AddElement(cs, "FHS.12" , 1, 0, 20, true, "Reference File Control ID");
            AddComposite(cs, "FHS.13" , true, "File Sending Network Address", "HD");
            AddComposite(cs, "FHS.14" , true, "File Receiving Network Address", "HD");
		} else if(EdiStringUtil.l(name,"BHS")) {
            AddElement(cs, "BHS.1" , 3, 1, 1, false, "Batch Field Separator");
            AddElement(cs, "BHS.2" , 1, 4, 4, false, "Batch Encoding Characters");
            AddComposite(cs, "BHS.3" , true, "Batch Sending Application", "HD");
            AddComposite(cs, "BHS.4" , true, "Batch Sending Facility", "HD");
            AddComposite(cs, "BHS.5" , true, "Batch Receiving Application", "HD");
            AddComposite(cs, "BHS.6" , true, "Batch Receiving Facility", "HD");
            AddElement(cs, "BHS.7" , 6, 1, 24, true, "Batch Creation Date/Time");
            AddElement(cs, "BHS.8" , 1, 0, 40, true, "Batch Security");
            AddElement(cs, "BHS.9" , 1, 0, 20, true, "Batch Name/ID");
            AddElement(cs, "BHS.10" , 1, 0, 80, true, "Batch Header Comment");
            AddElement(cs, "BHS.11" , 1, 0, 20, true, "Batch Control ID");
            AddElement(cs, "BHS.12" , 1, 0, 20, true, "Reference Batch Control ID");
            AddComposite(cs, "BHS.13" , true, "Batch Sending Network Address", "HD");
            AddComposite(cs, "BHS.14" , true, "Batch Receiving Network Address", "HD");
		} else if(EdiStringUtil.l(name,"MSH")) {
            AddElement(cs, "MSH.1" , 3, 1, 1, false, "Field Separator");
            AddElement(cs, "MSH.2" , 1, 4, 4, false, "Encoding Characters");
            AddComposite(cs, "MSH.3" , true, "Sending Application", "HD");
            AddComposite(cs, "MSH.4" , true, "Sending Facility", "HD");
            AddComposite(cs, "MSH.5" , true, "Receiving Application", "HD");
            AddComposite(cs, "MSH.6" , true, "Receiving Facility", "HD");
            AddComposite(cs, "MSH.7" , true, "Date/Time Of Message", "TS");
            AddElement(cs, "MSH.8" , 3, 0, 40, true, "Security");
            AddComposite(cs, "MSH.9" , false, "Message Type", "MSG");
            AddElement(cs, "MSH.10" , 3, 0, 20, false, "Message Control ID");
            AddComposite(cs, "MSH.11" , false, "Processing ID", "PT");
            AddComposite(cs, "MSH.12" , false, "Version ID", "VID");
            AddElement(cs, "MSH.13" , 4, 0, 15, true, "Sequence Number");
            AddElement(cs, "MSH.14" , 1, 0, 180, true, "Continuation Pointer");
            AddElement(cs, "MSH.15" , 1, 0, 2, true, "Accept Acknowledgment Type");
            AddElement(cs, "MSH.16" , 1, 0, 2, true, "Application Acknowledgment Type");
            AddElement(cs, "MSH.17" , 1, 0, 2, true, "Country Code");
            AddElement(cs, "MSH.18" , 1, 0, 6, true, "Character Set");
            AddComposite(cs, "MSH.19" , true, "Principal Language Of Message", "CWE");
            AddElement(cs, "MSH.20" , 1, 3, 13, true, "Alternate Character Set Handling Scheme");
            AddComposite(cs, "MSH.21" , true, "Message Profile Identifier", "EI");
            AddComposite(cs, "MSH.22" , true, "Sending Responsible Organization", "XON");
            AddComposite(cs, "MSH.23" , true, "Receiving Responsible Organization", "XON");
            AddComposite(cs, "MSH.24" , true, "Sending Network Address", "HD");
            AddComposite(cs, "MSH.25" , true, "Receiving Network Address", "HD");
            AddComposite(cs, "MSH.26" , true, "Security Classification Tag", "CWE");
            AddComposite(cs, "MSH.27" , true, "Security Handling Instructions", "CWE");
            AddElement(cs, "MSH.28" , 3, 1, 1, true, "Special Access Restriction Instructions");
		} else if(EdiStringUtil.l(name,"TXE")) {
            // TXE elements are added with empty ids, unlike the numbered ids of the other
            // segments.
            AddElement(cs, "", 4, 1, 10, false, "Number of Included Segments");
            AddElement(cs, "", 4, 1, 5, false, "Number of Included Functional Groups");
		} else if(EdiStringUtil.l(name,"BTS")) {
            AddElement(cs, "BTS.1" , 4, 1, 10, false, "Batch Message Count");
            AddElement(cs, "BTS.2" , 1, 1, 80, false, "Batch Comment");
            AddElement(cs, "BTS.3" , 4, 1, 100, false, "Batch Totals");
		} else if(EdiStringUtil.l(name,"FTS")) {
            AddElement(cs, "FTS.1" , 4, 1, 10, false, "File Batch Count");
            AddElement(cs, "FTS.2" , 1, 1, 80, false, "File Trailer Comment");
		}

		}

        // Name of the first header segment seen
		private string firstHeaderName = "";
		/// <summary>
		/// One descriptor per envelope segment, built once in the constructor and shared by every
		/// Yn call and attach method on this instance.
		/// </summary>
		readonly EdiSegmentDescriptor fileHeader = new EdiSegmentDescriptor();
		readonly EdiSegmentDescriptor batchHeader = new EdiSegmentDescriptor();
		readonly EdiSegmentDescriptor messageHeader = new EdiSegmentDescriptor();
		readonly EdiSegmentDescriptor transmissionTrailer = new EdiSegmentDescriptor();
		readonly EdiSegmentDescriptor batchTrailer = new EdiSegmentDescriptor();
		readonly EdiSegmentDescriptor fileTrailer = new EdiSegmentDescriptor();

        // Used for generating profiles
		EdiStateMachine profileBuilder = new EdiStateMachine();
	}
}
