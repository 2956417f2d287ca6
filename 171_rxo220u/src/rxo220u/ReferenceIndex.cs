/*
 * Stores a row or column index that is either absolute or relative to an origin, plus a shared
 * None sentinel for "no index". Resolve adds the origin only to relative indexes. Min and
 * AreCompatible test for None by reference, so a clone of None counts as an ordinary index.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;
using System.Security.Cryptography;



namespace rxo220u
{
	internal sealed class ReferenceIndex : System.ICloneable
	{
	    public static ReferenceIndex		 			None		= new ReferenceIndex(-1, false);
	    private int 						index;
	    private bool 						relative;

		public ReferenceIndex(int index, bool relative)
		{
			this.index		= index;
	        this.relative		= relative;
		}

		public int GetIndex()
		{
		    return index;
		}

		public void SetIndex(int value)
		{
			index		= value;
		}

		/// <summary>
		/// With index 2 and origin 5, a relative reference resolves to 7 and an absolute one
		/// resolves to 2.
		/// </summary>
		public int Resolve(int origin)
		{
			int result;
			if (!relative)
			{
			    result	= index;
			}
			else
			{
			    result	= (origin + index);
			}
			return result;
		}

		public bool IsRelative()
		{
		    return relative;
		}

		public void SetRelative(bool value)
		{
			relative		= value;
		}

		/// <summary>
		/// If either argument is None, first is returned unchanged. Otherwise both indexes are
		/// resolved against origin and the one with the smaller result wins. Example: first is
		/// relative 2 with origin 5, giving 7, and second is absolute 6, so second is returned.
		/// </summary>
		public static ReferenceIndex Min(ReferenceIndex first, ReferenceIndex second, int origin, bool preferRelative)
		{
			if ((first != None) && (second != None))
			{
				if (second == null)
				{
				    return first;
				}
				
				int firstIndex		= first.GetIndex();
				if (first.IsRelative())
				{
				    firstIndex		+= origin;
				}
				int secondIndex		= second.GetIndex();
				if (second.IsRelative())
				{
				    secondIndex		+= origin;
				}
				if (firstIndex > secondIndex)
				{
				    return second;
				}
				// On a tie, preferRelative chooses the relative reference and false chooses the
				// absolute one. If both have the same kind, the false case returns second and the
				// true case returns first.
				if (firstIndex == secondIndex)
				{
					if (!preferRelative)
					{
						return first.IsRelative() ? second : first;
					}
					return first.IsRelative() ? first : second;
				}
				return first;
			}
			return first;
		}

		/// <summary>
		/// Returns true when neither argument is None. When at least one is None, it is true only
		/// if both are the same object.
		/// </summary>
		public static bool AreCompatible(ReferenceIndex first, ReferenceIndex second)
		{
			if ((first != None) && (second != None))
			{
		        return true;
		    }
			return first == second;
		}

		public object Clone()
		{
			object copy = new ReferenceIndex(index, relative);
			return copy;
		}
	}
}
