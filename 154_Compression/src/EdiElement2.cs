/*
 * Models one EDI element as a tree: a simple element keeps its text in name, and a composite keeps
 * child EdiElement2 components in the inherited ElementList. An optional EdiNode schema supplies
 * default values, the optional flag and per-position child schemas. SetSchema, AddCopy and
 * GetOrCreateComponent push those child schemas down to the components. WriteTo serializes the
 * tree with delimiters, and Validate walks it and reports problems to an ErrorSink.
 */
using System.Text;
using System.Net.Mail;
using System.Runtime.CompilerServices;


#pragma warning disable RCS1036

namespace Compression
{
	internal sealed class EdiElement2 : ElementList
	{
		private string name;

		private string rawValue;

		private string alternateValue;

		private EdiNode schema;

		private bool repeating;

		private int position;

		public EdiElement2()
		{
			name = "";
			schema = null;
			repeating = false;
			position = 0;
			alternateValue = "";
			rawValue = "";
		}

		public void Initialize(EdiNode node)
		{
			InitializeWithName(node, "");
		}

		public void InitializeWithName(EdiNode node, string value)
		{
			schema = node;
			name = ((value == null) ? "" : value);
			position = 0;
			// base.Clear empties the child list, whereas the Clear declared in this class only
			// tests whether name is empty.
			base.Clear();
			if (schema != null)
			{
				rawValue = schema.h();
				alternateValue = schema.v();
			}
			else
			{
				rawValue = "";
				alternateValue = "";
			}
		}

		public string GetValue()
		{
			// An empty alternateValue falls back to rawValue even when repeating is set.
			string result = ((repeating && alternateValue.Length > 0) ? alternateValue : rawValue);
			return result;
		}

		public string GetDisplayValue()
		{
			string result;
			if (repeating && GetSchema() != null)
			{
				result = GetSchema().h();
			}
			else if (!ArrayUtilities.iV(rawValue))
			{
				result = rawValue;
			}
			else
			{
				result = alternateValue;
			}
			return result;
		}

		public void SetRawValue(string value)
		{
			rawValue = value;
		}

		public void SetRepeating(bool value)
		{
			repeating = value;
			// The flag is pushed to each current child; children added later keep their own flag.
			for (int i = 0; i < Count(); i++)
			{
				GetItem(i).SetRepeating(repeating);
			}
		}

		public string GetName()
		{
			string result = name;
			return result;
		}

		public void SetName(string value)
		{
			name = value;
			if (name == null)
			{
				name = "";
			}
		}

		public string GetComponentValue(int index)
		{
			string result;
			if (index >= Count())
			{
				// Only the upper bound is checked here; a negative index reaches the List indexer,
				// which throws ArgumentOutOfRangeException.
				throw EdiStringUtil.u(GetValue(), index);
			}
			// A component keeps its text in its name field, so this reads GetName and not
			// GetValue.
			result = GetItem(index).GetName();
			return result;
		}

		public void SetComponentValue(int index, string value)
		{
			// Without a schema the upper bound is 999999999; with one it is the composite's m(),
			// so the schema must then be an EdiCompositeNode or the cast in GetMaxComponents
			// throws.
			if (index < 0 || index >= GetMaxComponents())
			{
				throw EdiStringUtil.u(GetValue(), index);
			}
			GetOrCreateComponent(index).SetName(value);
		}

		public EdiNode GetSchema()
		{
			EdiNode result = schema;
			return result;
		}

		public void SetSchema(EdiNode node)
		{
			schema = node;
			if (schema != null)
			{
				rawValue = schema.h();
				alternateValue = schema.v();
				// Child schemas are pushed down only for composites, child i receiving
				// composite.c(i); the children keep the text already held in name.
				if (schema.B())
				{
					EdiCompositeNode composite = (EdiCompositeNode)(object)schema;
					for (int i = 0; i < Count(); i++)
					{
						GetItem(i).SetSchema(composite.c(i));
					}
				}
			}
		}

		public bool IsComposite()
		{
			bool result;
			if (schema != null)
			{
				result = schema.B();
			}
			else
			{
				// Without a schema, an element counts as composite once it has any children.
				result = Count() > 0;
			}
			return result;
		}

		public EdiElement2 GetChild(int index)
		{
			EdiElement2 result;
			if (Count() <= index)
			{
				result = null;
			}
			else
			{
				result = GetItem(index);
			}
			return result;
		}

		public int GetCount()
		{
			int result = Count();
			return result;
		}

		public int FindLastNonEmpty()
		{
			int count = Count();
			// Trailing components are dropped only while each is empty and either this element or
			// that component is optional; with optional components "A", "", "" the result is 1.
			while (count > 0)
			{
				EdiElement2 component = GetItem(count - 1);
				if (!component.Clear() || (!IsOptional() && !component.IsOptional()))
				{
					break;
				}
				count--;
			}
			int result = count;
			return result;
		}

		public bool IsOptional()
		{
			// A missing schema makes the element optional.
			bool result = schema == null || schema.l();
			return result;
		}

		/// <summary>
		/// This hides ElementList.Clear: through an EdiElement2 reference it only reports whether
		/// name is empty and removes nothing.
		/// </summary>
		public new bool Clear()
		{
			bool result = name == null || name.Length == 0;
			return result;
		}

