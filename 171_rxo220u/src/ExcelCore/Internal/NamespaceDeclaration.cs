using System;

namespace ExcelCore.Internal
{
	/// <summary>
	/// Represent a namespace declaration attribute in XML.
	/// </summary>
	internal class NamespaceDeclaration : CloneableBase
	{
		public NamespaceDeclaration() : this("", "")
		{
		}

		public NamespaceDeclaration(string att_value, string att_name)
		{
			value = att_value;
			name = att_name;
		}

		/// <summary>
		/// To determine whether two objects represent the same value.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if(!(obj is String))
				return base.Equals(obj);
			String objs = (String) obj;
			if (objs.IndexOf(":") > 0)
				return (name + ":" + objs).Equals(name + ":" + value);
			return objs.Equals(value);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns a shallow copy of this object.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
            StringJoiner builder = new StringJoiner();
			builder.Mg("");
			if (!name.Equals("xmlns"))
				builder.Mg(":" + name);
			builder.Mg("=\"" + value + "\"");
			return builder.ToString();
		}

		private string value;
		private string name;
	}
}
