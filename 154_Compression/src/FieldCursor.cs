using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections;
using System.Text;

namespace Compression
{
	///<summary>
	///Holds the repeats and components of a single field.
	///</summary>
	internal sealed class FieldCursor : EdiFilterBase
	{
		private EdiNode schema;
		
		private int  offset;
		private int  repeatCount;
		private int  currentRepeat;
		
		private int    minOccurs;
		private int    maxOccurs;
		private bool   preferDefault;
		private String value = "";
		private String defaultValue = "";
		private IList<String>    labels = new List<String>();
		private HeaderCollection groups = new HeaderCollection();   // of ElementList

		///<summary>
		///Creates a field with a single empty repeat.
		///</summary>
		public FieldCursor()
		{
			schema = null;
			offset = 0;
			repeatCount = 1;
			currentRepeat = 0;

			ElementList d = new ElementList();
			groups.Add(d);
			labels.Add("");
			preferDefault = false;
		}

		///<summary>
		///Creates a field with the given occurrence limits.
		///</summary>
		///<param name="minOccurs">Minimum occurs.
		///</param>
		///<param name="maxOccurs">Maximum occurs.
		///</param>
		public FieldCursor(int minOccurs, int maxOccurs)
			: this()
		{
			this.minOccurs = minOccurs;
			this.maxOccurs = maxOccurs;
		}

		///<summary>
		///Attaches a schema descriptor with an empty label.
		///</summary>
		///<param name="node">Element schema descriptor (or null).
		///</param>
		public void Attach(EdiNode node)
		{
			AttachWithName(node, "");
		}
		
		///<summary>
		///Resets the field and attaches a given schema descriptor.
		///</summary>
		///<param name="node">Element schema descriptor (or null).
		///</param>
		///<param name="label">Label of the first repeat.
		///</param>
		public void AttachWithName(EdiNode node, String label)
		{
			offset = 0;
			repeatCount = 1;
			currentRepeat = 0;
			
			schema = node;
			if (schema != null)
			{
				value = schema.h();
				defaultValue = schema.v();
			}
			else
			{
				value = "";
				defaultValue = "";
			}

			ElementList x = new ElementList();
			// Labels and groups are rebuilt together, because they must stay parallel to
			// repeatCount, with one entry for each repeat.
			labels.Clear();
			groups.Clear();
			groups.Add(x);
			labels.Add(label);
		}

