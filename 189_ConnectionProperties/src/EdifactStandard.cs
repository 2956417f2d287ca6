/*
 * Converts EDI control nodes to a nested JSON layout and reads that layout back into nodes. On the
 * write side, WriteNode turns each ControlNode into a JSON fragment. It opens and closes the
 * interchange, functional group, transaction set and segment arrays using flags that persist
 * between calls, and most dialect queries are forwarded to a child dialect chosen by SetDialect.
 * On the read side, Parse feeds text to a JsonParser, which calls StartElement, Characters and
 * EndElement on this class; these move through a tree of pooled JsonParseState objects whose state
 * numbers decide what each JSON name means. When a state closes, it stores a finished ControlNode
 * in an ancestor's Result, and Parse returns that node and clears it. Both directions keep state
 * across calls, so nodes must be written, and fragments parsed, in document order.
 */
using System;
using System.Text;
#pragma warning disable 1591

namespace ConnectionProperties {
internal sealed class EdifactStandard : EdiDialect, IJsonEventHandler
{
	public void IsFourthTag(string dd)
	{
		if (dd.Length > 1)
			dd = StringUtil.Substring(dd, 0, 1);
		MetaKey = dd + "meta";
		TypeKey = dd + "type";
		DescKey = dd + "desc";
		ValueKey = dd + "value";
		NameKey = dd + "name";
		DelimitersKey = dd + "delimiters";
	}
	/// <summary>
	/// JSON property names written by WriteNode and matched by JsonParseState.StartChild; changing
	/// one changes both the output and what the parser recognises.
	/// </summary>
	public string TransactionSetsKey = "transactionsets";
	public string FunctionalGroupsKey = "functionalgroups";
	public string SegmentsKey = "segments";
	public string MetaKey = "meta";
	public string TypeKey = "type";
	public string DescKey = "desc";
	public string ValueKey = "value";
	public string NameKey = "name";
	public string DelimitersKey = "delimiters";
	/// <summary>
	/// Rebuilt on every ResetState, which the constructor reaches through Initialize.
	/// </summary>
	private JsonParser parser = null;
	private string errorText = "";
	/// <summary>
	/// Write-side flags: startGroups and startTransactionSets mean the next group or set must first
	/// open its array, and segmentsClosed means no segments array is open; the closing tags set
	/// them back to true.
	/// </summary>
	private bool startGroups = true;
	private bool startTransactionSets = true;
	private bool segmentsClosed = true;
	private bool includeDescriptions = true;
	/// <summary>
	/// Set when a closing segment recognised by the child dialect is written and cleared only when
	/// a new interchange starts; while it is set, the closing tags skip their EndArray because that
	/// segment already closed the segments array.
	/// </summary>
	private bool inChildControl = false;
	/// <summary>
	/// rootState is the base of the parse tree and owns the pool; currentState moves down on
	/// StartElement and up on EndElement.
	/// </summary>
	private JsonParseState rootState = null;
	private JsonParseState currentState = null;
	private EdiDialect childDialect;
	private bool objectList;
	private bool padded;
	/// <summary>
	/// True once a parsed delimiters value has been applied; GetElementNames reports it.
	/// </summary>
	private bool delimitersRead;
	private bool nilValues;
	/// <summary>
	/// Order matters here: Initialize runs ResetState, which builds the parser and sets objectList
	/// true, Initialize then sets it false, and the constructor sets it true again. The root state
	/// is initialised with itself as root so every child state shares its free list.
	/// </summary>
	public EdifactStandard()
	{
		InitElementNames();
		Initialize(false);
		delimitersRead = false;
		objectList = true;
		nilValues = false;
		rootState = new JsonParseState();
		rootState.Init(rootState, this);
		currentState = rootState;
	}
	/// <summary>
	/// Drops the child dialect, and isObjProps overrides the objectList value that ResetState has
	/// just set.
	/// </summary>
	public void Initialize(bool isObjProps)
	{
		Reset();
		ResetState();
		childDialect = null;
		objectList = isObjProps;
		padded = true;
		nilValues = false;
	}
	public void SetObjectList(bool ObjectList) 
	{
		objectList = ObjectList;
	}
	public void SetPadded(bool Padded)
	{
		padded = Padded;
	}
	/// <summary>
	/// Acts only when the value changes, then keeps the child in step; a child created later takes
	/// the value in SetDialect instead.
	/// </summary>
	public override void SetStrict(bool isIndentOutput)
	{
		if (isIndentOutput != IsStrict()) 
		{
			base.SetStrict(isIndentOutput);
			if (childDialect != null) 
			{
				childDialect.SetStrict(isIndentOutput);
			}
		}
	}
	public void SetNilValues(bool z) 
	{
		nilValues = z;
	}
	public void SetIncludeDescriptions(bool s) 
	{
		includeDescriptions = s;
	}
	public bool GetElementNames() 
	{
		return delimitersRead;
	}
	/// <summary>
	/// Only an EdifactDialect child (dialect id 1) receives the version; with any other child or
	/// none, the call does nothing.
	/// </summary>
	public void SetVersion(string e) 
	{
		if (childDialect != null && childDialect.GetDialectId() == 1) 
		{
			EdifactDialect XMLObject = (EdifactDialect)childDialect;
			XMLObject.IsFirstTag(e);
		}
	}
	/// <summary>
	/// Falls back to "1" when no EdifactDialect child is set.
	/// </summary>
	public string GetVersion()  
	{
		if (childDialect != null && childDialect.GetDialectId() == 1) 
		{
			EdifactDialect XMLObject = (EdifactDialect)childDialect;
			return XMLObject.GetVersion();
		}
		return "1";
	}
	public override int GetDialectId()
	{
		int ret_type = 6;
		return ret_type;
	}
#region EdiDialect Members
	public override void ConfigureDelimiters(DelimiterSet options)
	{
		options.SetElementSeparator('\0');
		options.SetSegmentTerminator('\0');
		options.SetSubElementSeparator('\0');
		options.SetRepetitionSeparator('\0');
		options.SetReleaseCharacter('\0');
	}
	/// <summary>
	/// These queries forward to the child dialect when one is set; with none they return an empty
	/// string, null or the base result.
	/// </summary>
	public override string GetFunctionalId(ControlNode filter)
	{
		if (childDialect != null)
		{
			return childDialect.GetFunctionalId(filter);
		}
		return "";
	}
	public override string GetSecondaryId(ControlNode filter)
  {
		if (childDialect != null)
      {
			return childDialect.GetSecondaryId(filter);
        }
		return "";
    }
	public override string GetControlNumber(ControlNode filter)
  {
		if (childDialect != null)
      {
			return childDialect.GetControlNumber(filter);
        }
		return "";
    }
	public override string GetFirstElement(ControlNode filter)
  {
		if (childDialect != null)
      {
			return childDialect.GetFirstElement(filter);
        }
		return "";
    }
	public override string GetCurrentName()
  {
		if (childDialect != null)
      {
			return childDialect.GetCurrentName();
        }
		return base.GetCurrentName();
    }
	/// <summary>
	/// Unlike the getters, the name is stored in both the child and the base.
	/// </summary>
	internal protected override void SetCurrentName(string s)
  {
		if (childDialect != null)
      {
			childDialect.SetCurrentName(s);
        }
		base.SetCurrentName(s);
    }
	public override SegmentDefinition GetGroupFor(string tag)
  {
		if (childDialect != null)
      {
			return childDialect.GetGroupFor(tag);
        }
		return null;
    }
	public override string GetSegmentTag(ControlNode filter)
  {
		if (childDialect != null)
      {
			return childDialect.GetSegmentTag(filter);
        }
		return base.GetSegmentTag(filter);
    }
	public override bool HasSubElements()
  {
        return (childDialect != null) ? childDialect.HasSubElements() : base.HasSubElements();
    }
	/// <summary>
	/// Returns the current child without creating one; JsonParseState uses it to test trailer
	/// names, so with no child those names are not recognised.
	/// </summary>
	public override EdiDialect CreateChildDialect()
  {
		EdiDialect l0 = childDialect;
		return l0;
    }
	public override void ValidateSegment(ControlNode filter)
  {
		if (childDialect != null)
      {
			childDialect.ValidateSegment(filter);
        }
    }
	/// <summary>
	/// Ignores options and parses data through the shared parse state, so the result depends on
	/// fragments parsed before it.
	/// </summary>
	public override ControlNode BuildSegment(EdiContext options, string data)
  {
		ControlNode l0 = Parse(data, null);
		return l0;
    }
	public override string BuildHeader()
  {
		string fourWayDef = "";
		return fourWayDef;
    }
	/// <summary>
	/// In the Open and Write methods the child runs first and the filter's tag is then set to this
	/// dialect's own name, so any tag the child set is replaced.
	/// </summary>
	public override void OpenInterchange(ControlNode filter)
  {
		if (childDialect != null)
      {
			childDialect.OpenInterchange(filter);
        }
		filter.SetTag(GetFirstTag());
    }
	public override void OpenGroup(ControlNode filter)
  {
		if (childDialect != null)
      {
			childDialect.OpenGroup(filter);
        }
		filter.SetTag(GetSecondTag());
    }
	public override void WriteSegment(EdiLoop m_DDO, string tagOrXPath, ControlNode filter)
  {
		if (childDialect != null)
      {
			childDialect.WriteSegment(m_DDO, tagOrXPath, filter);
        }
		filter.SetTag(GetThirdTag());
    }
	public override void CheckControl(ControlNode filter)
  {
    }
	public override void WriteTagRow(ControlNode firstSegFilter, ControlNode secondSegFilter, int numSegFilter)
  {
		if (childDialect != null)
      {
			childDialect.WriteTagRow(firstSegFilter, secondSegFilter, numSegFilter);
        }
		secondSegFilter.SetTag(GetSixthTag());
    }
	public override void WriteSecondRow(ControlNode firstSegFilter, ControlNode secondSegFilter, int numSegFilter)
  {
		if (childDialect != null)
      {
			childDialect.WriteSecondRow(firstSegFilter, secondSegFilter, numSegFilter);
        }
		secondSegFilter.SetTag(GetFifthTag());
    }
	public override void WriteThirdRow(EdiLoop m_DDO, ControlNode FirstsegFilter, ControlNode SecondsegFilter, int numSegFilter)
  {
		if (childDialect != null)
      {
			childDialect.WriteThirdRow(m_DDO, FirstsegFilter, SecondsegFilter, numSegFilter);
        }
		SecondsegFilter.SetTag(GetFourthTag());
    }
#endregion
	/// <summary>
	/// Also restores padded, nilValues, includeDescriptions and objectList to their defaults;
	/// because EndDocument calls this, those settings must be applied again after each parsed
	/// document. Each call builds a new JsonParser with validation on and value trimming off.
	/// </summary>
	public override void ResetState()
  {
		base.ResetState();
		delimitersRead = false;
		objectList = true;
		padded = true;
		nilValues = false;
		startGroups = true;
		startTransactionSets = true;
		segmentsClosed = true;
		includeDescriptions = true;
		parser = new JsonParser(this, new object());
        parser.SetValidate(true);
        parser.SetTrimValues(false);
    }
	/// <summary>
	/// Maps an id to a child dialect: 0 IsaRule, 7 X12Dialect, 1 EdifactDialect, 3 RepetitionRule,
	/// 4 NullRule, 5 Hl7SegmentParser, anything else none. objectList and padded are read at this
	/// moment, so SetObjectList and SetPadded must come first to reach an IsaRule child; only ids 0
	/// and 1 receive the strict flag.
	/// </summary>
	public void SetDialect(int i)  
	{
		if (i == 0)
		{
			childDialect = new IsaRule(objectList);
			childDialect.SetStrict(IsStrict());
			IsaRule XMLObject = (IsaRule)childDialect;
			XMLObject.SetCompact(false);
			XMLObject.SetPadded(padded);
		}
		else if (i == 7)
		{
			childDialect = new X12Dialect();
		}
		else if (i == 1)
		{
			childDialect = new EdifactDialect();
			childDialect.SetStrict(IsStrict());
		} else if (i == 3) {
			childDialect = new RepetitionRule();
		} else if (i == 4) {
			childDialect = new NullRule();
		} else if (i == 5) {
			childDialect = new Hl7SegmentParser();
		} else {
			childDialect = null;
		}
	}
	/// <summary>
	/// errorText is reset to null and filled by Error during parsing; a non-empty type array
	/// receives it in its first slot. The node returned is the Result held by the current state
	/// after the fragment, cleared so it is returned only once; null means no node was completed.
	/// </summary>
	public ControlNode Parse(string NFObj, string[] type) 
	{
		ControlNode node = null;
		errorText = null;
		parser.Parse(NFObj);
		if (type != null && type.Length > 0)
			type[0] = errorText;
		if (currentState.Result != null) 
		{
			node = currentState.Result;
			currentState.Result = null;
		}
		ControlNode node2 = node;
		return node2;
	}
	/// <summary>
	/// Writes one node and appends the flushed text to BatchValue. Closing tags only end arrays and
	/// objects, then return early. Opening tags leave their meta object open so the node's elements
	/// land in it, and the final EndObject closes that meta object; the outer object stays open
	/// until its closing tag.
	/// </summary>
	public void WriteNode(ControlNode node, bool writeHeader, bool wantPadded, StringBuilder BatchValue, JsonReader xml) 
	{
		string name = node.GetTag();
		SegmentDefinition NodeValueElement = node.GetDefinition();
		// A group end closes the transaction sets array and the group object. An interchange end
		// closes the functional groups array and the root object, and rearms both start flags for
		// the next interchange.
		if (IsSixthTag(name) || IsFifthTag(name))
		{
			if (IsFifthTag(name))
			{
				if (!inChildControl)
				{
					xml.EndArray();
				}
				xml.EndObject();
				segmentsClosed = true;
			}
			if (IsSixthTag(name))
			{
				if (!inChildControl)
				{
					xml.EndArray();
				}
				xml.EndObject();
				startGroups = true;
				startTransactionSets = true;
				segmentsClosed = true;
			}
			BatchValue.Append(xml.Flush(true));
			return;
		}
		else if (base.IsFourthTag(name)) 
		{
			segmentsClosed = true;
			if (!inChildControl)
			{
				xml.EndArray();
			}
			xml.EndObject();
			BatchValue.Append(xml.Flush(true));
			return;
		} 
		else if (IsFirstTag(name)) 
		{
			// Interchange start begins from a cleared writer and opens the root and meta objects,
			// writing the delimiters into meta.
			inChildControl = false;
			xml.Clear();
			xml.StartObject();
			xml.WriteName(MetaKey);
			xml.StartObject();
			xml.WriteValue(TypeKey, name, 2);
			WriteDelimiters(xml);
		} 
		else if (IsSecondTag(name)) 
		{
			// A segments array left open by an interchange-level segment must close before the
			// functionalgroups property is written.
			if (!segmentsClosed)
			{
				xml.EndArray();
			}
			startTransactionSets = true;
			if (startGroups)
			{
				xml.WriteName(FunctionalGroupsKey);
				xml.StartArray();
			}
			startGroups = false;
			xml.StartObject();
			xml.WriteName(MetaKey);
			xml.StartObject();
			xml.WriteValue(TypeKey, name, 2);
		} 
		else if (IsThirdTag(name)) 
		{
			// Marks no segments array open, so the set's first segment opens a new one.
			segmentsClosed = true;
			if (startTransactionSets)
			{
				xml.WriteName(TransactionSetsKey);
				xml.StartArray();
			}
			startTransactionSets = false;
			xml.StartObject();
			xml.WriteName(MetaKey);
			xml.StartObject();
			xml.WriteValue(TypeKey, name, 2);
		}
		else
		{
			// Ordinary segments share one segments array, opened by the first segment after a
			// control header.
			if (!IsChildTag(name)) 
			{
				if (segmentsClosed)
				{
					xml.WriteName(SegmentsKey);
					xml.StartArray();
				}
				segmentsClosed = false;
				xml.StartObject();
				xml.WriteValue(TypeKey, "Segment", 2);
				xml.WriteValue(NameKey, name, 2);
			} else {
				// A trailer recognised by the child dialect closes the segments array and is
				// written as an object under its own tag name.
				inChildControl = true;
				xml.EndArray();
				xml.WriteName(name);
				xml.StartObject();
				xml.WriteValue(TypeKey, "Segment", 2);
			}
			if (NodeValueElement != null && includeDescriptions) 
			{
				WriteDescription(NodeValueElement.GetDescription(), BatchValue, xml);
			}
		}
		// One-slot holder for the previous element's tag, shared across this node's elements to
		// detect consecutive elements with the same name.
		string[] externalDataType = new string[1];
		// With writeHeader, every defined element and all repeats are written; otherwise only used
		// elements and rewound repeats.
		int nElementsSize = writeHeader ? node.GetElementCount() : node.GetUsedElementCount();
		for (int i = 0; i < nElementsSize; i++)
		{
			FieldRepetitions element = node.GetElement(i);
			int outCount = writeHeader ? element.ExtraRepeats() : element.RewindRepeats();
			if (element.HasChildren())
			{
				// More than one repeat becomes a JSON array named after the element, whose items
				// are written without names; a single occurrence passes -1 and is written as a
				// named object.
				if (outCount > 1)
				{
					element.SetNil(nilValues);
					string l = EdiStrings.ToName(element.DisplayName());
					xml.WriteName(l);
					xml.StartArray();
					for (int foundCount = 0; foundCount < outCount; foundCount++)
					{
						WriteComposite(BatchValue, element, foundCount, externalDataType, writeHeader, wantPadded, true, xml);
					}
					xml.EndArray();
				}
				else
				{
					WriteComposite(BatchValue, element, -1, externalDataType, writeHeader, wantPadded, false, xml);
				}
			}
			else
			{
				if (outCount > 1)
				{
					element.SetNil(nilValues);
					string l = EdiStrings.ToName(element.DisplayName());
					xml.WriteName(l);
					xml.StartArray();
					for (int foundCount = 0; foundCount < outCount; foundCount++)
					{
						WriteSimple(BatchValue, element, foundCount, externalDataType, wantPadded, true, xml);
					}
					xml.EndArray();
				}
				else
				{
					WriteSimple(BatchValue, element, -1, externalDataType, wantPadded, false, xml);
				}
			}
		}
		xml.EndObject();
		BatchValue.Append(xml.Flush(true));
	}
	private void InitElementNames()
	{
		// The three control levels followed by their closing forms; JsonParseState builds closing
		// nodes with the same closing names.
		elementNames = new[] { "Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange" };
	}
	/// <summary>
	/// True only when a child dialect exists and treats the name as one of its closing tags.
	/// </summary>
	private bool IsChildTag(string s)
	{
		bool t = false;
		if (childDialect != null)
		{
			t = (childDialect.IsSixthTag(s) || childDialect.IsFifthTag(s) || childDialect.IsFourthTag(s));
		}
		return t;
	}
	private void WriteDescription(string s, StringBuilder BatchValue, JsonReader xml) 
	{
		if (s == null || s.Length <= 0) 
		{
			return;
        }
	    xml.WriteValue(DescKey, s, 2);
    }
	/// <summary>
	/// Writes a composite as an object typed "Composite" with one named object per component;
	/// sub-components of a composite component are nested one level further.
	/// </summary>
	private void WriteComposite(StringBuilder BatchValue, FieldRepetitions element, int foundCount, string[] externalDataType, bool writeHeader, bool wantPadded, bool inComp, JsonReader xml)
	{
		SchemaNode ese = element.GetSchemaNode();
		StringBuilder simpleAltValue = null;
		StringBuilder simpleDescValue = null;
		element.SetNil(nilValues);
		string tag = EdiStrings.ToName(element.DisplayName());
		if (!inComp)
		{
			xml.WriteName(tag);
		}
		xml.StartObject();
		xml.WriteValue(TypeKey, "Composite", 2);
		// If the previous element had the same tag, its first or only occurrence gets repeat
		// "false"; otherwise the tag is remembered for the next element.
		if (EdiStrings.SafeEquals(externalDataType[0], tag))
		{
			if (foundCount == -1 || foundCount == 0)
			{
				xml.WriteValue("repeat", "false", 2);
			}
		}
		else
		{
			externalDataType[0] = tag;
		}
		if (ese != null && includeDescriptions)
		{
			WriteDescription(ese.GetDataType(), BatchValue, xml);
		}
		if (foundCount != -1)
		{
			element.SetRepeatIndex(foundCount);
		}
		// With writeHeader, every component is written; otherwise only components up to the last
		// non-empty one.
		int outcount = writeHeader ? element.GetItemCount() : element.LastNonEmptyCount();
		for (int dataCount = 0; dataCount < outcount; dataCount++)
		{
			SchemaComponent dese = element.GetItemAt(dataCount);
			dese.SetActive(nilValues);
			string d_tag = EdiStrings.ToName(dese.GetValue());
			// Unnamed components get positional names, e.g. the third component of C002 becomes
			// C002.3.
			if (d_tag.Length <= 0)
			{
				d_tag = tag + "." + (dataCount + 1);
			}
			SchemaNode ese2 = dese.GetDefinition();
			bool has_ese2_code = ese2 != null && ese2.IsComposite();
			xml.WriteName(d_tag);
			xml.StartObject();
			if (ese2 != null && includeDescriptions)
			{
				WriteDescription(ese2.GetDataType(), BatchValue, xml);
			}
			// A composite component has no value of its own; its sub-components carry the values.
			if (has_ese2_code)
			{
				simpleAltValue = null;
				xml.WriteValue(TypeKey, "Composite", 2);
			}
			else
			{
           		simpleAltValue = new StringBuilder();
                simpleAltValue.Append(dese.GetElementValue());
                // When a code lookup succeeds, the value is written at once and the builder
                // cleared; otherwise it is written after the sub-component block, so the value
                // appears once either way.
                if (ese2 != null && (includeDescriptions || wantPadded))
                {
					string code = ((Element)ese2).FindCode(dese.GetElementValue());
     				if (!EdiStrings.IsNullOrEmpty(code))
					{
	                	xml.WriteValue(ValueKey, simpleAltValue.ToString(), 2);
		                simpleAltValue = null;
					}
            	}
			}
			if (has_ese2_code)
			{
				int outChildCount = writeHeader ? dese.GetChildCount() : dese.GetEffectiveCount();
				for (int ediChildCount = 0; ediChildCount < outChildCount; ediChildCount++)
				{
					SchemaComponent dchildele = dese.GetChildAt(ediChildCount);
					dchildele.SetActive(nilValues);
					string cd_tag = EdiStrings.ToName(dchildele.GetValue());
					if (cd_tag.Length <= 0)
					{
						// Sub-components fall back to names such as C002.3.2 for the second part
						// of C002.3.
						cd_tag = d_tag + "." + (ediChildCount + 1);
					}
					Element ese3 = (Element)dchildele.GetDefinition();
					xml.WriteName(cd_tag);
					xml.StartObject();
					if (ese3 != null && includeDescriptions)
					{
						WriteDescription(ese3.GetDataType(), BatchValue, xml);
					}
					simpleDescValue = new StringBuilder();
					simpleDescValue.Append(dchildele.GetElementValue());
					if (ese3 != null && (includeDescriptions || wantPadded))
					{
						string code = ese3.FindCode(dchildele.GetElementValue());
     					if (!EdiStrings.IsNullOrEmpty(code))
						{
	                		xml.WriteValue(ValueKey, simpleDescValue.ToString(), 2);
		                	simpleDescValue = null;
						}
					}
					if (simpleDescValue != null)
					{
						xml.WriteValue(ValueKey, simpleDescValue.ToString(), 2);
					}
					xml.EndObject();
				}
			}
			if (simpleAltValue != null)
			{
				xml.WriteValue(ValueKey, simpleAltValue.ToString(), 2);
			}
			xml.EndObject();
		}
		xml.EndObject();
	}
	private void WriteSimple(StringBuilder BatchValue, FieldRepetitions element, int foundCount, string[] externalDataType, bool wantPadded, bool inComp, JsonReader xml)
	{
		// The repeat index is set first so CurrentText reads the chosen occurrence.
		if (foundCount != -1)
		{
			element.SetRepeatIndex(foundCount);
		}
		Element ese = (Element)element.GetSchemaNode();
		element.SetNil(nilValues);
		string tag = EdiStrings.ToName(element.DisplayName());
		if (!inComp)
		{
			xml.WriteName(tag);
		}
		xml.StartObject();
		if (tag.Equals(externalDataType[0]))
		{
			if (foundCount == -1 || foundCount == 0)
			{
				xml.WriteValue("repeat", "false", 2);
			}
		}
		else
		{
			externalDataType[0] = tag;
		}
		if (ese != null && includeDescriptions)
		{
			WriteDescription(ese.GetDataType(), BatchValue, xml);
		}
		StringBuilder simpleDescValue = new StringBuilder();
		simpleDescValue.Append(element.CurrentText());
		// Empty text becomes a null value for an optional element whose GetElementName is above 0,
		// and an empty string otherwise.
		if (simpleDescValue.Length <= 0)
		{
			if (ese != null && ese.IsOptional() && ese.GetElementName() > 0)
			{
				xml.WriteValue(ValueKey, null, 5);
			}
			else
			{
				xml.WriteValue(ValueKey, "", 2);
			}
			xml.EndObject();
		}
		else
		{
			if (ese != null && (includeDescriptions || wantPadded) && !ese.IsComposite())
			{
				Element ese2 = ese;
				string code = ese2.FindCode(element.CurrentText());
				if (!EdiStrings.IsNullOrEmpty(code))
				{
					xml.WriteValue(ValueKey, simpleDescValue.ToString(), 2);
					simpleDescValue = null;
				}
			}
			if (simpleDescValue != null)
			{
				xml.WriteValue(ValueKey, simpleDescValue.ToString(), 2);
			}
			xml.EndObject();
		}
	}
	/// <summary>
	/// Writes nothing when no delimiters are set. Otherwise the characters follow UNA order:
	/// sub-element separator, element separator, '.', release character (a space for child dialects
	/// 0 and 7), repetition separator (a space when unset) and the segment terminator if set; e.g.
	/// ':' '+' '?' '*' '\'' give ":+.?*'".
	/// </summary>
	private void WriteDelimiters(JsonReader xml) 
	{
		DelimiterSet options = GetDelimiters();
		if (options != null && !options.IsEmpty()) 
		{
			char SeDElimiter = (childDialect != null && (childDialect.GetDialectId() == 0 || childDialect.GetDialectId() == 7)) ? ' ' : options.GetReleaseCharacter();
			char AermaDelimiter = options.GetRepetitionSeparator();
			if (AermaDelimiter == '\0') 
			{
				AermaDelimiter = ' ';
			}
			string strDelimiters = string.Concat(options.GetSubElementSeparator(), options.GetElementSeparator(), '.', SeDElimiter, AermaDelimiter);
			char escape = options.GetSegmentTerminator();
			if (escape != '\0') 
			{
				strDelimiters = strDelimiters + escape;
			}
			xml.WriteValue(DelimitersKey, strDelimiters, 2);
		}
	}
	public void StartElement(string name) 
	{
		currentState = currentState.StartChild(name);
	}
	public void Characters(string content) 
	{
        // Content equal to "null" is stored as empty text.
        if (!content.Equals("null")) 
		{
			currentState.Text = content;
        } 
        else 
        {
			currentState.Text = "";
        }
	}
	/// <summary>
	/// After moving up, a delimiters set left on the meta state by its delimiters child is applied
	/// and then cleared, so it is applied only once.
	/// </summary>
	public void EndElement(string endName) 
	{
		currentState = currentState.End();
		if (currentState.Delimiters != null) 
		{
			SetDelimiters(currentState.Delimiters);
			delimitersRead = true;
			currentState.Delimiters = null;
		}
	}
	public void Error(int i, string s) 
	{
		errorText = s;
	}
	public void Comment(string value) 
	{
	}
	public void StartDocument()
	{
    }
	public void EndDocument()
	{
		// Resets all parse and write state and builds a fresh parser for the next document.
		ResetState();
    }
}

/// <summary>
/// One level of the parse path: StartChild picks a child state from this state and the JSON name,
/// and End applies the collected text to the parent and returns the parent. Finished states go back
/// to a free list held by the root.
/// </summary>
internal sealed class JsonParseState
{
	/// <summary>
	/// Used for the root only, passing itself as b so the pool lives on the root.
	/// </summary>
	public void Init(JsonParseState b, EdifactStandard c)
	{
		root = b;
		freeList = new NodeList();
		owner = c;
	}
	/// <summary>
	/// Clears the per-use data but keeps parent, root and owner; End still reads parent after
	/// pooling itself, and StartChild sets all three again on reuse.
	/// </summary>
	private JsonParseState Clear()
	{
		state = 0;
		segment = null;
		element = null;
		component = null;
		Name = "";
		Text = "";
		Result = null;
		Delimiters = null;
		return this;
	}
	/// <summary>
	/// Takes the most recently returned state, or null when the pool is empty.
	/// </summary>
	private JsonParseState TakeFromPool()
	{
		if (root.freeList.Count > 0) 
		{
			int index = root.freeList.Count - 1;
			JsonParseState node = (JsonParseState)root.freeList[index];
			root.freeList.RemoveAt(index);
			return node;
		}
		return null;
	}
	private void ReturnToPool(JsonParseState n)
	{
		root.freeList.Add(n.Clear());
	}
	/// <summary>
	/// Unmatched names leave the child in state 0, and End does nothing for state 0; this is how
	/// desc entries and unknown properties are skipped.
	/// </summary>
	public JsonParseState StartChild(string name)
	{
		JsonParseState ret = TakeFromPool();
		if (ret == null) 
		{
			ret = new JsonParseState();
		}
		ret.Name = name;
		ret.root = root;
		ret.parent = this;
		ret.owner = owner;
		switch (state)
		{
		// The first child of the root is the top-level interchange object.
		case 0:
			ret.state = 1;
			break;
		case 1:
			// Inside the interchange object, meta opens the header node, the three array keys open
			// their levels, and a child-dialect interchange trailer opens a node tagged
			// /Interchange.
			if (name.Equals(owner.MetaKey))
			{
				ret.state = 2;
				ret.segment = new ControlNode();
			}
			else if (name.Equals(owner.FunctionalGroupsKey))
			{
				ret.state = 6;
			}
			else if (name.Equals(owner.TransactionSetsKey))
			{
				ret.state = 11;
			}
			else if (name.Equals(owner.SegmentsKey))
			{
				ret.state = 16;
			}
			else if (owner.CreateChildDialect() != null && owner.CreateChildDialect().IsSixthTag(name))
			{
				ret.state = 28;
				ret.segment = new ControlNode();
				ret.segment.SetTag("/Interchange");
			}
			break;
		case 2:
			// Within interchange meta, type gives the tag, delimiters holds UNA characters, and
			// any other name is a header element.
			if (name.Equals(owner.TypeKey))
			{
				ret.state = 3;
			}
			else if (name.Equals(owner.DelimitersKey))
			{
				ret.state = 4;
			}
			else
			{
				ret.state = 5;
				ret.element = new FieldRepetitions();
				ret.element.SetElementName(name);
			}
			break;
		case 29:
			// An item of a repeated element's array: type marks it composite, and value sets the
			// current occurrence's text.
			if (name.Equals(owner.TypeKey))
			{
				ret.state = 31;
			}
			else if (name.Equals(owner.ValueKey))
			{
				ret.state = 30;
			} else if (name.Equals(owner.DescKey)) 
			{
			}
			break;
		case 6:
			// Array items have empty names; the same pattern opens each group (7), set (12) and
			// segment (17).
			if (name.Length == 0)
			{
				ret.state = 7;
			}
			break;
		case 7:
			if (name.Equals(owner.MetaKey))
			{
				ret.state = 8;
				ret.segment = new ControlNode();
			}
			else if (name.Equals(owner.TransactionSetsKey))
			{
				ret.state = 11;
			}
			else if (owner.CreateChildDialect() != null && owner.CreateChildDialect().IsFifthTag(name))
			{
				ret.state = 28;
				ret.segment = new ControlNode();
				ret.segment.SetTag("/FunctionalGroup");
			}
			break;
		case 8:
			if (name.Equals(owner.TypeKey))
			{
				ret.state = 9;
			}
			else
			{
				ret.state = 10;
				ret.element = new FieldRepetitions();
				ret.element.SetElementName(name);
			}
			break;
		case 11:
			if (name.Length == 0)
			{
				ret.state = 12;
			}
			break;
		case 12:
			if (name.Equals(owner.MetaKey))
			{
				ret.state = 13;
				ret.segment = new ControlNode();
			}
			else if (name.Equals(owner.SegmentsKey))
			{
				ret.state = 16;
			}
			else if (owner.CreateChildDialect() != null && owner.CreateChildDialect().IsFourthTag(name))
			{
				ret.state = 28;
				ret.segment = new ControlNode();
				ret.segment.SetTag("/TransactionSet");
			}
			break;
		case 13:
			if (name.Equals(owner.TypeKey))
			{
				ret.state = 14;
			}
			else
			{
				ret.state = 15;
				ret.element = new FieldRepetitions();
				ret.element.SetElementName(name);
			}
			break;
		// State 22 is a loop body, so its unnamed items are read as segments, just like the
		// segments array.
		case 16:
		case 22:
			if (name.Length == 0)
			{
				ret.state = 17;
				ret.segment = new ControlNode();
			}
			break;
		case 17:
		case 28:
			if (name.Equals(owner.TypeKey)) 
			{
				ret.state = 18;
			}
			else if (name.Equals(owner.DescKey)) 
			{
			}
			else if (name.Equals(owner.NameKey)) 
			{
				ret.state = 19;
			}
			else 
			{
				ret.state = 20;
				ret.element = new FieldRepetitions();
				ret.element.SetElementName(name);
			}
			break;
		case 21:
			// A state turned into 21 by a Loop type makes its next child a loop body.
			ret.state = 22;
			break;
		case 25:
			// State 25 is an element whose type said Composite: every name except desc starts a
			// component.
			if (name.Equals(owner.DescKey))
			{
			}
			else
			{
				ret.component = new SchemaComponent();
				ret.component.SetDisplayName(name);
				ret.state = 26;
			}
			break;
		case 26:
			if (name.Equals(owner.ValueKey))
			{
				ret.state = 27;
			}
			break;
		// Element states: type may make the element composite, value sets its text, and an unnamed
		// child is one item of a repeat array.
		case 10:
		case 15:
		case 5:
		case 20:
			if (name.Equals(owner.TypeKey))
			{
				ret.state = 24;
			}
			else if (name.Equals(owner.ValueKey))
			{
				ret.state = 23;
			}
			else if (name.Equals(owner.DescKey))
			{
			}
			else if (name.Equals(""))
			{
				ret.state = 29;
			}
			break;
		default:
			break;
		}
		return ret;
	}
	public JsonParseState End()
	{
		switch (state)
		{
		case 3:
			OnComplete("Interchange");
			parent.segment.SetTag(Text);
			break;
		case 4:
			// The stored text lacks the UNA prefix, so it is added back; at least five characters
			// are needed, e.g. ":+.? " gives an eight-character UNA string.
			string ix12 = "UNA" + Text;
			if (ix12.Length >= 8)
			{
				DelimiterSet ix18 = new DelimiterSet();
				EdifactDialect.ParseUnaChars(ix12, ix18);
				parent.Delimiters = ix18;
			}
			break;
		case 9:
			OnComplete("FunctionalGroup");
			parent.segment.SetTag(Text);
			break;
		case 14:
			OnComplete("TransactionSet");
			parent.segment.SetTag(Text);
			break;
		case 18:
			// A Loop type drops the parent's segment and turns the parent into state 21, so its
			// children are read as nested segments.
			if (Text.Equals("Loop"))
			{
				parent.segment = null;
				parent.state = 21;
			}
			else
			{
				OnComplete("Segment");
			}
			break;
		case 19:
			parent.segment.SetTag(Text);
			break;
		case 5:
		case 10:
		case 15:
		case 20:
		case 25:
			// Each repeat-array item adds a repeat when it ends; if more than one repeat is
			// recorded, one is removed before the element joins the parent's segment.
			if (element.ExtraRepeats() > 1)
			{
				element.RemoveRepeat();
			}
			parent.segment.AddElement(element);
			break;
		case 23:
			parent.element.SetCurrentValue(Text);
			break;
		case 27:
			parent.component.SetElementValue(Text);
			break;
		case 26:
			parent.element.AppendItem(component);
			break;
		case 24:
			OnComplete("Composite");
			parent.state = 25;
			break;
		case 31:
			// A composite marker inside a repeat item switches the element state two levels up to
			// 32, and ending state 32 adds the element to the segment.
			OnComplete("Composite");
			parent.parent.state = 32;
			break;
		case 30:
			parent.parent.element.SetCurrentValue(Text);
			break;
		case 32:
			parent.segment.AddElement(element);
			break;
		case 29:
			parent.element.AddRepeat();
			break;
		// Finished header and segment nodes go to the parent, which becomes the current state when
		// EndElement returns, so Parse finds them there.
		case 2:
		case 8:
		case 13:
		case 17:
			parent.Result = segment;
			break;
		// A trailer node goes two levels up; that state then already has a Result, so the bare
		// closing node below is not created.
		case 28:
			parent.parent.Result = segment;
			break;
		// A set, group or interchange object that closes without a trailer gets a bare closing
		// node.
		case 12:
			if (parent.Result == null)
			{
				parent.Result = CreateTransactionSetEnd();
			}
			break;
		case 7:
			if (parent.Result == null)
			{
				parent.Result = CreateFunctionalGroupEnd();
			}
			break;
		case 1:
			if (parent.Result == null)
			{
				parent.Result = CreateInterchangeEnd();
			}
			break;
		default:
			break;
		}
		ReturnToPool(this);
		return parent;
	}
	private void OnComplete(string bName)
	{
	}
	private ControlNode CreateTransactionSetEnd()
    {
		ControlNode node = new ControlNode();
		node.SetTag("/TransactionSet");
		ControlNode node2 = node;
		return node2;
	}
	private ControlNode CreateFunctionalGroupEnd()
    {
		ControlNode node = new ControlNode();
		node.SetTag("/FunctionalGroup");
		ControlNode node2 = node;
		return node2;
	}
	private ControlNode CreateInterchangeEnd()
    {
		ControlNode node = new ControlNode();
		node.SetTag("/Interchange");
		ControlNode node2 = node;
		return node2;
	}
	/// <summary>
	/// state is chosen by StartChild and can be rewritten by a child's End; segment, element and
	/// component are the objects being built at this level.
	/// </summary>
	private int state = 0;
	private JsonParseState parent = null;
	private JsonParseState root = null;
	private ControlNode segment = null;
	private FieldRepetitions element = null;
	private SchemaComponent component = null;
	private NodeList freeList = null;
	private EdifactStandard owner = null;
	public string Name = "";
	public string Text = "";
	/// <summary>
	/// Result holds a node completed by a child; Delimiters is set on a meta state by its
	/// delimiters child and consumed by EdifactStandard.EndElement.
	/// </summary>
	public ControlNode Result = null;
	public DelimiterSet Delimiters = null;
}
}
#pragma warning restore 1591
