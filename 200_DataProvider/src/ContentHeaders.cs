/*
 * Holds five strings, name, kind, value, group and tag, each in its own TextBuilder field; every
 * getter returns that field's E result and every setter passes its argument to the field's C.
 * Clone copies the values across through the same getter and setter pairs.
 */
using System;

namespace DataProvider
{
	internal sealed class ContentHeaders : ICloneable
	{
		private TextBuilder name = new TextBuilder();
		private TextBuilder kind = new TextBuilder();
		private TextBuilder value = new TextBuilder();
		private TextBuilder group = new TextBuilder();
		private TextBuilder tag = new TextBuilder();

		public ContentHeaders()
		{}

		public string GetName()
		{
			string s = name.E();
			return (s);
		}

		public void SetName(string As)
		{
			name.C(As);
		}

		public string GetKind()
		{
			string s = kind.E();
			return (s);
		}

		public void SetKind(string As)
		{
			kind.C(As);
		}

		public string GetValue()
		{
			string s = value.E();
			return (s);
		}

		public void SetValue(string As)
		{
			value.C(As);
		}

		public string GetGroup()
		{
			string s = group.E();
			return (s);
		}

		public void SetGroup(string As)
		{
			group.C(As);
		}

		public string GetTag()
		{
			string s = tag.E();
			return (s);
		}

		public void SetTag(string As)
		{
			tag.C(As);
		}

		/// <summary>
		/// Each TextBuilder field is copied into a new instance, so the clone shares none of them
		/// with the original.
		/// </summary>
		public object Clone()
		{
		   // The new instance already has its own five builders from the field initializers, so
		   // only the values need moving.
		   ContentHeaders o = new ContentHeaders();
		   o.SetName(GetName());
		   o.SetKind(GetKind());
		   o.SetValue(GetValue());
		   o.SetGroup(GetGroup());
		   o.SetTag(GetTag());
		   return o;
		}
	}
}
