/*
 * Holds one field's display and schema metadata as public fields with thin get/set wrappers, and
 * also serves as an IComparer for ordering such descriptors. The constructor fills only Id,
 * ColumnName, Caption and Title, so every other flag and string keeps its initializer until a
 * caller assigns it. Extra per-field options go into a CookieJar, which AddOption recreates if it
 * has been set to null. Compare puts primary descriptors first and breaks ties on the lower-cased
 * Ids.
 */
using System;
using System.Collections;

namespace DataProvider {
	internal class FieldDescriptor : System.Collections.IComparer {
		public bool   IsPrimary   = false;
		public bool   IsVisible   = false;
		public bool   IsRequired  = false;
		public bool   IsHidden    = false;
		public bool   IsSortable  = false;
		public string Caption     = "";
		public string Title       = "";
		public string ColumnName  = "";
		public string Id          = "";
		/// <summary>
		/// DataType starts as "string" rather than empty, so a descriptor whose type was never set
		/// still reports one.
		/// </summary>
		public string DataType    = "string";
		public string Format      = "";
		public bool   ReadOnly    = false;
		public string Tooltip     = "";
		public string Summary     = "";
		public string Description = "";
		public string Hint        = "";
		public string Group       = "";
		public string Footer      = "";
		public string Prefix      = "";
		public int    Ordinal     = -1;

		// if there is any other type of property for projection, 
		// we should keep it in here.
		private CookieJar options = new CookieJar();

		/// <summary>
		/// The arguments land crosswise from their names: TypeName goes to Title, ali to Caption
		/// and db to ColumnName.
		/// </summary>
		public FieldDescriptor(string identifier, string db, string ali, string TypeName) {
			Id = identifier;
			Title = TypeName;
			Caption = ali;
			ColumnName = db;
		}

		public string GetHint() {
			return Hint;
		}

		public void SetHint(string hint) {
			Hint = hint;
		}

		public bool HasPrimaryKey() {
			return this.IsPrimary;
		}

		public bool GetVisible() {
			return this.IsVisible;
		}

		public bool GetRequired() {
			return this.IsRequired;
		}

		public string GetGroup() {
			return Group;
		}

		public bool GetHidden() {
			return IsHidden;
		}

		public string GetId() {
			return Id;
		}

		public string GetCaption() {
			return Caption;
		}

		public void SetCaption(string caption) {
			Caption = caption;
		}

		public string GetTitle() {
			return Title;
		}

		public void SetTitle(string title) {
			Title = title;
		}

		public string GetColumnName() {
			return ColumnName;
		}

		public void SetColumnName(string columnName) {
			ColumnName = columnName;
		}

		public string GetDataType() {
			return this.DataType;
		}

		public string GetFormat() {
			return Format;
		}

		public bool GetReadOnly() {
			return ReadOnly;
		}

		public string GetTooltip() {
			return Tooltip;
		}

		public string GetSummary() {
			return Summary;
		}

		public string GetDescription() {
			return Description;
		}

		public int GetOrdinal() {
			return Ordinal;
		}

		public bool GetSortable() {
			return IsSortable;
		}

		public string GetFooter() {
			return Footer;
		}

		public string GetPrefix() {
			return Prefix;
		}

		public CookieJar GetOptions() {
			return options;
		}

		public void AddOption(string name, string value) {
			if(options == null) {
				options = new CookieJar();
			}
			options.U(name, value);
		}

		#region IComparer Members

		public int Compare(object x, object y) {
			// Nulls and non-descriptors compare as equal (0) instead of reaching the casts below
			// and throwing.
			if(x == null || y == null || !(x is FieldDescriptor) || !(y is FieldDescriptor)) {
				return 0;
			}
			FieldDescriptor first = (FieldDescriptor)x;
			FieldDescriptor second = (FieldDescriptor)y;

			// Example: a primary descriptor against a non-primary one returns -1, so primaries
			// sort first; two primaries or two non-primaries fall through to the Id comparison.
			if(first.IsPrimary && !second.IsPrimary) {
				return -1;
			} else if(!first.IsPrimary && second.IsPrimary) {
				return 1;
			}
			else {
				// Lower-casing both Ids makes the tie-break ignore case, so "Name" and "name"
				// reach StringUtil.UF as the same input.
				string firstId = first.GetId().ToLower();
				string secondId = second.GetId().ToLower();
				return StringUtil.UF(firstId, secondId);
			}
		}
		
		#endregion
	}
}
