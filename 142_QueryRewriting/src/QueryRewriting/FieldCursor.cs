using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace QueryRewriting
{
	/// <summary>
	/// Data element field holding repetitions with their component values.
	/// </summary>
	internal sealed class FieldCursor: FieldBase
	{
		private EdiComponent		schema;
		private int			position;
		private int			repeatCount;
		private int			currentIndex;
		private int			minOccurs;
		private int			maxOccurs;
		private bool		preferAlternate;
		private string		name="";
		private string		tag="";
		private IList<string>	values = new List<string>();
		private ObjectList			groups = new ObjectList();

		// Constructors
		public FieldCursor()
		{
			schema=null;
			position=0;
			// A new field always starts with one empty repetition, so CurrentIndex 0 is valid
			// without any setup.
			repeatCount=1;
			currentIndex=0;
			EdiCompositeElement group=new EdiCompositeElement();
			groups.Add(group);
			values.Add("");
			preferAlternate=false;
		}
		public FieldCursor(int minCount, int maxCount)
			: this()
		{
			minOccurs=minCount;
			maxOccurs=maxCount;
		}

		/// <summary>
		/// Reinitializes the field using specified element definition.
		/// </summary>
		public void Attach(EdiComponent component)
		{
			Initialize(component,"");
		}

		/// <summary>
		/// Reinitializes the field using specified element definition and field data.
		/// </summary>
		public void Initialize(EdiComponent component,string data)
		{
			// Discards all repetitions and leaves a single repetition holding data, with a new
			// empty component group.
			position=0;
			repeatCount=1;
			currentIndex=0;
			schema=component;
			EdiCompositeElement group;
			if(schema!=null)
			{
				name=schema.P();
				tag=schema.O();
			}
			else
			{
				name="";
				tag="";
			}
			group=new EdiCompositeElement();
			values.Clear();
			groups.Clear();
			groups.Add(group);
			values.Add(data);
		}

		/// <summary>
		/// Returns the element name.
		/// </summary>
		/// <returns>Element name.</returns>
		public string GetPreferredValue()
		{
			// The tag is used only when the alternate view is on and the tag is not empty.
			// Otherwise the name is returned.
			string result=(preferAlternate&&(tag.Length>0))?tag:name;return result;
		}

		/// <summary>
		/// Returns local definition view name
		/// </summary>
		public string GetValue()
		{
			string result;
			// When the alternate view is on, the schema's name is preferred. Otherwise the stored
			// name is used, falling back to the tag.
			if(preferAlternate && (GetSchema()!=null)) result=GetSchema().P();
			else if(StringHelper2.LL(name)==false) result=name;
			else result=tag;
			return result;
		}

		/// <summary>
		/// Sets new name for the element.
		/// </summary>
		public void SetPrimaryValue(string value)
		{
			name=value;
		}

		/// <summary>
		/// Returns the type tag.
		/// </summary>
		/// <returns>Type tag.</returns>
		public string GetAlternateValue()
		{
			string result=tag;return result;
		}

		/// <summary>
		/// Returns the component group of the current repetition.
		/// </summary>
		/// <returns>Current component group.</returns>
		public EdiCompositeElement CurrentGroup()
		{
			EdiCompositeElement group=(EdiCompositeElement)groups[CurrentIndex()];return group;
		}

		/// <summary>
		/// Sets alternative visibility (local definition or not)
		/// </summary>
		/// <param name="alternate">True for local definition.
		/// False (default) to set schema-definition view</param>
		public void SetPreferAlternate(bool alternate)
		{
			preferAlternate=alternate;
			// Pushes the view choice into every element of every repetition, so elements added
			// later are not covered.
			for(int i=0;i<groups.Count;i++)
			{
				EdiCompositeElement group=(EdiCompositeElement)groups[i];
				for(int j=0;j<group.P();j++)
					group.D(j).g(preferAlternate);
			}
		}

		/// <summary>
		/// Returns the field data for the current repetition.
		/// </summary>
		/// <returns>Field data.</returns>
		public string CurrentValue()
		{
			string result=values[CurrentIndex()];return result;
		}

		/// <summary>
		/// Sets new data for the repetition.
		/// </summary>
		public void SetCurrentValue(string value)
		{
			// A null value is stored as an empty string, so the values list never holds null
			// through this path.
			if(value==null)
				value="";
			values[CurrentIndex()]=value;
		}

		/// <summary>
		/// Returns the first character of the current repetition of the field.
		/// </summary>
		/// <returns>First character of the field.</returns>
		public char CurrentChar()
		{
			string value=CurrentValue();
			char result;
			if(value!=null && (value.Length>0))
				result=value[0];
			else
				result='\0';
			return result;
		}

		/// <summary>
		/// Returns the integer value of the field.
		/// </summary>
		/// <returns>Integer value of the field.</returns>
		public int CurrentInt()
		{
			int result=EdiHelper.T(CurrentValue());return result;
		}

		/// <summary>
		/// Returns the field value for the current repetition.
		/// </summary>
		/// <returns>Field value.</returns>
		public string CurrentText()
		{
			string result=CurrentValue();return result;
		}

		/// <summary>
		/// Returns the value of the specified simple element.
		/// </summary>
		/// <returns>Requested element value.</returns>
		/// <exception cref="ArgumentException">Exception is thrown if invalid 
		/// element index is specified.</exception>
		public string GetValueAt(int index)
		{
			string result;
			if(index<0 || index>=GetElementCount())
				throw EdiHelper.uE(GetPreferredValue(),index);
			result=GetElement(index).w();
			return result;
		}

		/// <summary>
		/// Sets new data for the specified simple element.
		/// </summary>
		/// <exception cref="ArgumentException">Exception is thrown if invalid 
		/// element index is specified.</exception>
		public void SetValueAt(int index,string value)
		{
			// Writes are bounded by the definition's component count, while reads are bounded only
			// by the elements present.
			if(index<0 || index>=GetMaxElements())
				throw EdiHelper.uE(GetPreferredValue(),index);
			GetOrCreateElement(index).U(value);
		}

		/// <summary>
		/// Sets new data for a component of the specified simple element.
		/// </summary>
		/// <exception cref="ArgumentException">Exception is thrown if invalid 
		/// element index is specified.</exception>
		public void SetElementValue(int index,int component,string value)
		{
			if(index<0 || index>=GetMaxElements())
				throw EdiHelper.uE(GetPreferredValue(),index);
			GetOrCreateElement(index).y(component,value);
		}

		/// <summary>
		/// Returns the used data element view.
		/// </summary>
		/// <returns>Element view.</returns>
		public EdiComponent GetSchema()
		{
			EdiComponent result=schema;return result;
		}

		/// <summary>
		/// Sets new element view.
		/// </summary>
		public void SetSchema(EdiComponent component)
		{
			schema=component;
            ICompositeField composite;
            int count, index;
            EdiCompositeElement group;
            int element;
			if(schema!=null)
			{
				name=schema.P();
				tag=schema.O();
				if(schema.X())
				{
					composite=(ICompositeField)schema;
					count=values.Count;
					// Rebinds every element in every repetition to the component definition at the
					// same position.
					for(index=0;index<count;index++)
					{
						group=(EdiCompositeElement)groups[index];
						for(element=0;element<group.P();element++)
							group.D(element).v(composite.L(element));
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 if the element is not repeated, otherwise number of repetitions.
		/// </summary>
		/// <returns>0 or actual number of repeated elements.</returns>
		public int ExtraRepeats()
		{
			int result=(repeatCount>1)?repeatCount:0;return result;
		}

		/// <summary>
		/// Resolves the number of repetitions up to the last one holding data.
		/// </summary>
		/// <returns>Number of used repetitions.</returns>
		public int ResetRepeatIndex()
		{
			// Walks back from the last repetition and stops at the first one that holds data, so 3
			// repetitions with data only in the first give 1, and none with data give 0. The
			// caller's position is restored afterwards.
			int count=repeatCount;
			int saved=CurrentIndex();
            while (count>0)
            {
                SetCurrentIndex(count - 1);
                // A composite repetition counts as used when it keeps at least one element after
                // trailing empties are dropped; a simple one counts when its value is not empty.
                if ((IsComposite()&&TrimTrailingEmpty()>0)||(!IsComposite()&&!IsEmptyValue())) break;
                count--;
            }
			SetCurrentIndex(saved);
			int result=count;return result;
		}

        /// <summary>
        /// Returns current repetition index.
        /// </summary>
        /// <returns>Current repetition index.</returns>
        public int CurrentIndex()
        {
            int result = currentIndex;return result;
        }

        /// <summary>
        /// Sets current repetition index.
        /// </summary>
        /// <param name="index">New repetition index.</param>
        /// <exception cref="InteropException">If invalid index specified.</exception>
        public void SetCurrentIndex(int index)
        {
            // The valid range is 0 to repeatCount-1. Changing the repetition also resets position
            // to 0.
            if (index<0 || index>=repeatCount)
                throw new InteropException(1022, "Invalid repeat index value.");
            currentIndex=index;
            position=0;
        }


		/// <summary>
		/// Checks if the element is a composite one.
		/// </summary>
		/// <returns>True if composite element.
		/// False in case of simple element.</returns>
		public bool IsComposite()
		{
			bool result;
			if(schema!=null)
				result=schema.X();
			else
				result=(GetElementCount()>0);
			return result;
		}

		/// <summary>
		/// Returns requested simple element or null, if not found.
		/// </summary>
		/// <returns>Simple element unless not found. Otherwise null.</returns>
		public EdiElementDef GetElement(int index)
		{
			EdiCompositeElement group=CurrentGroup();
			EdiElementDef result;
			if(group.P()<=index)
				result=null;
			else
				result=group.D(index);
			return result;
		}

		/// <summary>
		/// Returns the number of simple elements current repetition contains.
		/// </summary>
		/// <returns>Number of simple elements in the current repetition.</returns>
		public int GetElementCount()
		{
			int result=CurrentGroup().P();return result;
		}

		/// <summary>
		/// Returns element count when trailing empty elements are ignored.
		/// </summary>
		/// <returns>Number of non-empty elements.</returns>
		public int TrimTrailingEmpty()
		{
			int count=GetElementCount();
			while(count>0)
			{
				EdiElementDef element=GetElement(count-1);
                // An element counts as non-empty only if it holds data and, when the field is
                // constrained, also satisfies X() on that element.
                if (element.F() && (IsUnconstrained() || element.X())) break;
				count--;
			}
			int result=count;return result;

		}

		/// <summary>
		/// Checks if the element has no definition or its definition allows it.
		/// </summary>
		/// <returns>True if there is no definition or the definition allows it.
		/// Otherwise False.</returns>
		public bool IsUnconstrained()
		{
			bool result=(schema==null || schema.L())?true:false;return result;
		}

		/// <summary>
		/// Checks if the field is empty.
		/// </summary>
		/// <returns>Returns True if the field has no data.</returns>
		public bool IsEmptyValue()
		{
			bool result=EdiHelper.F(CurrentValue());return result;
		}

		/// <summary>
		/// Checks whether a simple element matching the specified value exists.
		/// </summary>
		/// <param name="value">Value to look for.</param>
		/// <returns>Result for the first matching element, or False if none matches.</returns>
		public override bool HasMatchingValue(string value)
		{
            int index;
            for (index = 0; index < GetElementCount();index++)
            {
                EdiElementDef element = GetElement(index);
                // The result comes from the first element that matches: true when it is empty (F()
                // is false), false otherwise. Later matches are not checked.
                if (EdiHelper.m(value, element.e()))
                    return element.F() ? false : true;
            }
            return false;
		}

		/// <summary>
		/// Returns minimum occurs count.
		/// </summary>
		public int GetMinOccurs()
		{
			int result=minOccurs;return result;
		}

		/// <summary>
		/// Returns maximum occurs count.
		/// </summary>
		public int GetMaxOccurs()
		{
			int result=maxOccurs;return result;
		}

		/// <summary>
		/// Inserts new repetition.
		/// </summary>
		public void AddRepetition()
		{
			EdiCompositeElement group=new EdiCompositeElement();
			groups.Add(group);
			values.Add("");
			repeatCount++;
			currentIndex=repeatCount-1;
		}

		/// <summary>
		/// Removes a repetition.
		/// </summary>
		public void RemoveRepetition()
		{
			// Drops the last repetition and moves the current index back by one only when it
			// pointed at the dropped repetition. A single repetition is kept.
			if(repeatCount>1)
			{
				groups.Jd(groups.Count-1);
				values.RemoveAt(values.Count-1);
				repeatCount--;
				if(currentIndex>=repeatCount)
					currentIndex=repeatCount-1;
			}
		}

		/// <summary>
		/// Adds a simple element with a current data repetition.
		/// </summary>
		public void AddElement(EdiElementDef element)
		{
			EdiCompositeElement group=CurrentGroup();
			int count=group.P();
            // Elements that arrive without a definition take the composite definition at the next
            // free position. A simple schema cannot hold components, so adding one to it throws
            // error 1099.
            if (element.g() == null && schema != null) 
            { 
                if (schema.X()) element.v(((ICompositeField)schema).L(count));
                else throw new InteropException(1099, "Schema says element " + GetPreferredValue() + " is simple, but document contains composites.");
            }
            group.y(element);
		}

        /// <summary>
        /// Writes the field data of the current repetition.
        /// </summary>
        /// <param name="delimiters">Delimiters.</param>
        /// <param name="includeEmpty">True to write trailing empty elements too.</param>
        /// <param name="target">Target buffer.</param>
        public void Write(EdiDelimiters delimiters, bool includeEmpty, StringBuilder target)
        {
            int count, index;
            if (IsComposite())
            {
                // Unless includeEmpty is set, trailing empty components are left out. For example,
                // A, B, empty, empty is written as A and B with one component separator between
                // them. A separator goes only between components, never after the last one.
                count = includeEmpty ? GetElementCount() : TrimTrailingEmpty();
                for (index = 0; index < count; index++)
                {
                    GetElement(index).D(delimiters, includeEmpty, target);
                    if (index < count - 1) target.Append(delimiters.i());
                }
            }
            else
            {
                // When the field is constrained by its definition, it is written even if empty.
                // Otherwise only a non-empty value is written.
                if (!IsUnconstrained() || !IsEmptyValue()) DocumentFormatter.Q((EdiRepeatable)schema, CurrentValue(), delimiters, target);
            }
        }

        /// <summary>
        /// Validates all repetitions of the field against its definition.
        /// </summary>
        /// <param name="document">Source document.</param>
        /// <param name="segmentIndex">Position of the segment in the document.</param>
        /// <param name="handler">Handler receiving validation errors.</param>
        public void Validate(DocumentWriter document, int segmentIndex, ErrorHandler handler)
        {
            string message;
            int index;
            if (schema == null || handler == null) return;
            // Occurrences beyond the schema's limit are reported once for the whole field, before
            // each repetition is checked.
            if (repeatCount > schema.j())
            {
                message = "Field " + GetPreferredValue() + " has " + repeatCount + " repetitions, but schema only allows " + schema.j() + ".";
                handler.r(32, message, document.A(), document.R(), "000", "8", "12", segmentIndex, document.Q(segmentIndex), document.tg(segmentIndex));
            }
            for (index = 0; index < repeatCount; index++)
            {
                SetCurrentIndex(index);
                if (IsComposite()) ValidateComponents(document, segmentIndex, handler);
                else DocumentWriter.m(document, handler, (EdiRepeatable)schema, CurrentValue(), segmentIndex, 0);
            }
            // Validation moves through every repetition, so the current index is left at the first
            // repetition afterwards rather than where it was before.
            SetCurrentIndex(0);
        }


		/// <summary>
		/// Validates all repetitions of the field against the specified definition.
		/// </summary>
		public void ValidateRepeats(EdiComponent component,int segmentIndex,DocumentWriter document,ErrorHandler handler)
		{
			if(component==null || handler==null) return;
			if(repeatCount>component.j())
			{
				string message="Field "+GetPreferredValue()+" has "+repeatCount+" repetitions, but schema only allows "+component.j()+".";
				handler.r(32,message,document.A(),document.R(),"000","8","12",segmentIndex,document.Q(segmentIndex),document.tg(segmentIndex));
			}
			for(int index=0;index<repeatCount;index++)
			{
				SetCurrentIndex(index);
				if(component.X()==true)
					DocumentWriter.T(document,handler,(ICompositeField)component,segmentIndex,GetAckGroup());
				else
					DocumentWriter.m(document,handler,(EdiRepeatable)component,CurrentValue(),segmentIndex,0);
			}
			// Leaves the current index at the first repetition, as Validate does.
			SetCurrentIndex(0);
		}

		/// <summary>
		/// Validates the components of every repetition using the composite definition.
		/// </summary>
		/// <param name="start">Character index to start at.</param>
		/// <param name="data">Source data.</param>
		/// <param name="offset">Position passed to the definition.</param>
		/// <param name="handler">Handler receiving validation errors.</param>
		public void ValidateComposite(int start,string data,int offset,ErrorHandler handler)
		{
			if(schema==null||handler==null||IsComposite()==false) return;
			ICompositeField composite=(ICompositeField)schema;
			for(int index=0;index<repeatCount;index++)
			{
				SetCurrentIndex(index);
				composite.y(this,start,data,offset,minOccurs,maxOccurs,handler);
			}
			// Leaves the current index at the first repetition, as Validate does.
			SetCurrentIndex(0);
		}

		/// <summary>
		/// Returns the simple element at the specified position, creating it if needed.
		/// </summary>
		/// <param name="index">Index of the simple element.</param>
		/// <returns>Simple element</returns>
		private EdiElementDef GetOrCreateElement(int index)
		{
			// The cast assumes the schema, when present, is a composite definition. With no
			// schema, elements are created without a definition.
			EdiCompositeElement group=CurrentGroup();
			ICompositeField composite=(ICompositeField)schema;
			int count=group.P();
			EdiElementDef element=null;
            int i;
            EdiElementDef filler;
			if(index<count)
				element=group.D(index);
			// Reached when the index is past the end or that slot holds null. Writing to index 3
			// of a 1-element group first adds fillers at 1 and 2, each bound to its own component
			// definition, so positions stay aligned with the definition.
			if(element==null) // expand element space to contain specified index
			{
				element=new EdiElementDef();
				ApplyDefinition(element,composite,index);
				if(index<count)
					group.y(element,index);
				else
				{
					if(index>=count)
						for(i=count;i<index;i++)
						{
							filler=new EdiElementDef();ApplyDefinition(filler,composite,i);group.y(filler);
						}
					group.y(element);
				}
				// Reads the element back from the group, so the caller receives the stored
				// instance.
				element=group.D(index);
			}
			return element;
		}

		/// <summary>
		/// Returns the possible number of simple elements.
		/// </summary>
		/// <returns>Number of elements the definition allows, or 999999999 if there is no definition.</returns>
		private int GetMaxElements()
		{
			int result;
			if(schema==null)
				result=999999999;
			else
				result=((ICompositeField)schema).S();
			return result;
		}

		/// <summary>
		/// Assigns the component definition to a simple element.
		/// </summary>
		/// <param name="element">Element to initialize.</param>
		/// <param name="composite">Composite definition.</param>
		/// <param name="index">Component index.</param>
		private void ApplyDefinition(EdiElementDef element,ICompositeField composite,int index)
		{
			if(composite!=null)
				element.K(composite.L(index));
		}

		/// <summary>
		/// Validates the components of the current repetition.
		/// </summary>
		/// <param name="document">Source document.</param>
		/// <param name="segmentIndex">Position of the segment in the document.</param>
		/// <param name="handler">Handler receiving validation errors.</param>
		private void ValidateComponents(DocumentWriter document,int segmentIndex,ErrorHandler handler)
		{
			int index;
			ICompositeField composite;
			EdiComponent missing;
			string message;
			// A repetition that holds only a plain value is turned into a first component before
			// checking, so single-value data in a composite field is validated as its first
			// component.
			ExpandGroups();
			if(handler!=null)
			{
				EdiElementDef element;
				// Components are checked only when the field is constrained or its first
				// component is not empty. An empty, unconstrained field skips these checks.
				if(!this.IsUnconstrained()||(GetElementCount()>0 && GetElement(0).F()))
				{
					for(index=0;index<GetElementCount();index++)
					{
						element=GetElement(index);
						// Component positions are reported starting at 1.
						element.Q(document,index+1,handler);
					}
					if(schema!=null)
					{
						composite=(ICompositeField)schema;
						// Only the first component past the data is checked. Further missing
						// required components in that repetition go unreported.
						if(composite.S()>GetElementCount())
						{
							missing=composite.L(GetElementCount());
							if(missing.L()==false)
							{
								message="Component "+missing.P()+" is required, but it's missing.";
								LogError(handler,13,message,document,"1",segmentIndex,minOccurs,maxOccurs);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports an error to the handler.
		/// </summary>
		/// <param name="handler">Target handler.</param>
		/// <param name="severity">Severity level.</param>
		/// <param name="message">Error message to log.</param>
		/// <param name="document">Source document.</param>
		/// <param name="code">Error code.</param>
		/// <param name="segmentIndex">Position of the segment in the document.</param>
		/// <param name="minCount">Minimum occurs count.</param>
		/// <param name="maxCount">Maximum occurs count.</param>
		private void LogError(ErrorHandler handler,int severity,string message,DocumentWriter document,string code,int segmentIndex,int minCount,int maxCount)
		{
			handler.r(severity,message,document.A(),document.R(),"000","8",code,segmentIndex,minCount,maxCount);
		}

		// Returns the current group, filled with the simple value when it holds no elements
		private EdiCompositeElement GetAckGroup()
		{
			EdiCompositeElement group = null;
			// If the current repetition cannot be resolved, the method returns null instead of
			// throwing.
			try
			{ group = CurrentGroup(); }
			catch(Exception) { }
			// A simple value with no components is wrapped as a single element, so composite
			// validation can see it. This changes the stored group.
			if(group!=null && (group.P()<=0) && !EdiHelper.F(CurrentValue()))
			{
				EdiElementDef element=new EdiElementDef();
				element.U(CurrentValue());
				group.y(element);
			}
			return group;
		}

		/// <summary>
		/// Ensures a component group exists for every repetition
		/// and stores simple values as elements.
		/// </summary>
		private void ExpandGroups()
		{
			ICompositeField composite;
			EdiComponent first;
            int index;
            EdiCompositeElement group;
			if(IsComposite()==false) return;
			composite=(ICompositeField)GetSchema();
			first=composite.L(0);
			int count=values.Count;
			for(index=0;index<count;index++)
			{
                while (groups.Count <= index) groups.Add(new EdiCompositeElement());
				group=(EdiCompositeElement)groups[index];
				// Wraps a value only for repetitions whose group is empty. Groups that already
				// have elements are left unchanged.
				if(group.P()<=0 && EdiHelper.F(values[index])==false)
				{
					EdiElementDef element=new EdiElementDef();
					element.U(values[index]);
					element.v(first);
					group.y(element);
				}
			}
		}

		/// <summary>
		/// Returns a clone of the object.
		/// </summary>
		/// <returns>Clone of the element.</returns>
		public override object Clone()
		{
			FieldCursor copy = new FieldCursor();
			copy.schema=schema;
			copy.name=name;
			copy.tag=tag;
			copy.minOccurs=minOccurs;
			copy.maxOccurs=maxOccurs;
			// Called before any data is copied, so it affects only the copy's initial empty group,
			// not the elements added after it.
			copy.SetPreferAlternate(preferAlternate);
			// Every repetition is copied, each with its value and copies of its elements.
			copy.groups.Clear();
			copy.values.Clear();
			for(int r=0;r<repeatCount;r++)
			{
				EdiCompositeElement source=(EdiCompositeElement)groups[r];
				EdiCompositeElement group=new EdiCompositeElement();
				for(int i=0;i<source.P();i++)
				{
					EdiElementDef element=source.D(i);
					group.y(element==null ? null : (EdiElementDef)element.Clone());
				}
				copy.groups.Add(group);
				copy.values.Add(values[r]);
			}
			copy.repeatCount=repeatCount;
			copy.currentIndex=currentIndex;
			object result=copy;return result;
		}
	}
}
