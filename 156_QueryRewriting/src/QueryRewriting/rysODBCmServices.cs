/*
 * SchemaFrame holds one open keyword scope for the schema reader: the keyword Name, the parent
 * JsonQueryState Node and a Key. Its methods attach finished child states or values to collections
 * on Node. SchemaKeywords keeps two static keyword arrays.
 */
using System;
using System.Web.Script.Serialization;

using EvdeFen.Sql;

namespace QueryRewriting {
	internal sealed class SchemaFrame {
		internal String Name;
		internal String Key;
		internal JsonQueryState Node;
		internal SchemaFrame(String name, JsonQueryState node){
			Name = name;
			Node = node;
			// Key is the node's Condition, or the frame name when Condition is "", so CloseFrame
			// can match a frame by property name or by keyword.
			Key = node.Condition.Equals("") ? name : node.Condition;
		}
		public void AddContainedSchema(JsonQueryState child){
			Node.Children.Add(child);
		}
		public void AddAlternative(JsonQueryState child){
			Node.Joins.Add(child);
		}
		public void SetDefinition(String path, JsonQueryState definition){
			Node.Subqueries.W(path, definition);
		}
		public void AddItem(JsonQueryState child){
			Node.Unions.Add(child);
		}
		public void AddDependent(JsonQueryState child){
			Node.Scalars.Add(child);
		}
		public void AddAnyOf(JsonQueryState child){
			Node.Items.Add(child);
		}
		public void AddOneOf(JsonQueryState child){
			Node.Sources.Add(child);
		}
		public void AddPrefixItem(JsonQueryState child){
			Node.Nodes.Add(child);
		}
		public void AddDefinitionNode(JsonQueryState child){
			Node.Tables.Add(child);
		}
		/// <summary>
		/// Replaces the node's ColumnMap; the reader hands over a fresh map for each
		/// dependentRequired block.
		/// </summary>
		public void SetDefinitionRefs(PropertyDictionary<String,ColumnList<String>> refs){
			Node.ColumnMap = refs;
		}
		public void SetStringProperty(String name, String value){
			Node.Parameters.W(name, value);
		}
		public void SetNamedValue(String name, String value) {
			Node.Options.W(name, value);
		}
		public String GetName(){
			String name = Name;
			return name;
		}
		public JsonQueryState GetNode() {
			JsonQueryState node = Node;
			return node;
		}
	}
	
	internal class SchemaKeywords {
		/// <summary>
		/// RootNames lists the names that GetKeywordKind maps to kind 0.
		/// </summary>
		private static String[] RootNames = new String[]{ "$jsonSchema", "schema", "jsonSchema", "root" };
		private static String[] PropertyKeywords = new String[]{ "maximum", "minimum", "exclusiveMaximum", "exclusiveMinimum", "multipleOf", "maxLength", "minLength", "pattern", "format", "maxItems", "minItems", "uniqueItems", "maxProperties", "minProperties", "$comment", "additionalProperties", "unevaluatedItems" };

	}
}
