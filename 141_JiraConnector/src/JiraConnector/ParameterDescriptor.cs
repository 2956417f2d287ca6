/*
 * Stores one parameter's description in readonly fields that only the constructor sets, and
 * exposes them through getters. The attribute list is read through AttributeHelper.K for a single
 * key and AttributeHelper.i for the whole set.
 */
using System.Collections.Generic;

namespace JiraConnector
{
	/// <summary>
	/// Immutable class to store information about a single parameter.
	/// </summary>
	sealed class ParameterDescriptor : MetadataItem
	{
		public ParameterDescriptor(short direction, string qualifier, string owner, string name, string alias, string sourceType, string targetType, string comment, string defaultValue, 
			string format, string note, int position, IList<string> attributes)
		{
			// Arguments map one to one onto fields of the same name, in declaration order. The
			// list reference is kept as passed, with no checks or copying.
			this.direction = direction; this.qualifier = qualifier; this.owner = owner; this.name = name; this.alias = alias; this.sourceType = sourceType; this.targetType = targetType; this.comment = comment; 
				this.defaultValue = defaultValue; this.format = format; this.note = note; this.position = position; this.attributes = attributes;
		}

		//' Public Methods' 
		public short GetDirection()
		{
			return this.direction;
		}
		public string GetQualifier()
		{
			return this.qualifier;
		}
		public string GetOwner()
		{
			return this.owner;
		}
		public string GetName()
		{
			return this.name;
		}
		public string GetAlias()
		{
			return this.alias;
		}
		public string GetSourceType()
		{
			return this.sourceType;
		}
		public string GetTargetType()
		{
			return this.targetType;
		}
		public string GetComment()
		{
			return this.comment;
		}
		public string GetDefaultValue()
		{
			return this.defaultValue;
		}
		public string GetFormat()
		{
			return this.format;
		}
		public string GetNote()
		{
			return this.note;
		}
		public string GetAttribute(string key)
		{
			return AttributeHelper.K(this.attributes, key);
		}
		public string[] GetAttributes()
		{
			return AttributeHelper.i(this.attributes);
		}

		/// <summary>
		/// Holds whatever short value the caller passed; no range is checked here.
		/// </summary>
		private readonly short direction;
		private readonly string qualifier;
		private readonly string owner;
		private readonly string name;
		private readonly string alias;
		private readonly string sourceType;
		private readonly string targetType;
		private readonly string comment;
		private readonly string defaultValue;
		private readonly string format;
		private readonly string note;
		private readonly int position;
		private readonly IList<string> attributes;
	}
}