		public void AddCopy(EdiElement2 element)
		{
			int count = Count();
			// A child without its own schema takes composite.c(count), the schema for the position
			// it is about to fill. A simple schema here means the document holds a composite where
			// none is expected, which throws PgpException 1099. The given instance itself is
			// stored and not copied.
			if (element.GetSchema() == null && schema != null)
			{
				if (schema.B())
				{
					EdiCompositeNode composite = (EdiCompositeNode)(object)schema;
					element.SetSchema(composite.c(count));
				}
				else
				{
					string message = "Schema says component " + GetValue() + " is simple, but document contains composites.";
					throw new PgpException(1099, message);
				}
			}
			Add(element);
		}

		public void WriteTo(IEdiCompositeElement delimiters, bool writeAll, StringBuilder output)
		{
			if (!IsComposite())
			{
				// An empty optional simple element writes nothing, so only the surrounding
				// delimiters remain.
				if (!IsOptional() || !Clear())
				{
					IEdiSyntax.G((EdiField)(object)schema, GetName(), delimiters, output);
				}
				return;
			}
			// Unless writeAll is set, trailing empty components are omitted; delimiters.a() is
			// appended between written children but not after the last one.
			int count = (writeAll ? GetCount() : FindLastNonEmpty());
			for (int i = 0; i < count; i++)
			{
				GetItem(i).WriteTo(delimiters, writeAll, output);
				if (i < count - 1)
				{
					output.Append(delimiters.a());
				}
			}
		}

		public void Validate(EdiSegmentData segment, int elementPosition, ErrorSink errors)
		{
			if (IsComposite())
			{
				ValidateComponents(segment, elementPosition, errors);
			}
			else
			{
				EdiSegmentData.s(segment, errors, (EdiField)(object)schema, GetName(), elementPosition, 0);
			}
		}

		public override object Clone()
		{
			EdiElement2 copy = new EdiElement2();
			copy.schema = schema;
			copy.rawValue = rawValue;
			copy.alternateValue = alternateValue;
			// Repeating is set before any children are added, so it reaches none of them. Copied
			// children keep their own flag and, because AddCopy stores them as they are, are
			// shared with this element. Names are copied only for simple elements.
			copy.SetRepeating(repeating);
			if (IsComposite())
			{
				for (int i = 0; i < Count(); i++)
				{
					copy.AddCopy(GetItem(i));
				}
			}
			else
			{
				copy.name = name;
			}
			object result = copy;
			return result;
		}

		private EdiElement2 GetOrCreateComponent(int index)
		{
			EdiCompositeNode composite = (EdiCompositeNode)(object)schema;
			int count = Count();
			EdiElement2 component = null;
			if (index < count)
			{
				component = GetItem(index);
			}
			// The component is null here when the index is past the end or the slot holds null.
			// For index 3 with one existing child, fillers are added at positions 1 and 2 before
			// the new component at 3, each initialized from its composite position.
			if (component == null)
			{
				component = new EdiElement2();
				InitializeComponent(component, composite, index);
				if (index < count)
				{
					SetItem(component, index);
				}
				else
				{
					for (int i = count; i < index; i++)
					{
						EdiElement2 filler = new EdiElement2();
						InitializeComponent(filler, composite, i);
						Add(filler);
					}
					Add(component);
				}
				component = GetItem(index);
			}
			EdiElement2 result = component;
			return result;
		}

		private int GetMaxComponents()
		{
			int result;
			if (schema == null)
			{
				// With no schema, any index up to 999999999 is accepted.
				result = 999999999;
			}
			else
			{
				result = ((EdiCompositeNode)(object)schema).m();
			}
			return result;
		}

		private void InitializeComponent(EdiElement2 component, EdiCompositeNode composite, int index)
		{
			if (composite != null)
			{
				component.Initialize(composite.c(index));
			}
		}

		private void ReportError(ErrorSink errors, int errorCode, string message, EdiSegmentData segment, string elementErrorCode, int elementPosition, int componentPosition, int repetition)
		{
			// For component errors the loop id and the segment error code are always "000" and
			// "8".
			errors.ReportSegmentError(errorCode, message, segment.l(), segment.w(), "000", "8", elementErrorCode, elementPosition, componentPosition, repetition);
		}

		private void ValidateComponents(EdiSegmentData segment, int elementPosition, ErrorSink errors)
		{
			if (errors == null)
			{
				return;
			}
			EdiElement2 component = null;
			// An optional composite with no components, or with an empty first component, is
			// treated as absent and is not validated further.
			if (IsOptional())
			{
				if (Count() <= 0)
				{
					return;
				}
				component = GetItem(0);
				if (component.Clear())
				{
					return;
				}
			}
			for (int i = 0; i < Count(); i++)
			{
				component = GetItem(i);
				// Component positions passed down are 1-based.
				component.Validate(segment, i + 1, errors);
			}
			if (schema != null)
			{
				EdiCompositeNode composite = (EdiCompositeNode)(object)schema;
				// Only the first position past the last present component is checked: with m() of
				// 4 and two components, only c(2) can trigger error 13.
				if (composite.m() > Count())
				{
					EdiNode missing = composite.c(Count());
					if (!missing.l())
					{
						string text = "Sub component " + missing.h() + " is required, but it's missing.";
						ReportError(errors, 13, text, segment, "1", elementPosition, segment.gw(elementPosition), segment.gX(elementPosition));
					}
				}
			}
		}
	}
}
