using System;
using System.Collections.Generic;

namespace Archiving
{
	/// <summary>
	/// This class represents one field, or a segment in an EDI transaction.
	/// </summary>
	internal sealed class FieldCursor : CursorBase
	{
		private SchemaElement schema;

		private int activeIndex;

		private int repeatCount;

		private int repeatIndex;

		private int filePosition;

		private int groupPosition;

		private bool preferAlternate;

		private string primaryText = "";

		private string alternateText = "";

		/// <summary>
		/// Contains the content of each repetition of this field.
		/// </summary>
		private IList<string> values = new List<string>();

		/// <summary>
		/// Contains the sub fields of each repetition of this field.
		/// </summary>
		private ObjectList repeats = new ObjectList();

		/// <summary>
		/// Initializes a new instance of the FieldCursor class.
		/// </summary>
		public FieldCursor()
		{
			this.schema = (null);
			this.activeIndex = 0;
			// Every field starts with exactly one empty repetition; the value list and the sub
			// field lists are kept the same length from here on.
			this.repeatCount = 1;
			this.repeatIndex = 0;
			ItemList items = new ItemList();
			this.repeats.Add(items);
			this.values.Add("");
			this.preferAlternate = false;
		}

		/// <summary>
		/// Initializes a new instance of the FieldCursor class with the given positions.
		/// </summary>
		/// <param name="filePosition">Specifies the position in the file.</param>
		/// <param name="groupPosition">Specifies the position in the segment group.</param>
		public FieldCursor(int filePosition, int groupPosition)
			: this()
		{
			this.filePosition = filePosition;
			this.groupPosition = groupPosition;
		}

		/// <summary>
		/// Sets the schema corresponding to this field.
		/// </summary>
		public void Reset(SchemaElement element)
		{
			this.ResetWithSchema(element, "");
		}

		/// <summary>
		/// Sets the schema corresponding to this field, using this overload also sets the content of the first repetition.
		/// </summary>
		public void ResetWithSchema(SchemaElement element, string value)
		{
			this.activeIndex = 0;
			this.repeatCount = 1;
			this.repeatIndex = 0;
			this.schema = (element);
			bool flag = this.schema != null;
			if (flag)
			{
				this.primaryText = this.schema.K();
				this.alternateText = this.schema.D();
			}
			else
			{
				this.primaryText = "";
				this.alternateText = "";
			}
			ItemList items = new ItemList();
			// Both lists are cleared and refilled with a single repetition, so any earlier
			// repetitions and sub fields are dropped.
			this.values.Clear();
			this.repeats.Clear();
			this.repeats.Add(items);
			this.values.Add(value);
		}

		/// <summary>
		/// Gets the alternate text when it is preferred and present, otherwise the primary text.
		/// </summary>
		public string GetEffectiveText()
		{
			// The alternate text is used only when it is preferred and not empty.
			string text = this.preferAlternate && this.alternateText.Length > 0 ? this.alternateText : this.primaryText;
			return text;
		}

		/// <summary>
		/// Gets the text of the schema of this segment, falling back to the stored texts.
		/// </summary>
		public string GetResolvedText()
		{
			// The schema text is used only when the alternate text is preferred and a schema is
			// set; otherwise the primary text is returned, falling back to the alternate text
			// depending on the primary text's check.
			bool flag = !this.preferAlternate || this.GetSchemaElement() == null;
			string result;
			if (flag)
			{
				flag = ByteConverter.wM(this.primaryText);
				if (flag)
				{
					result = this.alternateText;
				}
				else
				{
					result = this.primaryText;
				}
			}
			else
			{
				result = this.GetSchemaElement().K();
			}
			return result;
		}

		/// <summary>
		/// Sets the primary text.
		/// </summary>
		public void SetPrimaryText(string text)
		{
			this.primaryText = text;
		}

		/// <summary>
		/// Gets the alternate text.
		/// </summary>
		public string GetAlternateText()
		{
			string text = this.alternateText;
			return text;
		}

		/// <summary>
		/// Gets the list of sub fields of the current repetition.
		/// </summary>
		public ItemList GetCurrentItems()
		{
			ItemList items = (ItemList)this.repeats[this.GetRepeatIndex()];
			return items;
		}

