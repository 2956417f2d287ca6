/*
 * Turns a public name into a profile object. y finds the name's position in K, takes the key at
 * that same position in profileKeys, and ResolveProfile maps that key to a static W field of
 * another class, which is then wrapped in a new FN. The two arrays are parallel, so their order
 * and length must stay in step. An unknown name and an unknown key both give null.
 */
using System;

namespace frp240r
{
  internal class P
  {

        /// <summary>
        /// Entry i pairs with profileKeys entry i; for example "cloudhub" at index 1 maps to
        /// "datahubh", which resolves to G.nt.
        /// </summary>
        public static readonly string[] K = new[] { 
            "ado"
            , "cloudhub", "apiserver"
            , "sync", "arcesb"
            , "xls"
            , "rssis"
            , "bt"
        };

        private static readonly string[] profileKeys = new[] { 
            "ado"
            , "datahubh", "odatah"
            , "synch", "connector"
            , "xls"
            , "rssis"
            , "bt"
        };

    #region // Accessors

    public static FN y(string a) 
    { 
      int index = -1; 
      for (int i = 0; i < K.Length; i++) 
      { 
        // The comparison ignores case under the current culture, so "ADO" matches index 0; a null
        // name matches no entry and returns null.
        if (K[i].Equals(a, StringComparison.CurrentCultureIgnoreCase)) 
        { 
          index = i; 
          break; 
        } 
      } 
      if (index == -1) 
      { 
        return null; 
      } 
      W profile = ResolveProfile(profileKeys[index]);
      if (profile == null) 
      { 
        return null; 
      } 
      // Each call creates a new FN around the W that was resolved.
      return new FN(profile); 
    }

    #endregion

    #region // Helpers

    static W ResolveProfile(string key) 
    { 
      if ("ado".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return l.nq; 
      }
      if ("datahubh".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return G.nt; 
      }
      if ("odatah".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return b.nv; 
      }
      if ("synch".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return F.nw; 
      }
      if ("connector".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return S.nz; 
      }
      if ("xls".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return Jd.od; 
      }
      if ("rssis".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return JJ.ps; 
      }
      if ("bt".Equals(key, StringComparison.CurrentCultureIgnoreCase)) 
      { 
        return JT.rn; 
      }
      return null; 
    }

    #endregion
  }
}
