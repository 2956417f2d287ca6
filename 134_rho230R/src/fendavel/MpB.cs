/*
 * Converts parsed segments into a nested, keyed document through an Ext writer, and reads such a
 * document back into segments. O writes one Msi at a time. The pending flags and loopOpen decide
 * when to open the groups, transaction-set and segment containers, and when to close them at the
 * six control markers set in InitializeMarkers. Reading goes through e, which feeds text to an ExE
 * reader whose callbacks Vc, Vg, VF and J drive the MpD state tree; a finished segment comes back
 * through currentState.V. Element text, descriptions and control-segment tests are delegated to an
 * inner parser chosen by a(int), when one is set.
 */
using System;
using System.Text;

namespace fendavel
{

	internal sealed class MpB : MpJ, EnZ
	{

		/// <summary>
		/// Prefixes each key name used in output and in MpD's matching with at most the first
		/// character of r, taken through Ghs.m(r, 0, 1). The three container names V, R and h keep
		/// no prefix. Writing and reading must use the same prefix, or MpD will not recognise the
		/// keys.
		/// </summary>
		public void Y(string r)
		{
			if (r.Length > 1)
			{
				r = Ghs.m(r, 0, 1);
			}
			x = r + "meta";
			iny = r + "type";
			d = r + "desc";
			inz = r + "value";
			ioa = r + "name";
			iob = r + "delimiters";
		}

		/// <summary>
		/// Container key names. MpD compares incoming keys against these and the key fields below,
		/// so changing one changes both what O writes and what e accepts.
		/// </summary>
		public string V = "transactionsets";

		public string R = "functionalgroups";

		public string h = "segments";

		public string x = "meta";

		public string iny = "type";

		public string d = "desc";

		public string inz = "value";

		public string ioa = "name";

		public string iob = "delimiters";

		/// <summary>
		/// Parser for the underlying syntax, picked by a(int). While it is null, the delegating
		/// overrides return empty strings, null or the base result.
		/// </summary>
		private MpJ innerParser;

		private bool innerParserFlag;

		private bool innerParserOption;

		private bool delimitersChanged;

		private bool nameOption;

		private ExE reader = null;

		private string lastError = "";

		/// <summary>
		/// These three flags mean the next header or segment must first open a new container under
		/// R, V or h. Closing markers set them back to true.
		/// </summary>
		private bool groupsPending = true;

		private bool transactionSetsPending = true;

		private bool segmentsPending = true;

		private bool includeDescriptions = true;

		/// <summary>
		/// Set once an inner trailer segment has closed the segment container with En, so the next
		/// closing marker skips its own En. Only an interchange header clears it.
		/// </summary>
		private bool loopOpen = false;

		/// <summary>
		/// Root of the MpD tree used while reading; currentState is the node for the innermost open
		/// key.
		/// </summary>
		private MpD rootState = null;

		private MpD currentState = null;

		public MpB()
		{
			// The markers are installed before G resets the base. G(false) leaves innerParserFlag
			// false, so it is set back to true below. The root MpD is its own root, so every child
			// shares its node pool.
			InitializeMarkers();
			G(false);
			delimitersChanged = false;
			innerParserFlag = true;
			nameOption = false;
			rootState = new MpD();
			rootState.G(rootState, this);
			currentState = rootState;
		}

		/// <summary>
		/// Resets the base and this parser, drops the inner parser and stores r, which a later a(0)
		/// passes to MJZ.
		/// </summary>
		public void G(bool r)
		{
			base.uyt();
			uXW();
			innerParser = null;
			innerParserFlag = r;
			innerParserOption = true;
			nameOption = false;
		}

		public void T(bool r)
		{
			innerParserFlag = r;
		}

		public void B(bool r)
		{
			innerParserOption = r;
		}

