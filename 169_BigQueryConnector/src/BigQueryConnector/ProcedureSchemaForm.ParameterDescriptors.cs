/*
 * Turns a selected procedure's parameters into something a WinForms PropertyGrid can edit, and
 * holds the form's selection state and its progress window. Each ParameterItem keeps one
 * parameter's metadata and current value. ParameterPropertyDescriptor wraps one item so the grid
 * reads and writes that value directly. ParameterCollection implements ICustomTypeDescriptor, so
 * the grid sees the whole list as a single object with one property per item. Parameters with a
 * value list carry a ValueListAttribute, which ValueListConverter reads to offer a fixed
 * drop-down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace BigQueryConnector
{
	internal partial class ProcedureSchemaForm
	{
		// The procedures offered for selection and the one currently selected
		private List<ProcedureInfo> procs;
		/// <summary>
		/// Set by _LoadSelectedProcedureIntoUI from the combo box and null until a procedure is
		/// chosen; btnCreate_Click refuses to run while it is null.
		/// </summary>
		private ProcedureInfo selectedProcedure;

		/// <summary>
		/// Created once per form and reused for every Create click, so handlers attached through
		/// AddResultReady stay attached across runs.
		/// </summary>
		private ProgressForm progressForm;

		/// <summary>
		/// Rebuilt from scratch on every procedure selection and handed to the property grid as its
		/// selected object.
		/// </summary>
		private ParameterCollection pgDescriptor;

		public ProcedureSchemaForm() : base()
		{
			this.InitializeComponent();
			this.progressForm = new ProgressForm();
			this.procs = new List<ProcedureInfo>();
			this.selectedProcedure = null;
		}

		/// <summary>
		/// Handlers go to the progress window, which calls them on its worker thread with its lock
		/// object as sender, so any UI work inside them needs Invoke.
		/// </summary>
		public void AddResultReady(EventHandler<ExecutionRequest> handler)
		{
			this.progressForm.AddResultReady(handler);
		}

		public void RemoveResultReady(EventHandler<ExecutionRequest> handler)
		{
			this.progressForm.RemoveResultReady(handler);
		}

		#region Nested Classes

		// A single procedure parameter as edited in the property grid
		private sealed class ParameterItem
		{
			private string name;
			private string caption;
			private string description;
			private string valueList;

			public string GetName()
			{
				string result = this.name;
				return result;
			}

			// Required parameters are marked with an asterisk
			public string GetDisplayName()
			{
				// The caption wins over the name when it is not empty. Example: name "limit",
				// empty caption and required true give "limit *". FindAndSelectName later searches
				// the grid for this same text.
				string label = string.IsNullOrEmpty(this.caption) ? this.name : this.caption;
				return this.required ? label + " *" : label;
			}

			public string GetDescription()
			{
				return this.description;
			}

			public Type GetValueType()
			{
				return this.valueType;
			}

			public string GetValueList()
			{
				return this.valueList;
			}

			public object GetDefaultValue()
			{
				return this.defaultValue;
			}

			public object GetValue2()
			{
				// The first read with no value copies the default in, so once the grid has shown a
				// parameter its value equals the default rather than null. SetValue2(null)
				// followed by a read restores the default again.
				if (this.value == null && this.defaultValue != null)
				{
					this.value = this.defaultValue;
				}
				return this.value;
			}

			public void SetValue2(object value)
			{
				this.value = value;
			}

			public bool IsRequired()
			{
				return this.required;
			}

			public bool IsReadOnly2()
			{
				return this.readOnly;
			}

			/// <summary>
			/// Returns the live list, not a copy. The form adds the grid attributes to it before
			/// the item goes into the collection, and the descriptor takes them as an array when
			/// GetProperties runs.
			/// </summary>
			public List<Attribute> GetAttributes()
			{
				return this.attributes;
			}

			/// <summary>
			/// Only the initial values of readOnly and attributes matter, because the constructor
			/// assigns every other field.
			/// </summary>
			private Type valueType = typeof(string);
			private object defaultValue = null;
			private object value = null;
			private bool required = false;
			private bool readOnly = false;
			private List<Attribute> attributes = new List<Attribute>();

			public ParameterItem(string name, string caption, string description, Type valueType,
				string valueList, object defaultValue, bool required)
			{
				if (string.IsNullOrEmpty(name))
				{
					// The name has to be non-empty because it is the descriptor name in the grid
					// and the key of the value dictionary built when Create is clicked.
					throw ExceptionFactory2.r("procedure", "Parameter name is empty.", new object[0]);
				}

				this.name = name;
				this.caption = caption;
				this.description = description;
				this.valueType = valueType;
				this.valueList = valueList;
				this.defaultValue = defaultValue;
				this.required = required;
			}
		}

		// Exposes a ParameterItem as a property of the grid
		private sealed class ParameterPropertyDescriptor : PropertyDescriptor
		{
			private ParameterItem item;

			/// <summary>
			/// The descriptor name is the raw parameter name; the label the grid shows comes from
			/// DisplayName instead.
			/// </summary>
			public ParameterPropertyDescriptor(ParameterItem item, Attribute[] attributes)
				: base(item.GetName(), attributes)
			{
				this.item = item;
			}

			public override string DisplayName
			{
				get
				{
					return string.IsNullOrEmpty(item.GetDisplayName()) ? base.DisplayName : item.GetDisplayName();
				}
			}

			public override string Description
			{
				get
				{
					return string.IsNullOrEmpty(item.GetDescription()) ? base.Description : item.GetDescription();
				}
			}

			public override Type ComponentType
			{
				// GetValue and SetValue ignore the component argument and work on the stored item,
				// so this type does not have to match the collection object the grid actually
				// passes in.
				get { return item.GetType(); }
			}

			public override bool IsReadOnly
			{
				get { return item.IsReadOnly2(); }
			}

			public override Type PropertyType
			{
				get { return item.GetValueType(); }
			}

			public override bool CanResetValue(object component)
			{
				// A null value cannot be reset; otherwise a reset is offered only when the value
				// differs from the default. Example: a bool with default false that is currently
				// true returns true, and ResetValue writes false back. Because GetValue2 fills in
				// the default first, a parameter that has a default never reaches the null branch.
				object value = GetValue(component);
				if (value == null)
				{
					return false;
				}
				return !value.Equals(item.GetDefaultValue());
			}

			public override object GetValue(object component)
			{
				return item.GetValue2();
			}

			public override void ResetValue(object component)
			{
				item.SetValue2(item.GetDefaultValue());
			}

			public override void SetValue(object component, object value)
			{
				item.SetValue2(value);
			}

			public override bool ShouldSerializeValue(object component)
			{
				object value = GetValue(component);
				// With no default nothing counts as changed. With a default, only values that
				// differ from it count, and the grid uses this to mark modified values.
				if (item.GetDefaultValue() == null || value == null)
				{
					return false;
				}
				return !value.Equals(item.GetDefaultValue());
			}
		}

		// The parameters of a procedure, described to the PropertyGrid as properties of one object
		private sealed class ParameterCollection : CollectionBase, ICustomTypeDescriptor
		{
			/// <summary>
			/// Snapshot of List taken by index() on the first GetProperties call and never
			/// refreshed, so every parameter must be added before the collection is given to the
			/// grid.
			/// </summary>
			private List<ParameterItem> contents;

			private void index()
			{
				if (contents == null)
				{
					contents = new List<ParameterItem>();

					for (int c = 0; c < List.Count; c++)
					{
						ParameterItem obj = (ParameterItem) this.List[c];
						contents.Add(obj);
					}
				}
			}

			public void AddParameter(ParameterItem p)
			{
				this.List.Add(p);
			}

			public ParameterItem this[int n]
			{
				get
				{
					var obj = (ParameterItem) this.List[n];
					return obj;
				}
			}

			public int GetCount()
			{
				int count = this.List.Count;
				return count;
			}

			public List<ParameterItem> ToList()
			{
				// Returns null rather than an empty list when there are no parameters;
				// btnCreate_Click substitutes an empty list in that case.
				List<ParameterItem> L = null;
				if (this.List != null && this.List.Count > 0)
				{
					L = new List<ParameterItem>();
					int n = 0;
					while (n < this.List.Count)
					{
						ParameterItem p = (ParameterItem) this.List[n];
						L.Add(p);
						n++;
					}
				}

				return L;
			}

			AttributeCollection ICustomTypeDescriptor.GetAttributes()
			{
				AttributeCollection result = TypeDescriptor.GetAttributes(this, true);
				return result;
			}

			String ICustomTypeDescriptor.GetClassName()
			{
				String result = TypeDescriptor.GetClassName(this, true);
				return result;
			}

			String ICustomTypeDescriptor.GetComponentName()
			{
				String result = TypeDescriptor.GetComponentName(this, true);
				return result;
			}

			TypeConverter ICustomTypeDescriptor.GetConverter()
			{
				TypeConverter result = TypeDescriptor.GetConverter(this, true);
				return result;
			}

			EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
			{
				EventDescriptor result = TypeDescriptor.GetDefaultEvent(this, true);
				return result;
			}

			PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
			{
				PropertyDescriptor result = TypeDescriptor.GetDefaultProperty(this, true);
				return result;
			}

			Object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
			{
				Object result = TypeDescriptor.GetEditor(this, editorBaseType, true);
				return result;
			}

			EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
			{
				EventDescriptorCollection result = TypeDescriptor.GetEvents(this, true);
				return result;
			}

			EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
			{
				EventDescriptorCollection result = TypeDescriptor.GetEvents(this, attributes, true);
				return result;
			}

			PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
			{
				// This overload bypasses the custom descriptor and reflects on the collection
				// itself. It therefore yields the CollectionBase properties, not the parameters;
				// only the overload with attributes exposes the parameters.
				PropertyDescriptorCollection result =
					TypeDescriptor.GetProperties(this, new System.Attribute[] { }, true);
				return result;
			}

			PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
			{
				// The attribute filter from the grid is not applied. Every parameter is returned
				// in insertion order, which is the order shown because the grid uses
				// PropertySort.NoSort.
				this.index();

				PropertyDescriptorCollection pds = new PropertyDescriptorCollection((PropertyDescriptor[]) null);

				// Each parameter becomes one property of the grid
				foreach (ParameterItem pg in contents)
				{
					ParameterPropertyDescriptor pd =
						new ParameterPropertyDescriptor(pg, pg.GetAttributes().ToArray());
					pds.Add(pd);
				}

				return pds;
			}

			Object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
			{
				// The collection owns every descriptor, so it is the component passed back into
				// GetValue and SetValue.
				Object result = this;
				return result;
			}
		}

		// Carries the comma separated list of allowed values of a parameter
		[AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
		private sealed class ValueListAttribute : Attribute
		{
			private string _values;

			public string GetValues()
			{
				string result = this._values;
				return result;
			}

			public ValueListAttribute(String values) : base()
			{
				this._values = values;
			}
		}

		// Offers the values of a ValueListAttribute as a drop-down list in the grid
		private sealed class ValueListConverter : System.ComponentModel.StringConverter
		{
			public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
			{
				bool supported = true;
				return supported;
			}

			public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context)
			{
				bool exclusive = true;
				return exclusive;
			}

			public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(
				System.ComponentModel.ITypeDescriptorContext context)
			{
				PropertyDescriptor pd = context.PropertyDescriptor;
				// The attribute is found on the descriptor because the form adds
				// ValueListAttribute to the item's attribute list, together with the
				// TypeConverterAttribute that selects this converter.
				var att = pd.Attributes[typeof(ValueListAttribute)] as ValueListAttribute;
				if (att != null)
				{
					var values = att.GetValues();
					if (string.IsNullOrEmpty(values))
					{
						return base.GetStandardValues(context);
					}
					else
					{
						// an empty entry first so that no value can be chosen
						var items = new List<String> {null};
						// Entries are split on commas without trimming. Example: "low,high" yields
						// null, "low", "high", and a space after a comma stays part of the next
						// entry.
						items.AddRange(values.Split(new Char[] {','}));
						return new StandardValuesCollection(items);
					}
				}
				else
				{
					return base.GetStandardValues(context);
				}
			}
		}
		#endregion
	}
}
