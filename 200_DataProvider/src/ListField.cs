/*
 * Holds the attributes of one list field for GetListFieldsOperation and orders fields by Name when
 * they are sorted.
 */
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Web;
using System.Security.Policy;

namespace DataProvider 
{
		internal sealed class ListField : global::System.IComparable
		{
			public string DisplayName = "";
			public string Name = "";
			public string ColumnName = "";
			public string Type = "";
			public string TypeDetail = "";
			public string TermStoreId = "";
			public string TermSetId = "";
			public string AnchorId = "";
			public bool FromBaseType = false;
			public bool IsRequired = false;
			public bool Hidden = false;
			public bool IsPrimaryKey = false;
			public bool IsReadOnly = false;
			public bool IsFilterable = true;
			/// <summary>
			/// -1 marks an unset length; GetListFieldsOperation sets 0 when maxlength is missing.
			/// </summary>
			public int MaxLength = -1;
			public int Position = -1;

	        /// <summary>
	        /// Compares names with String.Compare; the cast throws if other is not a ListField.
	        /// </summary>
	        public int CompareTo(object other)
	        {
	            return global::System.String.Compare(this.Name, ((global::DataProvider.ListField) other).Name);
	        }
	    }
	}