		public override void uNK(bool r)
		{
			// Acts only when the value changes, and passes the new setting to the inner parser so
			// the two stay in step.
			if (r != this.i())
			{
				base.uNK(r);
				if (innerParser != null)
				{
					innerParser.uNK(r);
				}
			}
		}

		public void k(bool r)
		{
			nameOption = r;
		}

		public void w(bool r)
		{
			includeDescriptions = r;
		}

		public bool O()
		{
			return delimitersChanged;
		}

		public void U(string r)
		{
			// Applies only when the inner parser reports type 1, which a(1) creates as Mpo;
			// otherwise r is ignored.
			if (innerParser != null && innerParser.uyV() == 1)
			{
				Mpo parser = (Mpo)innerParser;
				parser.e(r);
			}
		}

		public string q()
		{
			if (innerParser != null && innerParser.uyV() == 1)
			{
				Mpo parser = (Mpo)innerParser;
				return parser.n();
			}
			// Fallback when no Mpo inner parser is set.
			return "1";
		}

		public override int uyV()
		{
			// Type code 6 is not among the codes a(int) handles, so a(6) leaves no inner parser.
			return 6;
		}

		public override void uNr(Mpq r)
		{
			// This format has no delimiter characters of its own, so all five are cleared to '\0'.
			r.R('\0');
			r.v('\0');
			r.G('\0');
			r.Y('\0');
			r.U('\0');
		}

		public override string uNb(Msi r)
		{
			// This and the following overrides hand the call to the inner parser when there is
			// one.
			return innerParser != null ? innerParser.uNb(r) : "";
		}

		public override string uNV(Msi r)
		{
			return innerParser != null ? innerParser.uNV(r) : "";
		}

		public override string uNZ(Msi r)
		{
			return innerParser != null ? innerParser.uNZ(r) : "";
		}

		public override string uNt(Msi r)
		{
			return innerParser != null ? innerParser.uNt(r) : "";
		}

		public override string uyb()
		{
			return innerParser != null ? innerParser.uyb() : base.uyb();
		}

		protected internal override void uNS(string r)
		{
			if (innerParser != null)
			{
				innerParser.uNS(r);
			}
			base.uNS(r);
		}

		public override MJD uyu(string r)
		{
			return innerParser != null ? innerParser.uyu(r) : null;
		}

		public override string uyX(Msi r)
		{
			return innerParser != null ? innerParser.uyX(r) : base.uyX(r);
		}

		public override bool uXg()
		{
			return innerParser != null ? innerParser.uXg() : base.uXg();
		}

		public override MpJ uXJ()
		{
			return innerParser;
		}

		public override void uyW(Msi r)
		{
			if (innerParser != null)
			{
				innerParser.uyW(r);
			}
		}

		public override Msi PF(Mpx r, string u)
		{
			// The first argument is unused. u is parsed as document text, and any error text is
			// dropped because no array is passed.
			return e(u, null);
		}

		public override string uyZ()
		{
			return "";
		}

		public override void uyM(Msi r)
		{
			// This and the next five overrides let the inner parser fill the segment first. They
			// then call e on it with a base value (Y, l, U, w, p, k), so the base value is applied
			// last.
			if (innerParser != null)
			{
				innerParser.uyM(r);
			}
			r.e(Y());
		}

		public override void uyN(Msi r)
		{
			if (innerParser != null)
			{
				innerParser.uyN(r);
			}
			r.e(l());
		}

		public override void JM(MJx r, string u, Msi y)
		{
			if (innerParser != null)
			{
				innerParser.JM(r, u, y);
			}
			y.e(U());
		}

		public override void uyy(Msi r)
		{
		}

		public override void JN(Msi r, Msi u, int y)
		{
			if (innerParser != null)
			{
				innerParser.JN(r, u, y);
			}
			u.e(w());
		}

		public override void Jy(Msi r, Msi u, int y)
		{
			if (innerParser != null)
			{
				innerParser.Jy(r, u, y);
			}
			u.e(p());
		}

