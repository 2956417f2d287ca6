/*
 * Evaluates JSON_EXTRACT in one of two ways. When the first argument is a dn reader, the query is
 * normalised to a "$." or "/Json" path and json_extract walks the reader recursively, rebuilding
 * arrays and objects as text; failures are logged and give null. Otherwise the query is translated
 * once into a slash path held in a static cache, and a new dn parses the text with this instance
 * as its event sink. During that parse the aS, aL and ar callbacks build a wZ tree rooted at
 * keyMap. get_xpath then walks the tree segment by segment, get_index applies bracket indexes, and
 * getToken renders the node it reaches.
 */
using System;
using System.Runtime.CompilerServices;

namespace ceo230G {
  sealed class dlG: cn, lw, ld {
    public dlG(): base("JSON_EXTRACT", 16, 2, 2) {}

    #region Fields

    /// <summary>
    /// Both reader branches of Ld clear this in a finally block, so a reader is not carried into
    /// the next call.
    /// </summary>
    private dn reader;
    private string queryToken;
    /// <summary>
    /// Root of the tree the callbacks build during reader.N; if it is still null after parsing, Ld
    /// returns null.
    /// </summary>
    private wZ keyMap;
    /// <summary>
    /// Holds the pending scalar and its type between aL, which sets them, and ar, which stores them
    /// into the tree.
    /// </summary>
    private string queryValue = null;
    private int queryValueType = we<wZ>.amd;
    /// <summary>
    /// Cursor into the keyMap tree: aS moves it down to new nodes and ar moves it back up through
    /// j().
    /// </summary>
    private wZ currentKeyMap = null;

    private static Object syncRoot = new Object();
    /// <summary>
    /// Shared by all instances; maps each raw query token to its translated path, so each distinct
    /// token is translated only once.
    /// </summary>
    private static dbw<String, String> cache = new dbw<String, String>();

    #endregion

    #region Override methods