		///<summary>
		///Returns the default value when preferred and present, otherwise the value.
		///</summary>
		public String GetValue()
		{
			String result;
			// An empty default never replaces the value, even when the default is preferred.
			if (preferDefault && (defaultValue.Length > 0))
			{
				result = defaultValue;
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Returns the name of the field, taken from the schema where preferred.
		/// </summary>
		/// <returns>Name of the field.</returns>
		public String ResolveName()
		{
			String result;
			// When the default is preferred, the schema name wins over the value. Otherwise an
			// empty value falls back to the default.
			if ((preferDefault) && (GetSchema() != null))
			{
				result = GetSchema().h();
			}
			else if (ArrayUtilities.iV(value))
			{
				result = defaultValue;
			}
			else
			{
				result = value;
			}

			return result;
		}

		///<summary>
		///Sets the value.
		///</summary>
		///<param name="n">New value of field.
		///</param>
		public void SetValue(String n)
		{
			value = n;
		}
		
		///<summary>
		///Returns the default value.
		///</summary>
		///<returns>Current value of field.
		///</returns>
		public String GetDefaultValue()
		{
			String v = defaultValue;
			return v;
		}
		
		///<summary>
		///Returns the element list for the current repeat.
		///</summary>
		public ElementList CurrentGroup()
		{
			ElementList y = (ElementList) groups[GetCurrentRepeat()];
			return y;
		}

		///<summary>
		///Sets whether the default value is preferred, for this field and its elements.
		///</summary>
		///<param name="n">Value of field.
		///</param>
		public void SetPreferDefault(bool n)
		{
			preferDefault = n;
			int repeat;
			for (repeat = 0; repeat < groups.Count; repeat++)
			{
				ElementList layer = (ElementList) groups[repeat];
				for (int des = 0; des < layer.Count(); des++)
				{
					// The flag is pushed to the elements that exist now. Elements added later do
					// not get it.
					layer.GetItem(des).SetRepeating(preferDefault);
				}
			}
		}

		///<summary>
		///Returns the label of the current repeat.
		///</summary>
		public String CurrentLabel()
		{
			String p = labels[GetCurrentRepeat()];
			return p;
		}

		///<summary>
		///Sets the label of the current repeat.
		///</summary>
		///<param name="n">Value of field.
		///</param>
		public void SetLabel(String n)
		{
			if (n == null)
			{
				n = "";
			}

			// A null label is stored as "" so that label checks and writing never see null.
			labels[GetCurrentRepeat()] = n;
		}

		///<summary>
		///Returns the first character of the current label.
		///</summary>
		public char FirstLabelChar()
		{
			String p = CurrentLabel();
			char c;
			if ((p != null) && (p.Length > 0))
			{
				c = p[0];
			}
			else
			{
				c = '\0';
			}
			return c;
		}

		///<summary>
		///Returns the length of the current label.
		///</summary>
		public int LabelLength()
		{
			int length = EdiStringUtil.e(CurrentLabel());
			return length;
		}

		///<summary>
		///Returns the label of the current repeat.
		///</summary>
		public String CurrentLabelText()
		{
			String r = CurrentLabel();
			return r;
		}

		///<summary>
		///Returns the name of an element in the current repeat.
		///</summary>
		///<param name="index">Element index.
		///</param>
		public String GetValueAt(int index)
		{
			String r;
			// Reading is limited to the elements that exist. Writing is limited by the schema's
			// maximum, since writing creates missing elements.
			if ((index < 0) || (index >= GetOccurrenceCount()))
			{
				throw EdiStringUtil.u(GetValue(), index);
			}
			else
			{
				r = GetOccurrence(index).GetName();
			}
			return r;
		}

		///<summary>
		///Sets the name of an element in the current repeat, creating it if needed.
		///</summary>
		///<param name="index">Element index.
		///</param>
		///<param name="text">New value.
		///</param>
		public void SetValueAt(int index, String text)
		{
			if ((index < 0) || (index >= GetMaxComponents()))
			{
				throw EdiStringUtil.u(GetValue(), index);
			}
			GetOrCreateElement(index).SetName(text);
		}

		///<summary>
		///Sets a component value of an element in the current repeat, creating it if needed.
		///</summary>
		///<param name="index">Element index.
		///</param>
		///<param name="component">Component index.
		///</param>
		///<param name="text">New value.
		///</param>
		public void SetSubValue(int index, int component, String text)
		{
			if ((index < 0) || (index >= GetMaxComponents()))
			{
				throw EdiStringUtil.u(GetValue(), index);
			}
			GetOrCreateElement(index).SetComponentValue(component, text);
		}

		///<summary>
		///Accessor for the schema component descriptor.
		///</summary>
		public EdiNode GetSchema()
		{
			EdiNode result = schema;
			return result;
		}

		///<summary>
		///Mutator for the schema component descriptor.
		///</summary>
		public void Initialize(EdiNode node)
		{
			schema = node;
			if (schema != null)
			{
				value = schema.h();
				defaultValue = schema.v();
				// Existing elements of every repeat are bound again by their position, so element
				// k takes c(k).
				if (schema.B()) 
				{
					EdiCompositeNode composite = (EdiCompositeNode) schema;
                    int layers = labels.Count;
					for (int k = 0; k < layers; k++)
					{
						ElementList list = (ElementList)groups[k];
						int repeats = list.Count();
						for (int item = 0; item < repeats; item++)
						{
							list.GetItem(item).SetSchema(composite.c(item));
						}
					}
				}
			}
		}
		
		///<summary>
		///Returns the repeat count.
		///</summary>
		public int GetRepeatCount()
		{
			// Returns 0 for a single repeat, otherwise the repeat count.
			int i = (repeatCount > 1 ? repeatCount : 0);
			return i;
		}

		///<summary>
		///Returns the repeat count without trailing empty repeats.
		///</summary>
		public int TrimRepeats()
		{
			int i = repeatCount;
			int index = GetCurrentRepeat();

			while (i > 0)
			{
				SetCurrentRepeat(i - 1);
				// A composite repeat counts as filled when it keeps at least one element after
				// trimming. A simple repeat counts as filled when its label is not empty.
				if ((IsComposite() && (GetTrimmedCount() > 0)) || (!IsComposite() && !IsLabelEmpty()))
				{
					break;
				}
				i--;
			}
			
			// SetCurrentRepeat also resets offset to 0, so the offset is not kept across this
			// call.
			SetCurrentRepeat(index);
			int rc = i;
			return rc;
		}
		
		///<summary>
		///Returns the index of the current repeat.
		///</summary>
		public int GetCurrentRepeat()
		{
			int a = currentRepeat;
			return a;
		}

		///<summary>
		///Sets the index of the current repeat.
		///</summary>
		public void SetCurrentRepeat(int index)
		{
			// An out-of-range index throws and leaves the current repeat unchanged.
			if ((index < 0) || (index >= repeatCount))
			{
				throw new PgpException(1022, "Invalid repeat index value.");
			}
			else
			{
				currentRepeat = index;
				offset = 0;
			}
		}

		///<summary>
		///Returns whether the field is made of components.
		///</summary>
		public bool IsComposite()
		{
			bool l;
			if (schema != null)
			{
				l = schema.B();
			}
			else
			{
				// With no schema, a field counts as composite only while its current repeat holds
				// elements.
				l = (GetOccurrenceCount() > 0);
			}
			return l;
		}

		///<summary>
		///Returns an element of the current repeat, or null.
		///</summary>
		public EdiElement2 GetOccurrence(int index)
		{
			ElementList a = CurrentGroup();
			EdiElement2 rt;
			if (a.Count() <= index)
			{
				rt = null;
			}
			else
			{
				rt = a.GetItem(index);
			}
			return rt;
		}

		///<summary>
		///Returns the number of elements in the current repeat.
		///</summary>
		public int GetOccurrenceCount()
		{
			int l = CurrentGroup().Count();
			return l;
		}

		///<summary>
		///Returns the number of elements in the current repeat without trailing empty ones.
		///</summary>
		public int GetTrimmedCount()
		{
			int l = GetOccurrenceCount();
			while (l > 0)
			{
				EdiElement2 element = GetOccurrence(l - 1);
				// Only a trailing element that is clear and may be left out is dropped. The first
				// element that is required or filled stops the trim, and empty elements before it
				// are kept.
				if (element.Clear() && (AllowsEmpty() || element.IsOptional()))
				{
					l--;
				}
				else
				{
					break;
				}
			}
			int rr = l;
			return rr;
		}
		
		///<summary>
		///Returns whether the field may be empty.
		///</summary>
		public bool AllowsEmpty()
		{
			bool b;
			if (schema == null)
			{
				b = true;
			}
			else
			{
				b = schema.l();
			}
			return b;
		}
		
		///<summary>
		///Returns whether the current label is empty.
		///</summary>
		public bool IsLabelEmpty()
		{
			bool empty = EdiStringUtil.Q(CurrentLabel());
			return empty;
		}
		
		///<summary>
		///Returns whether a non-empty element with the given id is in the current repeat.
		///</summary>
		public override bool IsSupported(String id)
		{
			// Search for the element id in this repeat.
			for (int i = 0; i < GetOccurrenceCount(); i++)
			{
				EdiElement2 t = GetOccurrence(i);
				if (EdiStringUtil.o(id, t.GetDisplayValue()))
				{
					return ! t.Clear();
				}
			}
			
			return false;
		}

		///<summary>
		///Returns the minimum occurs.
		///</summary>
		public int GetLine()
		{
			int result = minOccurs;
			return result;
		}

		///<summary>
		///Returns the maximum occurs.
		///</summary>
		public int GetColumn()
		{
			int result = this.maxOccurs;
			return result;
		}
		
		///<summary>
		///Start a new repeat for this element.
		///</summary>
		public void AddRepeat()
		{
			ElementList x = new ElementList();
			groups.Add(x);
			labels.Add("");
			// The new repeat becomes the current one, so the index matches groups.Count - 1.
			repeatCount++;
			currentRepeat = repeatCount - 1;
		}
		
		///<summary>
		///Drop the last repeat from this element if possible.
		///</summary>
		public void RemoveLastRepeat()
		{
			if (repeatCount > 0)
			{
				// The guard only checks repeatCount. Removing the only repeat leaves no groups or
				// labels and sets currentRepeat to -1, so CurrentGroup and CurrentLabel fail until
				// AddRepeat is called again.
				groups.LS(groups.Count - 1);
				labels.RemoveAt(labels.Count - 1);
				repeatCount--;
				if (currentRepeat >= repeatCount)
					currentRepeat = repeatCount - 1;
			}
		}
		
		///<summary>
		///Appends a new element to the list for the current repeat.
		///</summary>
		///<param name="element">Element to append.
		///</param>
		public void AddOccurrence(EdiElement2 element)
		{
			ElementList list = CurrentGroup();
			int rank = list.Count();
			// An element that brings its own schema, or one added to a field without a schema, is
			// stored as given. Otherwise it takes the composite's descriptor for its position, for
			// example rank 2 takes c(2).
			if (! ((element.GetSchema() != null) || (this.schema == null)))
			{
				if (this.schema.B())
				{
					element.SetSchema(((EdiCompositeNode) this.schema).c(rank));
				}
				else
				{
					String message = "Schema says element " + GetValue() + " is simple, but document contains composites.";
					throw new PgpException(1099, message);
				}
			}
			list.Add(element);
		}
		
		///<summary>
		///Append the content of this element to a StringBuilder.
		///</summary>
		///<param name="delimiters">Delimiters to write with.
		///</param>
		///<param name="includeAll">Whether trailing empty elements are written too.
		///</param>
		///<param name="output">Output string.
		///</param>
		public void AppendTo(IEdiCompositeElement delimiters, bool includeAll, StringBuilder output)
		{
			if (!IsComposite())
			{
				// A simple field is written unless it may be empty and its label is empty. A
				// required empty field is still written.
				if ((!(AllowsEmpty() && IsLabelEmpty())))
				{
					IEdiSyntax.G((EdiField) schema, CurrentLabel(), delimiters, output);
				}
			}
			else
			{
				int t;
				if (includeAll)
				{
					t = GetOccurrenceCount();
				}
				else
				{
					t = GetTrimmedCount();
				}

				// Delimiters go between elements, never after the last one. Three elements give
				// "a:b:c" when the delimiter is ':'.
				for (int i = 0; i < t; i++)
				{
					GetOccurrence(i).WriteTo(delimiters, includeAll, output);
					if (i < (t - 1))
					{
						output.Append(delimiters.j());
					}
				}
			}
		}
		
		///<summary>
		///Validates each repeat of this field against its schema.
		///</summary>
		///<param name="segment">Segment the field belongs to.
		///</param>
		///<param name="index">Index of this field in the segment.
		///</param>
		///<param name="errors">List of error messages.
		///</param>
		public void ValidateAndWrite(EdiSegmentData segment, int index, ErrorSink errors)
		{
			if ( ! (schema != null && errors != null))
			{
				return;
			}

			// The check compares against schema.e() and not against maxOccurs. It is reported once
			// for the whole field, before the repeats are checked one by one.
			if (repeatCount > schema.e())
			{
				string message = "Field " + GetValue() + " has " + repeatCount + " repetitions, but schema only allows " + schema.e() + ".";
				errors.U(32, message, segment.l(), segment.w(), "000", 
					 "8", "12", index, segment.gw(index), segment.gX(index));	
			}

			// Each repeat is made current in turn, because the validators read CurrentGroup and
			// CurrentLabel. Afterwards repeat 0 is current, whatever was current before.
			for (int i = 0; i < repeatCount; i++)
			{
				SetCurrentRepeat(i);
			
				if(IsComposite())
                {
                    // Composite repeats go through ValidateComponents, which first builds elements
                    // from labels. Simple repeats are checked on their label alone.
                    ValidateComponents(segment, index, errors);	
				}
                else
                {
					EdiSegmentData.s(segment, errors, (EdiField) schema, CurrentLabel(), index, 0);
                }
			}
				
			SetCurrentRepeat(0);
		}
		
		///<summary>
		///Validates each repeat of this field against a given schema descriptor.
		///</summary>
		///<param name="node">Element schema descriptor.
		///</param>
		///<param name="index">Index of this field in the segment.
		///</param>
		///<param name="segment">Segment the field belongs to.
		///</param>
		///<param name="errors">List of error messages.
		///</param>
		public void ValidateAgainstSchema(EdiNode node, int index, EdiSegmentData segment, ErrorSink errors)
		{
			if (! (node != null && errors != null))
			{
				return;
			}

			if (repeatCount > node.e())
			{
				string message = "Field " + GetValue() + " has " + repeatCount + " repetitions, but schema only allows " + node.e() + ".";
				errors.U(32, message, segment.l(), segment.w(), "000", 
					"8", "12", index, segment.gw(index), segment.gX(index));
			}

			for (int pe = 0; pe < repeatCount; pe++)
			{
				SetCurrentRepeat(pe);
				
				// This branches on the given node and not on IsComposite, so the field's own
				// schema plays no part here.
				if (!node.B())
				{
					EdiSegmentData.s(segment, errors, (EdiField) node, CurrentLabel(), index, 0);
				}
				else
				{
					EdiSegmentData.X(segment, errors, (EdiCompositeNode) node, index, GetElementsForValidation());
				}
			}
				
			SetCurrentRepeat(0);
		}

		///<summary>
		///Hands each repeat of this element to its composite schema.
		///</summary>
		public void WriteRepeats(int level, string path, int position, ErrorSink errors)
		{
			// Only composite fields with a schema and an error sink are handed on. In every other
			// case the call does nothing, and the current repeat is left unchanged.
			if (!((schema != null) && (errors != null) && IsComposite()))
			{
				return;
			}
			
			EdiCompositeNode composite = (EdiCompositeNode) schema;
			for (int i = 0; i < repeatCount; i++)
			{
				SetCurrentRepeat(i);
				composite.t(this, level, path, position, minOccurs, maxOccurs, errors);
			}
			
			SetCurrentRepeat(0);
		}
		
		///<summary>
		///Returns an element of the current repeat, creating it and any before it as needed.
		///</summary>
		///<param name="index">Number of element required.
		///</param>
		///<returns>The element.
		///</returns>
		private EdiElement2 GetOrCreateElement(int index)
		{
			ElementList list = CurrentGroup();
			EdiCompositeNode composite = (EdiCompositeNode) this.schema;
			int count = list.Count();
			EdiElement2 element = null;
			int i;
			// A slot can exist and still hold null. It is then replaced in place. Past the end,
			// filler elements are added up to index, so list positions keep matching schema
			// positions.
			if (index < count)
			{
				element = list.GetItem(index);
			}
			if (element == null)
			{
				element = new EdiElement2();
				InitializeElement(element, composite, index);
				if (index < count)
				{
					list.SetItem(element, index);
				}
				else
				{
					for (i = count; i < index; i++)
					{
						EdiElement2 filler = new EdiElement2();
						InitializeElement(filler, composite, i);
						list.Add(filler);
					}
					list.Add(element);
				}
				// The element is read back from the list, so the caller always gets the stored
				// instance.
				element = list.GetItem(index);
			}
			return element;
		}

		///<summary>
		///Number of elements the schema allows.
		///</summary>
		private int GetMaxComponents()
		{
			int l;
			if (schema == null)
			{
				// With no schema the only limit is this large cap, so index checks only reject
				// negative values.
				l = 999999999;
			}
			else
			{
				// The cast assumes a composite schema. SetValueAt and SetSubValue on a simple
				// field that has a schema will throw InvalidCastException.
				l = ((EdiCompositeNode) schema).m();
			}
			return l;
		}

		///<summary>
		///Initializes an element.
		///</summary>
		///<param name="element">Element to initialize.
		///</param>
		///<param name="composite">Complex schema descriptor.
		///</param>
		///<param name="index">Element index.
		///</param>
		private void InitializeElement(EdiElement2 element, EdiCompositeNode composite, int index)
		{
			if (composite != null)
			{
				element.Initialize(composite.c(index));
			}
		}

		///<summary>
		///Validates the elements of the current repeat.
		///</summary>
		///<param name="segment">Segment to report errors for.
		///</param>
		///<param name="index">Index of this field in the segment.
		///</param>
		///<param name="errors">List of error messages.
		///</param>
		private void ValidateComponents(EdiSegmentData segment, int index, ErrorSink errors)
		{
			// SyncElements runs first, so a repeat that only has a label gets an element that can
			// be validated.
			SyncElements();

			if (!(errors == null))
			{
				if (AllowsEmpty())
				{
					// An optional field whose repeat is empty, or whose first element is clear, is
					// skipped. Its required components are not reported.
					if (GetOccurrenceCount() <= 0 || GetOccurrence(0).Clear())
					{
						return;
					}
				}

				for (int t = 0; t < GetOccurrenceCount(); t++)
				{
					GetOccurrence(t).Validate(segment, t + 1, errors);
				}

				if (schema != null)
				{
					EdiCompositeNode composite = (EdiCompositeNode) schema;

					// Only the first missing position is checked. With m() = 4 and 2 elements,
					// only c(2) is tested for being required.
					if (composite.m() > GetOccurrenceCount())
					{
						EdiNode missing = composite.c(GetOccurrenceCount());

						if (!missing.l())
						{
							String message = "Component " + missing.h() + " is required, but it's missing.";
							AddError(errors, 13, message, segment, "1", index, minOccurs, maxOccurs);
						}
					}
				}
			}
		}

		///<summary>
		///Adds an error for a segment to the error list.
		///</summary>
		///<param name="errors">Error list.
		///</param>
		///<param name="code">Error number.
		///</param>
		///<param name="message">Error message.
		///</param>
		///<param name="segment">Segment the error belongs to.
		///</param>
		///<param name="level">Error level.
		///</param>
		///<param name="index">Item index.
		///</param>
		///<param name="min">Minimum occurs.
		///</param>
		///<param name="max">Maximum occurs.
		///</param>
		private void AddError(ErrorSink errors, int code, String message, EdiSegmentData segment, String level, int index, int min, 
			int max)
		{
			errors.U(code, message, segment.l(), segment.w(), "000", "8", level, index,
				min, max);
		}

		///<summary>
		///Returns the elements of the current repeat, adding one for a plain label.
		///</summary>
		private ElementList GetElementsForValidation()
		{
			ElementList list = null;
			
			try
			{
				list = CurrentGroup();
			}
			catch (Exception)
			{
			}

			// A repeat with no elements but a label gets one element named by the label. That
			// element is added to the stored list, so the change remains after validation.
			if (!(list == null || list.Count() > 0 || EdiStringUtil.Q(CurrentLabel())))
			{
				EdiElement2 element = new EdiElement2();
				element.SetName(CurrentLabel());
				list.Add(element);
			}

			ElementList r = list;
			return r;
		}

		///<summary>
		///Resynchronizes the element lists with the labels of all repeats.
		///</summary>
		private void SyncElements()
		{
			if (!IsComposite())
			{
				return;
			}

			EdiCompositeNode composite = (EdiCompositeNode) GetSchema();
			EdiNode rootSchema = composite.c(0);
			int count = labels.Count;
			for (int repeat = 0; repeat < count; repeat++)
			{
                // ADD EMPTY LIST AS NEEDED
				while(groups.Count <= repeat) 
				{
					groups.Add(new ElementList());
				}

				ElementList layer0 = (ElementList) groups[repeat];
				// The element added for a bare label gets the first component's schema, c(0).
				if (!(layer0.Count() > 0 || EdiStringUtil.Q(labels[repeat])))
                {
                // ADD MISSING ELEMENT
                    EdiElement2 added = new EdiElement2();
                    added.SetName(labels[repeat]);
                    added.SetSchema(rootSchema);
				    layer0.Add(added);
                }
			}
		}
		
		///<summary>
		///Copy this object.
		///</summary>
		///<returns>A copy of this object.
		///</returns>
		public override Object Clone()
		{
			// The new FieldCursor holds one empty repeat and label; they are replaced by copies of
			// every repeat of this object.
			FieldCursor copy = new FieldCursor();
			copy.schema = schema;
			copy.value = value;
			copy.defaultValue = defaultValue;
			copy.minOccurs = minOccurs;
			copy.maxOccurs = maxOccurs;
			// This is called before the occurrences are added, so copied elements do not get the
			// prefer-default flag from it.
			copy.SetPreferDefault(preferDefault);
			copy.groups.Clear();
			copy.labels.Clear();
			for (int repeat = 0; repeat < repeatCount; repeat++)
			{
				ElementList source = (ElementList) groups[repeat];
				ElementList layer = new ElementList();
				for (int i = 0; i < source.Count(); i++)
				{
					// Each element is copied, so a change through either field does not show in the other.
					EdiElement2 element = source.GetItem(i);
					layer.Add(element == null ? null : (EdiElement2) element.Clone());
				}
				copy.groups.Add(layer);
				copy.labels.Add(labels[repeat]);
			}
			copy.repeatCount = repeatCount;
			copy.currentRepeat = currentRepeat;
			Object result = copy;
			return result;
		}
	}
}
