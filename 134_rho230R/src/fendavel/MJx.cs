using System;

namespace fendavel
{
	/// <summary> Definition for a message type within a specification file (i.e. ST instance)</summary>
	sealed class MJx : Msn
	{
		public MJx()
		{
			O(0);
		}
		
		private string _specName = "";
		private string _verNumber = "";
		private string _docType = "";
		
		public string O()
		{
			string vNumber = _verNumber + '-' + _docType;
			return vNumber;
		}
		
		public string T()
		{
			return _docType;
		}
		
		public void p(string docType)
		{
			_docType = docType;
		}
		
		public string q()
		{
			string specName = _specName;
			return specName;
		}
		
		public void R(string specName)
		{
			_specName = specName;
		}
		
		public string l()
		{
			string verNumber = _verNumber;
			return verNumber;
		}
		
		public void l(string vn)
		{
			_verNumber = vn;
		}
		
		/// <summary> Gets a subloop definition from this message.</summary>
		/// <param name="path">A '/' seperated list of loop names, starting after the ST
		/// name (i.e. without "ST" at the start)
		/// .
		/// </param>
		/// <returns> The loop, or null, if not found
		/// 
		/// </returns>
		public MJD Y(string path)
		{
			Msn l = FindChild(this, path);
			if (l != null && l.e() == 1)
			{
				return (MJD) l;
			}
			return null;
		}

		override public MRh uyr()
		{
			Ecf propsVector = new Ecf();
			propsVector.Add(MvE.k("name", this.f()));
			propsVector.Add(MvE.k("docType", T()));
			propsVector.Add(MvE.k("specName", this.q()));
			propsVector.Add(MvE.k("version", l()));
			
			MRh transactionSet = MvE.O("ts", propsVector, "");
			Oi(transactionSet);
			
			return transactionSet;
		}
		
		private static System.String StripLeadingSlash(System.String path)
		{
			if (path.StartsWith("/", System.StringComparison.Ordinal))
			{
				return Ghs.ys(path, 1);
			}
			return path;
		}

		private static Msn FindChild(Msn parent, System.String path)
		{
			path = StripLeadingSlash(path);
			System.String element = path;
			
			int k = path.IndexOf('/');
			if (k > 0)
			{
				element = Ghs.m(element, 0, k);
				path = Ghs.ys(path, k + 1);
			}
			else
			{
				path = null;
			}
			
			Msn l = null;
			// First search for type
			int i;
			for (i = 0; i < parent.Y(); ++i)
			{
				l = parent.n(i);
				if (element.Equals(l.f()))
				{
					break;
				}
				l = null;
			}
			if (l == null)
			{
				// Search for identifiers if no type found
				for (i = 0; i < parent.Y(); ++i)
				{
					l = parent.n(i);
					if (element.Equals(l.uyK()))
					{
						break;
					}
					l = null;
				}
			}
			
			Msn m;
			if (l == null)
			{
				m = null;
			}
			else if (path == null)
			{
				m = l;
			}
			else
			{
				m = FindChild(l, path);
			}
			
			return m;
		}
	}
}