    public override object Ld(JlG context, object[] args) {
      y(args);

      string[] ps = new string[args.Length];

      for(int i = 0; i < args.Length; i++) {
        Object arg = args[i];
        // A dn in the first position is used directly, and its ps slot stays null.
        if (i == 0 && arg is dn) {
          reader = (dn)arg;
        } else {
          ps[i] = cn.a.bW(arg, null);
        }
      }

      // ps has one slot per argument, so this rejects calls with fewer than two arguments.
      if (ps.Length < 2) {
        throw dlw.Lo("Function", dlw.y("You must set at least two parameters."));
      }

      string json = ps[0];
      queryToken = ps[1];

      if (reader != null) {
        String xpathCollection = queryToken;

        // Check if XpathCollection is key like "$.prop"
        if(!xpathCollection.StartsWith("$") && !xpathCollection.StartsWith("/json")) {
          // Verify if have a dot delimitator or is the native JSON xpath collection option
          lYJ builder = null;
          // Bare keys are rewritten: "a.b" becomes "$.a.b", ".a" becomes "$.a", and "a/b" becomes
          // "/Json/a/b". A key with neither '.' nor '/' passes through unchanged.
          if (xpathCollection.IndexOf('.') >= 0) {
            builder = new lYJ("$");
            if(xpathCollection[0] != '.')
              builder.Fm(".");

            builder.Fm(xpathCollection);

            xpathCollection = builder.ToString();
          } else if(xpathCollection.IndexOf('/') >= 0) {
            builder = new lYJ("/Json");
            if(xpathCollection[0] != '/')
              builder.Fm('/');

            builder.Fm(xpathCollection);

            xpathCollection = builder.ToString();
          }
        }

        try {

          return json_extract(reader, xpathCollection);

        } catch (System.Exception e) {
          fO owner = context.gC();
          if (owner != null) {
            aS logger = owner.rJ();
            if (logger != null) {
              logger.i(3, (kc)kO.VY, "{0}: {1}", new object[] {"JSON_EXTRACT", lYI.n(e)});
            }
          }

          return null;
        } finally {
          reader = null;
        }
      }



      // Is a valid Json
      if (json == null) {

        return json;
      }

      // The first check runs without the lock so cached tokens skip locking; the second runs
      // inside it so two threads do not both translate the same token.
      if(!cache.ContainsKey(queryToken)) {
        lock(syncRoot) {
          if(!cache.Contains(queryToken)) {
            String path = queryToken;

            // "$" and "/json" are dropped whole, while "x." loses only the 'x'; the '.' left
            // behind is skipped by the loop because xpath already ends in '/'.
            if(path.StartsWith("$")) {
              path = path.Substring(1);
            } else if(path.StartsWith("x.")) {
              path = path.Substring(1);
            } else if(path.StartsWith("/json")) {
              path = path.Substring(5);
            }

            if(path.StartsWith("/")) {
              path = path.Substring(1);
            }

            lYJ xpath = new lYJ("/");
            bool inBracket = false;
            lYJ index = new lYJ();

            char lastChar = '/';

            // Dots outside brackets become single '/' separators, so "$.a.b" yields "/a/b".
            // Bracket contents collect in index, with quotes skipped and dots kept.
            for(int i = 0; i < path.Length; i++) {
              char c = path[i];
              if(c == '.') {
                if(inBracket) {
                  index.Fm(".");
                } else {
                  if(xpath.n(xpath.X() - 1) != '/') {
                    xpath.Fm("/");
                  }
                }
              } else if(c == '[') {
                inBracket = true;
                index.e(0);
              } else if(inBracket && c == '\'') {
                // ignore quotation marks
              } else if(c == ']') {
                inBracket = false;
                String indexText = index.ToString();
                // lastChar is a quote after a key like ['name'], so the name is appended bare.
                // Indexes that pass qd.uy, or that are last(), @ or *, keep their brackets, as in
                // "[0]" or "[last()-1]".
                if(lastChar == '\'') {
                  xpath.Fm(indexText);
                } else if(qd.uy(indexText) || indexText.StartsWith("last()") || indexText.StartsWith("@") || indexText.Equals("*")) {
                  xpath.Fm("[").Fm(index).Fm("]");
                } else {
                  xpath.Fm(indexText);
                }
              } else {
                if(inBracket) {
                  index.Fm(c);
                } else {
                  xpath.Fm(c);
                }
              }
              lastChar = c;
            }

            if(xpath.ToString().Equals("/")) {
              xpath.e(0);
              xpath.Fm("/*");
            }

            cache.y(queryToken, xpath.ToString());
          }
        }
      }

      // Both are cleared because aS creates the root only while currentKeyMap is null.
      this.keyMap = null;
      this.currentKeyMap = null;

      reader = new dn(this);
      reader.A(false);
      reader.f("CacheContent=False");
      reader.f("FireEventsOnBrackets=True");

      reader.N(json);
      if (keyMap == null) {
        return null;
      }

      // The path is lowercased because aS stores every key in lower case and get_xpath compares
      // segments against those keys.
      string[] xps = qd.ym(cache.y(queryToken).ToLower(), true, "/");

      string val = null;
      try {
        val = get_xpath(keyMap, xps, 0);
      } catch (kU) {
        return null;
      } finally {
        reader = null;
      }

      if (val == null) {
        return null;
      }

      return val;
    }