		public override void yt(MJx r, Msi u, Msi y, int z)
		{
			if (innerParser != null)
			{
				innerParser.yt(r, u, y, z);
			}
			y.e(k());
		}

		public override void uXW()
		{
			// Restores every flag to its default and builds a fresh ExE reader, with this object
			// as its callback target.
			base.uXW();
			delimitersChanged = false;
			innerParserFlag = true;
			innerParserOption = true;
			nameOption = false;
			groupsPending = true;
			transactionSetsPending = true;
			segmentsPending = true;
			includeDescriptions = true;
			reader = new ExE(this, new object());
			reader.D(true);
			reader.n(false);
		}

		public void a(int r)
		{
			// Codes map as 0 MJZ (with the stored flag and option), 1 Mpo, 3 MJn, 4 MJl, 5 MYR and
			// 7 Mpc. Any other code, including 2 and 6, clears the inner parser. Only codes 0 and
			// 1 copy the current i() setting into the new parser.
			switch (r)
			{
				case 0:
				{
					innerParser = new MJZ(innerParserFlag);
					innerParser.uNK(this.i());
					MJZ parser = (MJZ)innerParser;
					parser.f(false);
					parser.q(innerParserOption);
					break;
				}
				case 7:
					innerParser = new Mpc();
					break;
				case 1:
					innerParser = new Mpo();
					innerParser.uNK(this.i());
					break;
				case 3:
					innerParser = new MJn();
					break;
				case 4:
					innerParser = new MJl();
					break;
				case 5:
					innerParser = new MYR();
					break;
				default:
					innerParser = null;
					break;
			}
		}

		public Msi e(string r, string[] u)
		{
			// The reader's callbacks walk the MpD tree, and J stores any error in lastError, which
			// is copied into u[0] (null when none). The call returns the segment left on the
			// current node, or null when r completed none. It clears that segment so the next call
			// does not return it again.
			Msi result = null;
			lastError = null;
			reader.gk(r);
			if (u != null && u.Length > 0)
			{
				u[0] = lastError;
			}
			if (currentState.V != null)
			{
				result = currentState.V;
				currentState.V = null;
			}
			return result;
		}

