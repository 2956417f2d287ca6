/*
 * Holds what SefReader builds from one file: a header description, variant and name, plus keyed
 * tables of formats, sets, sections, code definitions and record sets, and a list of detail
 * elements. Each Add method stores into its own table through SystemUtils.SyncSet under the item's
 * name or code. The Find methods read back through SystemUtils.SyncGet. ParseName reads the
 * variant, so SetVariant must run first, as SefReader's header parsing does.
 */
using System;
using System.Collections;
using System.Globalization;
namespace DataProvider
{

	internal sealed class SefDocument : BaseComponent
	{
		public SefDocument()
		{
			this.variant = 0;
		}

		public void SetDescription(string value)
		{
			this.description = value;
		}

		public int GetVariant()
		{
			int value = this.variant;
			return value;
		}

		/// <summary>
		/// Matching ignores case through invariant upper-casing: X gives 0, UN gives 1 and TD gives
		/// 3. Any other value leaves the variant unchanged.
		/// </summary>
		public void SetVariant(string value)
		{
			value = value.ToUpper(CultureInfo.InvariantCulture);
			if (value.Equals("X"))
			{
				this.variant = 0;
			}
			else if (value.Equals("UN"))
			{
				this.variant = 1;
			}
			else if (value.Equals("TD"))
			{
				this.variant = 3;
			}
		}

		public string GetName()
		{
			return this.name;
		}

		/// <summary>
		/// With two or more space-separated parts, the name joins the first two. Under variant 0
		/// only the first two characters of the second part are kept, so "AB 1234" becomes "AB12"
		/// under variant 0 and "AB1234" under variant 1. A single part is used alone.
		/// </summary>
		public void ParseName(string value)
		{
			string[] array = EdiHelpers.SplitOn(value, ' ');
			if (array.Length >= 2)
			{
				this.name = array[0] + ((this.variant == 0) ? StringHelper.Slice(array[1], 0, 2) : array[1]);
			}
			else if (array.Length == 1)
			{
				this.name = array[0];
			}
		}

		public Hashtable GetFormats()
		{
			Hashtable obj = this.formats;
			return obj;
		}

		public void AddFormat(SefFormat format)
		{
			SystemUtils.SyncSet(this.formats, format.GetName(), format);
		}

		public void AddSet(SefSet set)
		{
			SystemUtils.SyncSet(this.sets, set.GetName(), set);
		}

		public SefSet FindSet(string key)
		{
			SefSet obj = (SefSet) SystemUtils.SyncGet(this.sets, key);
			return obj;
		}

		/// <summary>
		/// Sections are keyed by the name that SefSection.IsEnabled returns.
		/// </summary>
		public void AddSection(SefSection section)
		{
			SystemUtils.SyncSet(this.sections, section.IsEnabled(), section);
		}

		public SefSection FindSection(string key)
		{
			SefSection obj = (SefSection) SystemUtils.SyncGet(this.sections, key);
			return obj;
		}

		public void AddCode(SefDefinition definition)
		{
			SystemUtils.SyncSet(this.codes, definition.GetCode(), definition);
		}

		public SefDefinition FindCode(string key)
		{
			SefDefinition obj = (SefDefinition) SystemUtils.SyncGet(this.codes, key);
			return obj;
		}

		public void AddRecord(SefRecordSet record)
		{
			SystemUtils.SyncSet(this.records, record.GetName(), record);
		}

		public SefRecordSet FindRecord(string key)
		{
			SefRecordSet obj = (SefRecordSet) SystemUtils.SyncGet(this.records, key);
			return obj;
		}

		/// <summary>
		/// Details go into a list in arrival order, and duplicates are kept.
		/// </summary>
		public void AddDetail(SefElement element)
		{
			this.details.Add(element);
		}

		private int variant;

		private string name;

		private string description = "";

		private Hashtable formats = new Hashtable();

		private Hashtable sets = new Hashtable();

		private Hashtable sections = new Hashtable();

		private Hashtable codes = new Hashtable();

		private Hashtable records = new Hashtable();

		private ItemList details = new ItemList();
	}
}
