/*
 * Declares small internal holders that do not reference each other. TableRecord and PageInfo carry
 * per-table and per-page values. CacheHolder keeps a dictionary that Refresh drops.
 * ConnectionSettings2 and ToggleState hold setting fields and two flags with default values.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Data.Common;
using EvdeFen.Diagnostics;
using EvdeFen.ILMerge;
using EvdeFen.Sql;
using EvdeFen.Sql.ExceptionGrouping;
using EvdeFen.Sql.InfoSchema;
using EvdeFen.MDL;
using EvdeFen.Sql.ResultSet;
using EvdeFen.Sql.Texts;
using EvdeFen.Sql.Translation;
using EvdeFen.Sql.Extensions;
using EvdeFen.Unsupported.Framework;
using EvdeFen.Unsupported.Framework.Parser;
using SMD = EvdeFen.Sql.Texts.SystemMessageDictionary;

namespace QueryRewriting {
	// Holds the basic information of a table
	internal class TableRecord {
		public string Name = "";
		public string Description = "";
		public string TableClass = "";
		public string Language = "";
		/// <summary>
		/// -1 marks an unknown count, distinct from a real count of zero.
		/// </summary>
		public int RowCount = -1;

		// Default constructor that sets the defaults
		public TableRecord() {
		}

		/// <summary>
		/// Stores each argument as given, so null values replace the empty-string defaults.
		/// </summary>
		public TableRecord(string name, string description, string tableClass, string language, int rowCount) {
			Name = name;
			Description = description;
			TableClass = tableClass;
			Language = language;
			this.RowCount = rowCount;
		}
	}
	
	internal sealed class PageInfo {
		/// <summary>
		/// The only constructor assigns all three fields, so these initial values are always
		/// overwritten.
		/// </summary>
		public int Index = -1;
		public string Key = null;
		public bool IsFirst = true;

		public PageInfo(string key, int index, bool isFirst) {
			Key = key;
			this.Index = index;
			IsFirst = isFirst;
		}
	}
	
	/// <summary>
	/// After Refresh, readers see null until something assigns a new dictionary.
	/// </summary>
	internal sealed class CacheHolder : IRefresher {
		public void Refresh() {
			cache = null;
		}

		public PropertyDictionary<string, string> cache = null;
	}
	
	internal sealed class ConnectionSettings2 {
		public int BufferSize = 16;
		public string Prefix = "";
		public string Suffix = "";
		/// <summary>
		/// Separator alone defaults to null, while the other string fields start as empty strings.
		/// </summary>
		public string Separator = null;
		public string Label = "";
		public int Offset = 0;
		public int Limit = 0;
		public bool IsEnabled = false;
	}
	
	internal class ToggleState {
		public bool GetActive() {
			bool result = active;
			return result;
		}

		public void SetActive(bool value) {
			active = value;
		}

		public bool GetVisible() {
			bool result = this.visible;
			return result;
		}

		public void SetVisible(bool value) {
			this.visible = value;
		}

		/// <summary>
		/// A new ToggleState is active but not visible.
		/// </summary>
		private bool active = true;
		private bool visible = false;
	}

} // QueryRewriting