		public void O(Msi r, bool u, bool y, StringBuilder z, Ext ab)
		{
			// u selects which element and component counts are read, and y forces code lookups
			// even when descriptions are off.
			string segmentName = r.k();
			MJD definition = r.f();

			// Closing interchange or group: closes the segment container unless a trailer already
			// did, then closes the object. After a group or interchange, every container must be
			// reopened.
			if (base.U(segmentName) || base.l(segmentName))
			{
				if (base.l(segmentName))
				{
					if (!loopOpen)
					{
						ab.En();
					}
					ab.Ek();
					segmentsPending = true;
				}
				if (base.U(segmentName))
				{
					if (!loopOpen)
					{
						ab.En();
					}
					ab.Ek();
					groupsPending = true;
					transactionSetsPending = true;
					segmentsPending = true;
				}
				z.Append(ab.l(true));
				return;
			}

			// Closing transaction set: the same close, but only the segment container needs
			// reopening.
			if (base.Y(segmentName))
			{
				segmentsPending = true;
				if (!loopOpen)
				{
					ab.En();
				}
				ab.Ek();
				z.Append(ab.l(true));
				return;
			}

			if (T(segmentName))
			{
				// Interchange header: opens an object, then a meta object holding its type and
				// delimiters. Only the meta object is closed by the Ek at the end; the outer one
				// waits for the closing marker.
				loopOpen = false;
				ab.El();
				ab.ER();
				ab.pJ(x);
				ab.ER();
				ab.f(iny, segmentName, 2);
				WriteDelimiters(ab);
			}
			else if (j(segmentName))
			{
				// Group header: a segment container left open by earlier segments is closed first.
				// R is opened only before the first group in a run.
				if (!segmentsPending)
				{
					ab.En();
				}
				transactionSetsPending = true;
				if (groupsPending)
				{
					ab.pJ(R);
					ab.Es();
				}
				groupsPending = false;
				ab.ER();
				ab.pJ(x);
				ab.ER();
				ab.f(iny, segmentName, 2);
			}
			else if (this.i(segmentName))
			{
				// Transaction set header: V is opened only before the first set in a run, and its
				// segments will need a new container.
				segmentsPending = true;
				if (transactionSetsPending)
				{
					ab.pJ(V);
					ab.Es();
				}
				transactionSetsPending = false;
				ab.ER();
				ab.pJ(x);
				ab.ER();
				ab.f(iny, segmentName, 2);
			}
			else
			{
				// Ordinary segments are listed under h with type "Segment" and their name. An
				// inner trailer segment instead closes that list and is written under its own
				// name.
				if (!IsInnerControlSegment(segmentName))
				{
					if (segmentsPending)
					{
						ab.pJ(h);
						ab.Es();
					}
					segmentsPending = false;
					ab.ER();
					ab.f(iny, "Segment", 2);
					ab.f(ioa, segmentName, 2);
				}
				else
				{
					loopOpen = true;
					ab.En();
					ab.pJ(segmentName);
					ab.ER();
					ab.f(iny, "Segment", 2);
				}
				if (definition != null && includeDescriptions)
				{
					WriteDescription(definition.U(), z, ab);
				}
			}

			// Shared by every element of this segment, so the writers can tell when an element
			// name repeats.
			string[] lastName = new string[1];
			int elementCount = u ? r.v() : r.Y();
			for (int index = 0; index < elementCount; index++)
			{
				Mao element = r.O(index);
				int repeatCount = u ? element.v() : element.a();
				if (element.O())
				{
					// With more than one repetition, the element becomes a list under its name,
					// and each entry receives its index. A single occurrence uses -1 and writes
					// its own key.
					if (repeatCount > 1)
					{
						element.n(nameOption);
						string elementName = MpZ.Y(element.Y());
						ab.pJ(elementName);
						ab.Es();
						for (int repeat = 0; repeat < repeatCount; repeat++)
						{
							WriteComposite(z, element, repeat, lastName, u, y, true, ab);
						}
						ab.En();
					}
					else
					{
						WriteComposite(z, element, -1, lastName, u, y, false, ab);
					}
				}
				else
				{
					if (repeatCount > 1)
					{
						element.n(nameOption);
						string elementName = MpZ.Y(element.Y());
						ab.pJ(elementName);
						ab.Es();
						for (int repeat = 0; repeat < repeatCount; repeat++)
						{
							WriteElement(z, element, repeat, lastName, y, true, ab);
						}
						ab.En();
					}
					else
					{
						WriteElement(z, element, -1, lastName, y, false, ab);
					}
				}
			}
			// Closes the segment or meta object; ab.l(true) then supplies the text written so far.
			ab.Ek();
			z.Append(ab.l(true));
		}

		private void InitializeMarkers()
		{
			base.O = new string[]
			{
				"Interchange",
				"FunctionalGroup",
				"TransactionSet",
				"/TransactionSet",
				"/FunctionalGroup",
				"/Interchange"
			};
		}

		/// <summary>
		/// True only for names the inner parser accepts through U, l or Y. These are the same tests
		/// MpD uses to build closing markers while reading.
		/// </summary>
		private bool IsInnerControlSegment(string name)
		{
			if (innerParser == null)
			{
				return false;
			}
			return innerParser.U(name) || innerParser.l(name) || innerParser.Y(name);
		}

		private void WriteDescription(string description, StringBuilder output, Ext writer)
		{
			if (description != null && description.Length > 0)
			{
				writer.f(d, description, 2);
			}
		}

