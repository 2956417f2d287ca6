/*
 * Stores one path entry as four strings, rebuilds its path from Parent and ShortName, and tests a
 * key against the entry through RzE.S.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace dds220R
{
	internal sealed class PathItem
	{
		public string ShortName;
		public string Name;
		public string Parent;
		public string FullName;

		public PathItem()
		{
			ShortName = "";
			Name = "";
			Parent = "";
			FullName = "";
		}
		public PathItem(string name)
		{
			ShortName = name;
			Name = "";
			Parent = "";
			FullName = name;
		}
		public PathItem(string name, string short_name, string parent, string full_name)
		{
			ShortName = short_name;
			Name = name;
			Parent = parent;
			FullName = full_name;
		}
		public string GetPath()
		{
			string t = ShortName;
			// A slash is inserted only when Parent is non-empty and lacks one, so Parent "a" or
			// "a/" with ShortName "b" both give "a/b", and an empty Parent gives "b".
			if (Parent.Length > 0 && !Parent.EndsWith("/"))
			{
				t = ("/" + t);
			}
			t = (Parent + t);
			return t;
		}
		public bool Matches(string k)
		{
			// The third check passes the key first and the built path second.
			return (RzE.S(FullName, k) || RzE.S(ShortName, k) || RzE.S(k, GetPath()));
		}
	}
}