    /// <summary>
    /// Matches segment xp against the children of map and recurses into the next segment,
    /// concatenating the results from several branches; gives null when nothing matches.
    /// </summary>
    private string get_xpath(wZ map, string[] xps, int xp) {

      if(xps == null || xps.Length == 0 || xp > xps.Length) {
        return null;
      }

      string ret = null;

      string xpath = xps[xp];
      string index = "";

      // Validate index value
      if(xpath.IndexOf('[') >= 0) {
        // A segment like "items[2]" splits into the name "items" and the index "2". A last() index
        // loses its spaces and may continue only with '-', as in "last()-1"; any parsing error
        // becomes kU.
        try {
         index = lle.R(xpath, xpath.IndexOf('[') + 1, xpath.IndexOf(']')).ToLower().Trim();
          if(index.StartsWith("last()")) {
            index = qd.yC(index, " ", "");
            if(index.Length > 6 && index[6] != '-') {
              throw new kU("JSON_EXTRACT", "Invalid index value specified.");
            }
          }
          xpath = xpath.Substring(0, xpath.IndexOf('['));
        } catch(System.Exception) {
          throw new kU("JSON_EXTRACT", "Invalid index value specified.");
        }
      }

      // At the first segment, an index applies to the root itself when the segment is "*" on an
      // array root or is a bare index such as "[0]".
      if (xp == 0 && (xpath.Equals("*") && map.D() == we<wZ>.braretec || xpath.Length == 0 && index.Length>0)) {
        map = get_index(map, index);
        if(xps.Length == 1) {
          return getToken(map);
        }
        string subret = get_xpath(map, xps, xp + 1);
        if (subret != null) {
          if (ret != null) {
            ret += subret;
          } else {
            ret = subret;
          }
        }
      } else {
        bool found = false;

        for (int i = 0; !found && i < map.R().B(); i++) {
          // Each object inside an array is searched with the same segment and every result is
          // kept, joined by commas, because continue never sets found.
          if(map.D() == we<wZ>.braretec && (map.R().D(i).D() == we<wZ>.g)) {
            if(ret != null && ret.Length>0)
              ret += ",";

            string subret = get_xpath(map.R().D(i), xps, xp);
            if (subret != null) {
              if (ret != null) {
                ret += subret;
              } else {
                ret = subret;
              }
            }
            continue;
          }

          // A child matches by name or through "*", and the first match ends the loop through
          // found.
          if (!xpath.Equals(map.R().D(i).u()) && !xpath.Equals("*")) {
            continue;
          }

          found = true;

          map = map.R().D(i);
          map = get_index(map, index);
          if (xp == xps.Length - 1) {
            return getToken(map);
          }

          string subret1 = get_xpath(map, xps, xp + 1);
          if (subret1 != null) {
            if (ret != null) {
              ret += subret1;
            } else {
              ret = subret1;
            }
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Picks a child by index text. Empty text or "*" keeps map, "last()" picks the final child,
    /// and "last()-N" counts back N, so five children with "last()-1" give 3. Any other text is
    /// parsed by qd.yx.
    /// </summary>
    private wZ get_index(wZ map, String index) {
      if (qd.Ft(index) || index.Equals("*")) {
        return map;
      }

      int i = -1;
      if (index.StartsWith("last()")) {
        i = map.R().B() - 1;
        if(index.Length > 6) {
          try {
            i -= qd.yx(index.Substring(7));
          } catch(System.Exception) {
            throw new kU("JSON_EXTRACT", "Invalid index value specified.");
          }
        }
      } else {
        try {
          i = qd.yx(index);
        } catch (System.Exception) {
          throw new kU("JSON_EXTRACT", "Invalid index value specified.");
        }
      }

      // Both bounds are checked here before the index is passed on to map.X.
      if (i < 0 || i >= map.R().B()) {
        throw new kU("JSON_EXTRACT", "Invalid index value specified.");
      }

      return map.X(i);
    }

    /// <summary>
    /// A leaf gives its K value and an object is serialized through w. An array whose first child
    /// is a leaf gives the children's K values joined by commas without spaces; other arrays go
    /// through w, and any other node type gives null.
    /// </summary>
    private string getToken(wZ map) {
      String token = null;

      if(map.D() == we<wZ>.amb) {
        if(token == null)
          token = "";

        return token + map.K();
      }

      if(map.D() == we<wZ>.g) {
        if(token == null)
          token = "";

        lYJ builder = new lYJ();
        map.w("", builder, false);
        token += builder.ToString();

        return token;
      }

      if (map.D() == we<wZ>.braretec) {
        if(token == null)
          token = "";

        // Verify if is a simple list
        if(map.R().B()>0 && map.X(0).D() == we<wZ>.amb) {
          foreach(wZ tkn in map.R()) {
            if(token.Length > 0) {
              token += ",";
            }
            token += tkn.K();
          }
        } else {
          lYJ builder = new lYJ();
          map.w("", builder, false);
          token += builder.ToString();
        }

      return token;
      }

      return null;
    }

    /// <summary>
    /// Follows key through the reader's own path API, recursing to rebuild arrays as "[a, b]" and
    /// objects as "{name: value}" with unquoted names. A false l(key) gives null, and an unknown
    /// type code throws kU, which Ld logs.
    /// </summary>
    private string json_extract(dn reader, string key) {

      if (!reader.l(key)) {
        return null;
      }

      reader.Q(key);
      int jsonType = reader.R();

      // Simple array
      if (jsonType == 1) {
        lYJ array = new lYJ();
        array.Fm("[");

        bool first = true;

        int count = reader.v();
        for (int i=0;i<count;i++) {
          if(first) {
            first = false;
          } else {
            array.Fm(", ");
          }

          // Key is reselected before each element because the recursive call issues Q on the child
          // path.
          reader.Q(key);

          string val = json_extract(reader, key + "[" + i + "]");

          array.Fm(val);
        }

        array.Fm("]");

        return array.ToString();
      }
      // Value
      if(jsonType == 2) {
        return reader.I();
      }
      // Object
      if(jsonType == 0) {
        lYJ obj = new lYJ();
        obj.Fm("{");
        bool first = true;

        int count = reader.v();
        for (int i=0;i<count;i++) {
          if(first) {
            first = false;
          } else {
            obj.Fm(", ");
          }
          reader.Q(key);

          string propertyKey = reader.M(i);
          // The child path appends the name quoted in brackets, for example "['title']", to
          // reader.D().
          String val = json_extract(reader, reader.D() + "['" + propertyKey + "']");

          obj.Fm(propertyKey).Fm(": ").Fm(val);
        }

        obj.Fm("}");

        return obj.ToString();
      }

      // String, Integer, Float
      if(jsonType == 3 || jsonType == 5 || jsonType == 4) {
        return reader.I();
      }


      throw new kU("JSON_EXTRACT", "Unsupported json type");
    }

    #endregion

    #region ld

    /// <summary>
    /// A value wrapped in double quotes is typed ame and loses its quotes; any other value is typed
    /// amd. ar later stores the result.
    /// </summary>
    public void aL(string value) {
      if (value[0] == '"' && value[value.Length - 1] == '"') {
        queryValueType = we<wZ>.ame;
        value = lle.R(value, 1, value.Length - 1);
      } else {
        queryValueType = we<wZ>.amd;
      }

      queryValue = qd.Fl(value);
    }

    /// <summary>
    /// An empty value appends the pending scalar as an unnamed leaf. "}" climbs out of an object
    /// that aS created inside an array. Any other text except "]" writes the pending value and type
    /// into the current node and climbs to its parent.
    /// </summary>
    public void ar(string value) {
      try {
        if (qd.Ft(value)) {
          currentKeyMap.I(new wZ(we<wZ>.amb, "", queryValue, queryValueType));
        } else if (value.Equals("}")) {
          // End of object
          if (currentKeyMap.j() != null && currentKeyMap.j().D() == we<wZ>.braretec) {
            currentKeyMap = currentKeyMap.j();
          }
        } else if (!value.Equals("}") && !value.Equals("]")) {
          currentKeyMap.A(queryValueType);
          currentKeyMap.B(queryValue);
          currentKeyMap = currentKeyMap.j();
        }
      } catch (kU) {
      }
    }

    /// <summary>
    /// The first call only creates the "json" root. After that, "[" marks the current node as an
    /// array, "{" adds an object child under an array or marks the current node as an object, and
    /// any other value becomes a lowercased child that the cursor enters. A kU here is swallowed so
    /// parsing goes on.
    /// </summary>
    public void aS(string value) {
      try {
        if(currentKeyMap == null) {
          keyMap = new wZ(we<wZ>.g, "json", "");
          currentKeyMap = keyMap;
          return;
        }

        if (value.Equals("[")) {
          currentKeyMap.T(we<wZ>.braretec);
        } else if (value.Equals("{")) {
          if(currentKeyMap.D() == we<wZ>.braretec) {
            wZ subkey = new wZ(we<wZ>.g);

            subkey.K(currentKeyMap);
            currentKeyMap.I(subkey);
            currentKeyMap = subkey;
          } else {
            currentKeyMap.T(we<wZ>.g);
          }
        } else {
          wZ subkey = new wZ(we<wZ>.amb, value.ToLower());

          subkey.K(currentKeyMap);
          currentKeyMap.I(subkey);
          currentKeyMap = subkey;
        }
      } catch (kU) {
      }
    }

    /// <summary>
    /// The remaining ld callbacks do nothing; only aS, aL and ar shape the tree.
    /// </summary>
    public void ai(int index, string value) {
    }

    public void ab(string value) {
    }

    public void aE(string value) {
    }

    public void q() {
    }

    public void N() {
    }
    #endregion
  }
}