		/// <summary>
		/// Writes a composite element as an object typed "Composite", with one keyed entry per
		/// component. A component whose definition reports f() gets nested sub-components. An
		/// unnamed component is named after the element plus its 1-based index: element "E", index
		/// 0 gives "E.1".
		/// </summary>
		private void WriteComposite(StringBuilder output, Mao element, int repetition, string[] lastName, bool countOption, bool forceLookup, bool inArray, Ext writer)
		{
			MaR definition = element.D();
			element.n(nameOption);
			string elementName = MpZ.Y(element.Y());

			if (!inArray)
			{
				writer.pJ(elementName);
			}
			writer.ER();
			writer.f(iny, "Composite", 2);
			// A name seen again at repetition -1 or 0 is flagged with "repeat" false. Later
			// repetitions inside a list are not flagged.
			if (!MpZ.e(lastName[0], elementName))
			{
				lastName[0] = elementName;
			}
			else if (repetition == -1 || repetition == 0)
			{
				writer.f("repeat", "false", 2);
			}
			if (definition != null && includeDescriptions)
			{
				WriteDescription(definition.i(), output, writer);
			}
			if (repetition != -1)
			{
				// Selects the repetition whose components are read below.
				element.w(repetition);
			}

			int componentCount = countOption ? element.f() : element.U();
			for (int index = 0; index < componentCount; index++)
			{
				StringBuilder value = null;
				Maq component = element.i(index);
				component.B(nameOption);
				string componentName = MpZ.Y(component.U());
				if (componentName.Length == 0)
				{
					componentName = string.Concat(elementName, ".", index + 1);
				}
				MaR componentDefinition = component.j();
				bool isComposite = componentDefinition != null && componentDefinition.f();
				writer.pJ(componentName);
				writer.ER();
				if (componentDefinition != null && includeDescriptions)
				{
					WriteDescription(componentDefinition.i(), output, writer);
				}
				if (isComposite)
				{
					writer.f(iny, "Composite", 2);
				}

				if (!isComposite)
				{
					value = new StringBuilder();
					value.Append(component.H());
					// If the lookup returns something MpZ.G does not reject, the value is written
					// immediately; otherwise it is written after the branch. Either way the raw
					// value appears once, and the lookup text itself is never written.
					if (componentDefinition != null && (includeDescriptions || forceLookup))
					{
						string lookup = ((MJt)componentDefinition).m(component.H());
						if (!MpZ.G(lookup))
						{
							writer.f(inz, value.ToString(), 2);
							value = null;
						}
					}
				}
				else
				{
					int subCount = countOption ? component.D() : component.Y();
					for (int subIndex = 0; subIndex < subCount; subIndex++)
					{
						Maq subComponent = component.T(subIndex);
						subComponent.B(nameOption);
						string subName = MpZ.Y(subComponent.U());
						if (subName.Length == 0)
						{
							subName = string.Concat(componentName, ".", subIndex + 1);
						}
						MJt subDefinition = (MJt)subComponent.j();
						writer.pJ(subName);
						writer.ER();
						if (subDefinition != null && includeDescriptions)
						{
							WriteDescription(subDefinition.i(), output, writer);
						}
						StringBuilder subValue = new StringBuilder();
						subValue.Append(subComponent.H());
						if (subDefinition != null && (includeDescriptions || forceLookup))
						{
							string lookup = subDefinition.m(subComponent.H());
							if (!MpZ.G(lookup))
							{
								writer.f(inz, subValue.ToString(), 2);
								subValue = null;
							}
						}
						if (subValue != null)
						{
							writer.f(inz, subValue.ToString(), 2);
						}
						writer.Ek();
					}
				}

				if (value != null)
				{
					writer.f(inz, value.ToString(), 2);
				}
				writer.Ek();
			}
			writer.Ek();
		}

