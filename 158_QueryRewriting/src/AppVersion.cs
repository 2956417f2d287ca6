/*
 * Holds a four-part version number, orders versions field by field, and renders them as text,
 * leaving out Build and Revision when they are -1 or below.
 */
using System;
namespace QueryRewriting
{
	internal class AppVersion : IComparable<AppVersion>
	{
		public readonly int Major;
		public readonly int Minor;
		public readonly int Build;
		public readonly int Revision;
		/// <summary>
		/// Compares Major, Minor, Build and Revision in turn, stopping at the first field that
		/// differs. It returns only -1, 0 or 1, and a null other throws on the first field access.
		/// </summary>
		public int CompareTo(AppVersion other)
		{
			int result;
			if (Major != other.Major)
			{
				result = ((Major > other.Major) ? 1 : -1);
			}
			else if (Minor != other.Minor)
			{
				result = ((Minor > other.Minor) ? 1 : -1);
			}
			else if (Build != other.Build)
			{
				result = ((Build > other.Build) ? 1 : -1);
			}
			else if (Revision != other.Revision)
			{
				result = ((Revision > other.Revision) ? 1 : -1);
			}
			else
			{
				result = 0;
			}
			return result;
		}
		public override string ToString()
		{
			TextBuilder builder = new TextBuilder().ZT(Major).ZT(".").ZT(Minor);
			if (Build > -1)
			{
				builder.ZT(".").ZT(Build);
			}
			if (Revision > -1)
			{
				builder.ZT(".").ZT(Revision);
			}
			string result = builder.ToString();
			return result;
		}
	}
}
