/*
 * Holds the metadata of one column as plain, freely writable fields. Every string defaults to
 * empty except Description, and every flag defaults to false. SetDetails fills three of the
 * fields, and CopyTo transfers all of them except Extras onto another instance. DeleteOperation2
 * builds one of these per entity column for its column map.
 */
using System;
using System.Web;

namespace cos160P {
	internal sealed class ColumnInfo3 {
		/// <summary>
		/// Argument order differs from field order: the first argument goes to OriginalName, the
		/// second to Qualifier and the third to DefaultValue. All other fields are left untouched.
		/// </summary>
		public void SetDetails(String originalName,String qualifier,String defaultValue) {
			DefaultValue=defaultValue;
			OriginalName=originalName;
			Qualifier=qualifier;
		}
		/// <summary>
		/// Copies all twenty string fields and seven flags, but not Extras, so target keeps its own
		/// map. A null target throws NullReferenceException at the first assignment.
		/// </summary>
		public void CopyTo(ColumnInfo3 target) {
			target.ColumnName=ColumnName;
			target.Alias=Alias;
			target.Path=this.Path;
			target.SystemDataType=this.SystemDataType;
			target.DataSourceDataType=DataSourceDataType;
			target.Description=Description;
			target.EntityName=EntityName;
			target.Prefix=Prefix;
			target.InternalName=InternalName;
			target.Source=Source;
			target.DefaultValue=DefaultValue;
			target.Qualifier=Qualifier;
			target.OriginalName=OriginalName;
			target.Title=Title;
			target.Filter=Filter;
			target.Format=Format;
			target.SchemaNamespace=this.SchemaNamespace;
			target.Comment=this.Comment;
			target.Tag=Tag;
			target.Hint=Hint;
			target.IsKey=IsKey;
			target.IsDynamic=IsDynamic;
			target.IsCollection=IsCollection;
			target.IsNullable=this.IsNullable;
			target.IsAutoIncrement=IsAutoIncrement;
			target.IsHidden=IsHidden;
			target.IsNavigation=IsNavigation;
		}
		internal String ColumnName="";
		internal String Alias="";
		internal String SystemDataType="";
		internal String DataSourceDataType="";
		/// <summary>
		/// This is the only string with a non-empty default, so a column whose Description is never
		/// set still reports this text.
		/// </summary>
		internal String Description="This field is dynamic and maps to the OData column with the same name.";
		internal String EntityName="";
		internal String Path="";
		internal String Prefix="";
		internal String InternalName="";
		internal String DefaultValue="";
		internal String Source="";
		internal String OriginalName="";
		internal String Qualifier="";
		internal String Title="";
		internal String Filter="";
		internal String Format="";
		internal String SchemaNamespace="";
		internal String Comment="";
		internal String Tag="";
		internal String Hint="";
		internal bool IsCollection=false;
		internal bool IsNullable=false;
		internal bool IsKey=false;
		internal bool IsHidden=false;
		internal bool IsDynamic=false;
		internal bool IsAutoIncrement=false;
		internal bool IsNavigation=false;
		/// <summary>
		/// Each instance gets its own map, and CopyTo never shares it.
		/// </summary>
		internal AttributeMap Extras=new AttributeMap();
	} //ColumnInfo3
}