		/// <summary>
		/// Writes a simple element as an object holding its value. For a repetition other than -1,
		/// that repetition is selected first.
		/// </summary>
		private void WriteElement(StringBuilder output, Mao element, int repetition, string[] lastName, bool forceLookup, bool inArray, Ext writer)
		{
			if (repetition != -1)
			{
				element.w(repetition);
			}
			MJt definition = (MJt)element.D();
			element.n(nameOption);
			string elementName = MpZ.Y(element.Y());

			if (!inArray)
			{
				writer.pJ(elementName);
			}
			writer.ER();
			if (!elementName.Equals(lastName[0]))
			{
				lastName[0] = elementName;
			}
			else if (repetition == -1 || repetition == 0)
			{
				writer.f("repeat", "false", 2);
			}
			if (definition != null && includeDescriptions)
			{
				WriteDescription(definition.i(), output, writer);
			}

			StringBuilder value = new StringBuilder();
			value.Append(element.m());
			if (value.Length == 0)
			{
				// An empty value is written as null (kind 5) when the definition's m() holds and
				// p() is positive, and as an empty string otherwise.
				if (definition != null && definition.m() && definition.p() > 0)
				{
					writer.f(inz, (string)null, 5);
				}
				else
				{
					writer.f(inz, "", 2);
				}
				writer.Ek();
			}
			else
			{
				// Definitions whose f() is true skip the lookup. As in WriteComposite, the value
				// is written exactly once either way.
				if (definition != null && (includeDescriptions || forceLookup) && !definition.f())
				{
					string lookup = definition.m(element.m());
					if (!MpZ.G(lookup))
					{
						writer.f(inz, value.ToString(), 2);
						value = null;
					}
				}
				if (value != null)
				{
					writer.f(inz, value.ToString(), 2);
				}
				writer.Ek();
			}
		}

		/// <summary>
		/// Writes H, s, '.', a fourth char, a fifth char and an optional trailing e(). Nothing is
		/// written when there are no delimiters or m() is true.
		/// </summary>
		private void WriteDelimiters(Ext writer)
		{
			Mpq delimiters = T();
			if (delimiters == null || delimiters.m())
			{
				return;
			}

			// With inner parser types 0 or 7, the fourth char is a space, and a '\0' fifth char
			// also becomes a space. MpD reads the text back behind "UNA" and needs eight
			// characters, so the five written here are the minimum.
			char fourthChar = innerParser != null && (innerParser.uyV() == 0 || innerParser.uyV() == 7) ? ' ' : delimiters.k();
			char fifthChar = delimiters.a();
			if (fifthChar == '\0')
			{
				fifthChar = ' ';
			}
			object[] parts = new object[5];
			parts[0] = delimiters.H();
			parts[1] = delimiters.s();
			parts[2] = '.';
			parts[3] = fourthChar;
			parts[4] = fifthChar;
			string text = string.Concat(parts);
			char trailingChar = delimiters.e();
			if (trailingChar != '\0')
			{
				text = string.Concat(text, trailingChar);
			}
			writer.f(iob, text, 2);
		}

		public void Vc(string r)
		{
			// Reader callback for a new key: descends into a child whose state MpD.k picks from
			// the key.
			currentState = currentState.k(r);
		}

		public void Vg(string r)
		{
			// A literal "null" value is stored as an empty string.
			if (r.Equals("null"))
			{
				currentState.a = "";
			}
			else
			{
				currentState.a = r;
			}
		}

		public void VF(string r)
		{
			// Reader callback closing a key: MpD.T commits the node's data to its parent.
			// Delimiters read from a delimiters key are then applied through uNQ and recorded in
			// delimitersChanged.
			currentState = currentState.T();
			if (currentState.g != null)
			{
				uNQ(currentState.g);
				delimitersChanged = true;
				currentState.g = null;
			}
		}

		public void J(int r, string u)
		{
			// The code r is ignored; only the latest message is kept, for e to report.
			lastError = u;
		}

		public void VJ(string r)
		{
		}

		public void uWQ()
		{
		}

		public void uWK()
		{
			uXW();
		}

	}
}