		/// <summary>
		/// Sets the flag that determines if the alternate text should be used, and passes it on to all sub fields.
		/// </summary>
		public void SetPreferAlternate(bool value)
		{
			this.preferAlternate = value;
			for (int i = 0; i < this.repeats.Count; i++)
			{
				ItemList items = (ItemList)this.repeats[i];
				for (int j = 0; j < items.q(); j++)
				{
					// The flag is pushed to the sub fields of every repetition, not only the
					// current one.
					items.y(j).dSu(this.preferAlternate);
				}
			}
		}

		/// <summary>
		/// Gets the content of the current repetition of this field.
		/// </summary>
		public string GetCurrentValue()
		{
			string text = this.values[this.GetRepeatIndex()];
			return text;
		}

		/// <summary>
		/// Sets the content of the current repetition of this field.
		/// </summary>
		public void SetCurrentValue(string value)
		{
			// Null is stored as an empty string so later reads of the value never see null.
			bool flag = value == null;
			if (flag)
			{
				value = "";
			}
			this.values[this.GetRepeatIndex()] = value;
		}

		/// <summary>
		/// Gets the first character of the value of the current repetition of this field.
		/// </summary>
		public char GetFirstChar()
		{
			string text = this.GetCurrentValue();
			char result;
			bool flag = text != null && text.Length > 0;
			if (flag)
			{
				result = text[0];
			}
			else
			{
				result = '\0';
			}
			return result;
		}

		/// <summary>
		/// Gets the numerical representation of the contents of the current repetition of this field.
		/// </summary>
		public int GetCurrentNumber()
		{
			int num = EdiUtility.dBY(this.GetCurrentValue());
			return num;
		}

		/// <summary>
		/// Gets the literal content of this field.
		/// </summary>
		public string GetCurrentText()
		{
			string text = this.GetCurrentValue();
			return text;
		}

		/// <summary>
		/// Gets the value of the sub field at the given position of the current repetition.
		/// </summary>
		/// <param name="index">Zero based index of the sub field.</param>
		/// <returns>Value of the sub field with the specified index.</returns>
		public string GetValueAt(int index)
		{
			// Reading only accepts existing sub fields of the current repetition, so an index past
			// the present count throws even when the schema allows it.
			bool flag = index < 0 || index >= this.GetItemCount();
			if (flag)
			{
				throw EdiUtility.ux(this.GetEffectiveText(), index);
			}
			string text = this.GetItem(index).j();
			return text;
		}

		/// <summary>
		/// Sets the content of the sub field specified, creating it if necessary.
		/// </summary>
		public void SetValueAt(int index, string value)
		{
			// Setting checks against the schema maximum rather than the present count, because
			// missing sub fields are created on demand; without a schema the limit is 999999999.
			bool flag = index < 0 || index >= this.GetMaxItemCount();
			if (flag)
			{
				throw EdiUtility.ux(this.GetEffectiveText(), index);
			}
			Item item = this.GetOrCreateItem(index);
			item.dSC(value);
		}

		/// <summary>
		/// Sets the content of a part of the sub field specified, creating the sub field if necessary.
		/// </summary>
		public void SetItemValue(int index, int subIndex, string value)
		{
			bool flag = index < 0 || index >= this.GetMaxItemCount();
			if (flag)
			{
				throw EdiUtility.ux(this.GetEffectiveText(), index);
			}
			Item item = this.GetOrCreateItem(index);
			item.H(subIndex, value);
		}

		/// <summary>
		/// Gets the schema of this segment or field.
		/// </summary>
		public SchemaElement GetSchemaElement()
		{
			SchemaElement element = this.schema;
			return element;
		}

