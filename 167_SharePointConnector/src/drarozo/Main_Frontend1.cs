/*
 * Plain data records for describing items: a full definition with flags, position, type, values
 * and properties, a name/description/value triple, and a set of option flags. ItemDefinition also
 * sorts definitions by name.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Messaging;

namespace drarozo {
	internal class ItemDefinition : IComparer {
		public string Name = "";
		public string Description = "";

		public Bqd Source = null;
		public bool Visible = true;

		public bool ReadOnly = false;
		public bool Required = false;
		public bool Key = false;
		public int Index = -1;

		public int Size = -1;
		public string DataType = "";
		public BBx<Bqf> Values = null;
		/// <summary>
		/// Properties gets a fresh map for each instance, while Values starts null and needs a
		/// check before use.
		/// </summary>
		public Aps<string, string> Properties = new Aps<string, string>();

		public Bqu Owner = null;

		/// <summary>
		/// Both arguments are cast to ItemDefinition, so any other type throws. Names compare
		/// ordinally ignoring case, so "id" and "ID" give 0.
		/// </summary>
		public int Compare(object a, object b) {
			int d = string.Compare(((ItemDefinition) a).Name, ((ItemDefinition) b).Name, StringComparison.OrdinalIgnoreCase);

			return d;
		}
	}

	internal class ItemInfo {
		public string Name = "";
		public string Description = "";
		public string Value = "";
	}
	internal class ItemOptions {
		public string Name = null;
		public bool IsHidden = false;
		public bool IsReadOnly = false;
		public bool IsRequired = false;
		public bool IsKey = false;
		public bool IsUnique = false;
	}

}