		/// <summary>
		/// Sets the schema of this segment or field and assigns the component schemas to the existing sub fields.
		/// </summary>
		public void BindSchema(SchemaElement element)
		{
			this.schema = element;
			bool flag = this.schema != null;
			if (flag)
			{
				this.primaryText = this.schema.K();
				this.alternateText = this.schema.D();
				flag = this.schema.n();
				if (flag)
				{
					ComplexSchemaElement complex = (ComplexSchemaElement)this.schema;
					// Uses the number of stored values as the repetition count, so the value list
					// and the sub field lists must stay the same length.
					int count = this.values.Count;
					for (int i = 0; i < count; i++)
					{
						ItemList items = (ItemList)this.repeats[i];
						for (int j = 0; j < items.q(); j++)
						{
							// Component schemas are assigned by position, so sub field j always
							// receives component j of the schema.
							items.y(j).dSx(complex.V(j));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the number of repetitions in this field when there is more than one, otherwise 0.
		/// </summary>
		public int GetExtraRepeats()
		{
			// A single repetition is reported as 0, so callers can tell a repeated field from a
			// plain one.
			int result = (this.repeatCount > 1) ? this.repeatCount : 0;
			return result;
		}

		/// <summary>
		/// Calculates and returns the number of repetitions without the trailing empty ones.
		/// </summary>
		public int FindLastRepeat()
		{
			// Walks backwards from the last repetition, temporarily moving the current repetition
			// so the per-repetition checks can be reused; the caller's repetition is restored at
			// the end, so this has no lasting effect on the cursor except that the active sub
			// field is reset to 0.
			int i = this.repeatCount;
			int num = this.GetRepeatIndex();
			while (i > 0)
			{
				this.SetRepeatIndex(i - 1);
				// A repetition counts as trailing empty when, for complex content, it has no
				// populated sub fields, or, for simple content, its value is empty. The loop stops
				// at the first repetition that is not empty. Example: with 4 repetitions where
				// only the second holds data, the result is 2.
				if (!((!this.HasComplexContent() || this.GetPopulatedCount() <= 0) && (this.HasComplexContent() || this.IsCurrentEmpty())))
				{
					break;
				}
				i--;
			}
			// SetRepeatIndex also resets activeIndex to 0, so the active sub field is not
			// preserved across this call.
			this.SetRepeatIndex(num);
			int result = i;
			return result;
		}

		/// <summary>
		/// Gets the position of the current repetition of this field.
		/// </summary>
		public int GetRepeatIndex()
		{
			int num = this.repeatIndex;
			return num;
		}

		/// <summary>
		/// Sets the position of the current repetition of this field and resets the active sub field.
		/// </summary>
		public void SetRepeatIndex(int index)
		{
			bool flag = index < 0 || index >= this.repeatCount;
			if (flag)
			{
				throw new EdiException(1022, "Invalid repeat index value.");
			}
			this.repeatIndex = index;
			this.activeIndex = 0;
		}

		/// <summary>
		/// Indicates whether this field consists of sub fields.
		/// </summary>
		public bool HasComplexContent()
		{
			bool result;
			bool flag = this.schema == null;
			if (flag)
			{
				// Without a schema, a field counts as complex as soon as its current repetition
				// holds any sub field.
				result = this.GetItemCount() > 0;
			}
			else
			{
				result = this.schema.n();
			}
			return result;
		}

		/// <summary>
		/// Gets a sub field based on the index position in the current repetition, or null if there is none.
		/// </summary>
		public Item GetItem(int index)
		{
			ItemList items = this.GetCurrentItems();
			Item result;
			bool flag = items.q() <= index;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = items.y(index);
			}
			return result;
		}

		/// <summary>
		/// Gets the number of sub fields in the current repetition.
		/// </summary>
		public int GetItemCount()
		{
			int num = this.GetCurrentItems().q();
			return num;
		}

		/// <summary>
		/// Gets the number of sub fields without the trailing empty ones.
		/// </summary>
		public int GetPopulatedCount()
		{
			int i = this.GetItemCount();
			while (i > 0)
			{
				Item item = this.GetItem(i - 1);
				// A trailing sub field is dropped when it is empty and either the field allows it
				// to be left out or the sub field itself passes its own check.
				if (!item.b() || !this.CanRepeat() && !item.f())
				{
					break;
				}
				i--;
			}
			int result = i;
			return result;
		}

		/// <summary>
		/// Returns true when there is no schema or the schema allows it.
		/// </summary>
		public bool CanRepeat()
		{
			bool result = this.schema == null || this.schema.M();
			return result;
		}

		/// <summary>
		/// Indicates whether the content of the current repetition is empty.
		/// </summary>
		public bool IsCurrentEmpty()
		{
			bool result = EdiUtility.dBJ(this.GetCurrentValue());
			return result;
		}

		/// <summary>
		/// Gets the name of the kind of this field.
		/// </summary>
		public string GetKindName()
		{
			string text = EdiUtility.dBo(this.GetKind());
			return text;
		}

		/// <summary>
		/// Gets the kind of this field: 0 without a schema, 9 for fields with sub fields, otherwise the kind given by the simple schema.
		/// </summary>
		public int GetKind()
		{
			int result;
			bool flag = this.schema == null;
			if (flag)
			{
				result = 0;
			}
			else
			{
				flag = this.HasComplexContent();
				if (flag)
				{
					result = 9;
				}
				else
				{
					result = ((SimpleSchemaElement)this.schema).w();
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the index of the active sub field.
		/// </summary>
		public int GetActiveIndex()
		{
			int num = this.activeIndex;
			return num;
		}

		/// <summary>
		/// Sets the index of the active sub field.
		/// </summary>
		public void SetActiveIndex(int index)
		{
			bool flag = index < 0 || index >= this.GetItemCount();
			if (flag)
			{
				// The error reports the previous active index, not the rejected one.
				throw EdiUtility.ux(this.primaryText, this.activeIndex);
			}
			this.activeIndex = index;
		}

		/// <summary>
		/// Gets the value of the active sub field, or an empty string for simple fields.
		/// </summary>
		public string GetActiveValue()
		{
			string result;
			bool flag = this.HasComplexContent();
			if (flag)
			{
				result = this.GetItem(this.activeIndex).q();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Gets the name of the kind of the active sub field.
		/// </summary>
		public string GetActiveNumberText()
		{
			int num = 0;
			bool flag = this.HasComplexContent();
			if (flag)
			{
				num = this.GetItem(this.activeIndex).L();
			}
			string text = EdiUtility.dBo(num);
			return text;
		}

		/// <summary>
		/// Gets the literal content of the active sub field, or the content of the field if it is simple.
		/// </summary>
		public string GetActiveText()
		{
			string result;
			bool flag = this.HasComplexContent();
			if (flag)
			{
				result = this.GetItem(this.activeIndex).j();
			}
			else
			{
				result = this.GetCurrentValue();
			}
			return result;
		}

		/// <summary>
		/// Gets the name of the schema of the active sub field.
		/// </summary>
		public string GetActiveSchemaName()
		{
			SchemaElement element = this.GetActiveSchema();
			string result;
			bool flag = element != null;
			if (flag)
			{
				result = element.G();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Gets the kind of the schema of the active sub field.
		/// </summary>
		public string GetActiveSchemaKind()
		{
			SchemaElement element = this.GetActiveSchema();
			string result;
			bool flag = element != null;
			if (flag)
			{
				result = element.f();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Gets the kind of the schema of this field.
		/// </summary>
		public string GetSchemaKind()
		{
			string result;
			bool flag = this.schema != null;
			if (flag)
			{
				result = this.schema.f();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Gets the name of the schema of this field.
		/// </summary>
		public string GetSchemaName()
		{
			string result;
			bool flag = this.schema != null;
			if (flag)
			{
				result = this.schema.G();
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Finds the first sub field matching the given value and returns whether it is not empty.
		/// </summary>
		public override bool MatchesValue(string value)
		{
			for (int i = 0; i < this.GetItemCount(); i++)
			{
				Item item = this.GetItem(i);
				bool flag = !EdiUtility.ul(value, item.w());
				if (!flag)
				{
					return !item.b();
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the position in the file given at construction.
		/// </summary>
		public int MinOccurs()
		{
			int num = this.filePosition;
			return num;
		}

		/// <summary>
		/// Gets the position in the segment group given at construction.
		/// </summary>
		public int MaxOccurs()
		{
			int result = this.groupPosition;
			return result;
		}

		/// <summary>
		/// Adds a new repetition to the list of repetitions and makes it the current one.
		/// </summary>
		public void AddRepeat()
		{
			ItemList items = new ItemList();
			this.repeats.Add(items);
			this.values.Add("");
			// The new repetition becomes current: repeatIndex is set to the last repetition.
			this.repeatCount++;
			this.repeatIndex = this.repeatCount - 1;
		}

		/// <summary>
		/// Removes the last repetition from the list of repetitions, unless it is the only one.
		/// </summary>
		public void RemoveRepeat()
		{
			// Removing moves the current repetition back only when it pointed at the removed one;
			// the only repetition is kept.
			bool flag = this.repeatCount <= 1;
			if (!flag)
			{
				this.repeats.RemoveItemAt(this.repeats.Count - 1);
				this.values.RemoveAt(this.values.Count - 1);
				this.repeatCount--;
				if (this.repeatIndex >= this.repeatCount)
					this.repeatIndex = this.repeatCount - 1;
			}
		}

		/// <summary>
		/// Adds the specified sub field at the end of the sub fields of the current repetition.
		/// </summary>
		public void AddItem(Item item)
		{
			ItemList items = this.GetCurrentItems();
			int num = items.q();
			// A sub field that already carries a schema, or a field without a schema, is added as
			// is; otherwise the sub field receives the component schema for its position, which
			// requires the field's schema to be complex.
			bool flag = item.K() != null || this.schema == null;
			if (!flag)
			{
				flag = this.schema.n();
				if (!flag)
				{
					string text = "Schema says element " + this.GetEffectiveText() + " is simple, but document contains composites.";
					throw new EdiException(1099, text);
				}
				// The position is the count before adding, so the new sub field gets the schema of
				// the slot it is about to take.
				item.dSx(((ComplexSchemaElement)this.schema).V(num));
			}
			items.r(item);
		}

		/// <summary>
		/// Writes the content of the current repetition into the string builder, separating the sub fields with a delimiter.
		/// </summary>
		/// <param name="options">The write options that supply the delimiter.</param>
		/// <param name="includeEmpty">Indicates that trailing empty sub fields are written too.</param>
		/// <param name="builder">The string builder object that receives the content.</param>
		public void AppendTo(WriteOptions options, bool includeEmpty, System.Text.StringBuilder builder)
		{
			int num, num2;
			bool flag = !this.HasComplexContent();
			if (flag)
			{
				// An empty value in a field whose schema allows it to be left out writes nothing
				// at all.
				flag = this.CanRepeat() && this.IsCurrentEmpty();
				if (!flag)
				{
					EdiValidator.r((SimpleSchemaElement)this.schema, this.GetCurrentValue(), options, builder);
				}
			}
			else
			{
				// Unless includeEmpty is set, trailing empty sub fields are left out so no run of
				// trailing delimiters is written.
				num = (includeEmpty ? this.GetItemCount() : this.GetPopulatedCount());
				for (num2 = 0; num2 < num; num2++)
				{
					this.GetItem(num2).TF(options, includeEmpty, builder);
					// The delimiter goes only between sub fields, never after the last one.
					// Example: three sub fields give two delimiters.
					flag = num2 >= num - 1;
					if (!flag)
					{
						builder.Append(options.dkR());
					}
				}
			}
		}

		/// <summary>
		/// Validates every repetition of this field against its schema and reports the errors found.
		/// </summary>
		public void Validate(EdiSegment segment, int position, ValidationSink sink)
		{
			bool flag = this.schema != null && sink != null;
			if (flag)
			{
				// Exceeding the allowed repetitions is reported once, but every repetition is
				// still validated afterwards.
				flag = this.repeatCount > this.schema.P();
				if (flag)
				{
					string text = string.Concat(new object[]
					{
						"Field ",
						this.GetEffectiveText(),
						" has ",
						this.repeatCount,
						" repetitions, but schema only allows ",
						this.schema.P(),
						"."
					});
					sink.T(32, text, segment.dkg(), segment.dkT(), "000", "8", "12", position, segment.ae(position), segment.an(position));
				}
				// Each repetition is made current in turn, so the current repetition and active
				// sub field are left at 0 when this returns, whatever they were before.
				for (int i = 0; i < this.repeatCount; i++)
				{
					this.SetRepeatIndex(i);
					flag = this.HasComplexContent();
					if (flag)
					{
						this.ValidateItems(segment, position, sink);
					}
					else
					{
						EdiSegment.dg(segment, sink, (SimpleSchemaElement)this.schema, this.GetCurrentValue(), position, 0);
					}
				}
				this.SetRepeatIndex(0);
			}
		}

		/// <summary>
		/// Validates every repetition of this field against the given schema and reports the errors found.
		/// </summary>
		public void ValidateRepeats(SchemaElement element, int position, EdiSegment segment, ValidationSink sink)
		{
			bool flag = element != null && sink != null;
			if (flag)
			{
				flag = this.repeatCount > element.P();
				if (flag)
				{
					string text = string.Concat(new object[]
					{
						"Field ",
						this.GetEffectiveText(),
						" has ",
						this.repeatCount,
						" repetitions, but schema only allows ",
						element.P(),
						"."
					});
					sink.T(32, text, segment.dkg(), segment.dkT(), "000", "8", "12", position, segment.ae(position), segment.an(position));
				}
				for (int i = 0; i < this.repeatCount; i++)
				{
					this.SetRepeatIndex(i);
					flag = element.n();
					if (flag)
					{
						EdiSegment.iT(segment, sink, (ComplexSchemaElement)element, position, this.GetItemsForValidation());
					}
					else
					{
						EdiSegment.dg(segment, sink, (SimpleSchemaElement)element, this.GetCurrentValue(), position, 0);
					}
				}
				this.SetRepeatIndex(0);
			}
		}

		/// <summary>
		/// Passes every repetition of a field with sub fields to its schema together with the given values and the positions of this field.
		/// </summary>
		public void Serialize(int kind, string value, int position, ValidationSink sink)
		{
			// Only fields with sub fields are passed on; a simple field, a missing schema or a
			// missing sink makes this do nothing.
			bool flag = this.schema != null && sink != null && this.HasComplexContent();
			if (flag)
			{
				ComplexSchemaElement complex = (ComplexSchemaElement)this.schema;
				for (int i = 0; i < this.repeatCount; i++)
				{
					this.SetRepeatIndex(i);
					complex.P(this, kind, value, position, this.filePosition, this.groupPosition, sink);
				}
				this.SetRepeatIndex(0);
			}
		}

		/// <summary>
		/// Returns the sub field at the specified place, creating it if necessary.
		/// </summary>
		private Item GetOrCreateItem(int index)
		{
			ItemList items = this.GetCurrentItems();
			ComplexSchemaElement complex = (ComplexSchemaElement)this.schema;
			int num = items.q();
			Item item = null;
			bool flag = index < num;
			if (flag)
			{
				item = items.y(index);
			}
			flag = item == null;
			if (flag)
			{
				item = new Item();
				this.ApplyItemSchema(item, complex, index);
				flag = index >= num;
				if (!flag)
				{
					items.I(item, index);
				}
				else
				{
					flag = index < num;
					if (!flag)
					{
						// Gaps before the requested index are filled with empty sub fields, each
						// given the component schema of its own position, so positions in the list
						// always match schema positions. Example: with 2 existing sub fields and
						// index 5, fillers are added at 2, 3 and 4, then the new sub field at 5.
						for (int i = num; i < index; i++)
						{
							Item filler = new Item();
							this.ApplyItemSchema(filler, complex, i);
							items.r(filler);
						}
						items.r(item);
					}
				}
				// Reads back from the list rather than returning the local item, so the caller
				// always gets the instance actually stored at that position.
				item = items.y(index);
			}
			Item result = item;
			return result;
		}

		/// <summary>
		/// Gets the schema of the active sub field.
		/// </summary>
		/// <returns>The schema of the active sub field, or null for simple fields.</returns>
		private SchemaElement GetActiveSchema()
		{
			SchemaElement result;
			bool flag = this.HasComplexContent();
			if (flag)
			{
				result = this.GetItem(this.activeIndex).K();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Gets the maximum number of sub fields in this field.
		/// </summary>
		private int GetMaxItemCount()
		{
			int result;
			bool flag = this.schema == null;
			if (flag)
			{
				result = 999999999;
			}
			else
			{
				result = ((ComplexSchemaElement)this.schema).O();
			}
			return result;
		}

		/// <summary>
		/// Assigns the component schema at the specified place to the sub field, if a schema is given.
		/// </summary>
		private void ApplyItemSchema(Item item, ComplexSchemaElement complex, int index)
		{
			bool flag = complex != null;
			if (flag)
			{
				item.dSQ(complex.V(index));
			}
		}

		/// <summary>
		/// Validates the sub fields of the current repetition and reports a missing required component.
		/// </summary>
		private void ValidateItems(EdiSegment segment, int position, ValidationSink sink)
		{
			// Must run before the checks below, so that values stored as plain text are seen as
			// sub fields.
			this.EnsureItemsFromValues();
			if (sink == null)
			{
				return;
			}
			Item item = null;
			bool flag = this.CanRepeat();
			if (flag)
			{
				// For a field whose schema allows it to be left out, an absent or empty first sub
				// field means the whole repetition is skipped and nothing is reported.
				if (this.GetItemCount() <= 0)
				{
					return;
				}
				item = this.GetItem(0);
				if (item.b())
				{
					return;
				}
			}
			for (int i = 0; i < this.GetItemCount(); i++)
			{
				item = this.GetItem(i);
				// Sub field positions are reported one based, so the first sub field is position
				// 1.
				item.To(segment, i + 1, sink);
			}
			flag = this.schema != null;
			if (flag)
			{
				ComplexSchemaElement complex = (ComplexSchemaElement)this.schema;
				// Only the first missing component is checked: the one right after the last
				// present sub field. Example: with 5 components in the schema and 2 sub fields
				// present, only component index 2 is tested for being required.
				flag = complex.O() > this.GetItemCount();
				if (flag)
				{
					SchemaElement element = complex.V(this.GetItemCount());
					if (!element.M())
					{
						string text = "Component " + element.K() + " is required, but it's missing.";
						this.ReportError(sink, 13, text, segment, "1", position, this.filePosition, this.groupPosition);
					}
				}
			}
		}

		/// <summary>
		/// Reports an error with the given info and the position details of the segment.
		/// </summary>
		private void ReportError(ValidationSink sink, int code, string message, EdiSegment segment, string level, int position, int filePosition, int groupPosition)
		{
			sink.T(code, message, segment.dkg(), segment.dkT(), "000", "8", level, position, filePosition, groupPosition);
		}

		/// <summary>
		/// Gets the sub fields of the current repetition; a non empty simple value is added as a single sub field when there are none.
		/// </summary>
		private ItemList GetItemsForValidation()
		{
			ItemList result = null;
			try
			{
				result = this.GetCurrentItems();
			}
			catch (Exception)
			{
			}
			// A simple value is only promoted to a single sub field when the repetition has no sub
			// fields yet and the value is not empty; otherwise the existing list is returned
			// unchanged, or null when reading it failed.
			bool flag = result == null || result.q() > 0 || EdiUtility.dBJ(this.GetCurrentValue());
			if (!flag)
			{
				Item item = new Item();
				item.dSC(this.GetCurrentValue());
				// This adds the item to the live list of the current repetition, so the promoted
				// sub field stays after validation.
				result.r(item);
			}
			return result;
		}

		/// <summary>
		/// For fields with sub fields, turns each non empty repetition value without sub fields into a first sub field.
		/// </summary>
		private void EnsureItemsFromValues()
		{
			bool flag = this.HasComplexContent();
			if (flag)
			{
				ComplexSchemaElement complex = (ComplexSchemaElement)this.GetSchemaElement();
				SchemaElement element = complex.V(0);
				int count = this.values.Count;
				for (int i = 0; i < count; i++)
				{
					// Pads the repetition list so that every stored value has a matching sub field
					// list before it is indexed.
					while (this.repeats.Count <= i)
					{
						this.repeats.Add(new ItemList());
					}
					ItemList items = (ItemList)this.repeats[i];
					// Only repetitions with no sub fields and a non empty value are converted; the
					// value becomes sub field 0 with the schema of component 0.
					flag = (items.q() > 0 || EdiUtility.dBJ(this.values[i]));
					if (!flag)
					{
						Item item = new Item();
						item.dSC(this.values[i]);
						item.dSx(element);
						items.r(item);
					}
				}
			}
		}

		/// <summary>
		/// Returns a copy of this field with every repetition and copies of its sub fields, but the schema is shared.
		/// </summary>
		public override object Clone()
		{
			FieldCursor copy = new FieldCursor();
			copy.schema = (this.schema);
			copy.primaryText = (this.primaryText);
			copy.alternateText = (this.alternateText);
			copy.filePosition = (this.filePosition);
			copy.groupPosition = (this.groupPosition);
			// Called before any sub fields are added to the copy, so the flag is set on the copy
			// but not pushed to the sub fields added afterwards.
			copy.SetPreferAlternate(this.preferAlternate);
			object result;
			// Every repetition is copied, each with its content and copies of its sub fields.
			copy.repeats.Clear();
			copy.values.Clear();
			for (int r = 0; r < this.repeatCount; r++)
			{
				ItemList source = (ItemList)this.repeats[r];
				ItemList items = new ItemList();
				for (int i = 0; i < source.q(); i++)
				{
					Item item = source.y(i);
					items.r((item == null) ? null : (Item)item.Clone());
				}
				copy.repeats.Add(items);
				copy.values.Add(this.values[r]);
			}
			copy.repeatCount = this.repeatCount;
			copy.repeatIndex = this.repeatIndex;
			result = copy;
			return result;
		}
	}
}
