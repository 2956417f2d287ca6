/*
 * Parses one LDAP schema definition string, such as an objectClasses value, into its OID, names,
 * superior, matching rules, usage, kind and MAY and MUST attribute sets. ParseDefinition walks
 * space-separated tokens and buffers values until the next keyword or flag. It then passes the
 * joined value to parseValue, which stores it by keyword. The keyword and flag lists are filled by
 * the static constructor before any parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EvdeFen.Sql;

namespace QueryRewriting {
  internal class LdapSchemaDefinition {
    /// <summary>
    /// Keywords that introduce a value; each needs a matching case in parseValue, whose default
    /// case throws.
    /// </summary>
    public static string[] AttributeKeywords;
    public static string[] FlagKeywords;
    private string oid = null;
    private string name = null;
    private string secondName = null;
    private string desc = null;
    private ValueList<string> aliases = new ValueList<string>();
    private string sup = null;
    private HashSet<string> musts = new HashSet<string>();
    private string equality = null;
    private string ordering = null;
    private string substr = null;
    private bool obsolete = false;
    private HashSet<string> mays = new HashSet<string>();
    private string usage = "";
    private string type = "";
    private long maxLength = -1;
      
    public LdapSchemaDefinition() {}
     
    /// <summary>
    /// Uses a fresh instance each time because ParseDefinition accumulates into the instance's
    /// fields and returns that same instance.
    /// </summary>
    public static LdapSchemaDefinition Parse(string decl) {
      LdapSchemaDefinition spec = new LdapSchemaDefinition();
      LdapSchemaDefinition ret = spec.ParseDefinition(decl);
      return ret;
    }

    public LdapSchemaDefinition ParseDefinition(string decl) {

      string[] tokens = StringUtil.Split(StringUtil.Trim(decl), " ");
      string keyword = null;
      ValueList<string> sb = new ValueList<string>();
      for (int i = 1; i < tokens.Length; i++) {
		  if (oid == null && !StringUtil.IsNullOrEmpty(tokens[i])) {
				oid = tokens[i];
				continue;
		  }
		  if (StringUtil.ArrayContains(FlagKeywords, tokens[i], false)) {
				if (sb.GetCount() > 0) {
					parseValue(keyword, StringUtil.Join(" ", sb));
					sb.Clear();
					// After a flag the keyword is cleared, so stray tokens up to the next keyword
					// are buffered but then dropped by parseValue's empty-keyword check; the reset
					// only happens when something was buffered.
					keyword = "";
				}
				switch (tokens[i]) {
					case "OBSOLETE":
						obsolete = true;
						break;
					// These flags are accepted and discarded.
					case "SINGLE-VALUE"://ignored
					case "NO-USER-MODIFICATION"://ignored
						break;
					case "STRUCTURAL":
					case "ABSTRACT":
					case "AUXILIARY":
						type = tokens[i];
						break;
					default:
						throw ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetCode(0).SetMessage("LDAP parsing failed to parse attribute flag").SetProperty("Attribute Flag", tokens[i]).BuildWithSource());
				}
		  } else if (StringUtil.ArrayContains(AttributeKeywords, tokens[i], false)) {
				if (sb.GetCount() > 0) {
					parseValue(keyword, StringUtil.Join(" ", sb));
					sb.Clear();
				}
				keyword = tokens[i];
		  } else if (i < tokens.Length - 1 || tokens[i] != ")") {
				sb.Add(tokens[i]);
		  }
      }
      // Flushes the value of the final keyword, since no later keyword or flag is left to trigger
      // the flush.
      if (sb.GetCount() > 0) {
			parseValue(keyword, StringUtil.Join(" ", sb));
      }
      return this;
	}

    private void parseValue(string keyword, string value) {
      value = StringUtil.Trim(value);
      // Values seen before any keyword, or after a flag, arrive with a null or empty keyword and
      // are ignored.
      if (StringUtil.IsNullOrEmpty(keyword)) {
		  return;
	  }
      switch (keyword) {
      case "NAME":
		if (StringUtil.Contains(value, "'") && !StringUtil.Contains(value, "(")) {
			name = StringUtil.Trim(StringUtil.SubstringBefore(value, " ")).Trim('\'');
		} else if (StringUtil.Contains(value, "(")) {
			// Records the positions of up to four apostrophes: the first quoted string becomes the
			// name and, when a second quoted string is closed, the second name. For "( 'cn'
			// 'commonName' )" that gives cn and commonName; any further names are not kept.
			int[] aposes = new int[4];
			int aposIndex = 0;
			for (int i = 0; i < value.Length; i++) {
				if (value[i] == '\'') {
					aposes[aposIndex] = i;
					aposIndex += 1;
					if (aposIndex > 3) {
						break;
					}
				}
			}
			name = StringSlice.Substring(value, aposes[0] + 1, aposes[1]);
			if (aposIndex > 3) {
				secondName = StringSlice.Substring(value, aposes[2] + 1, aposes[3]);
			}
		} else {
			name = value;
		}
		break;
	  case "DESC":
		this.desc = value;
		break;
	  case "SUP":
		this.sup = value;
		break;
	  case "EQUALITY":
		this.equality = value;
		break;
	  case "ORDERING":
		this.ordering = value;
		break;
	  case "SUBSTR":
		this.substr = value;
		break;
	  case "USAGE":
		this.usage = value;
		break;
	  case "MAY":
		if (value.Contains("(")) {
			// A parenthesized list is cut at the first ')' and split on " $ ", and each entry is
			// trimmed and cut at its first space. Unlike MUST, which tests StartsWith, this branch
			// tests Contains.
			string[] mayArr = StringUtil.Split(StringSlice.Substring(value, 1, value.IndexOf(")")), " $ ");
			for (int i = 0; i < mayArr.Length; i++) {
				this.mays.Add(StringUtil.SubstringBefore(StringUtil.Trim(mayArr[i]), " "));
			}
		} else {
			string[] mayArr = value.Split(new string[] {" $ "} , StringSplitOptions.None);
			for (int i = 0; i < mayArr.Length; i++) {
				this.mays.Add(mayArr[i]);
			}
		}
		break;
	  case "MUST":
		if (value.StartsWith("(")) {
			string[] mustArr = StringUtil.Split(StringSlice.Substring(value, 1, value.IndexOf(")")), " $ ");
			for (int i = 0; i < mustArr.Length; i++) {
				this.musts.Add(StringUtil.Trim(mustArr[i]));
			}
		} else {
			// A single unparenthesized MUST value is added whole.
			this.musts.Add(value);
		}
		break;
	  case "SYNTAX"://ignored
		break;
	  default:
		// A keyword with no case here throws.
		throw ExceptionFactory.NewErrorException(new ErrorRecord.ErrorRecordBuilder().SetCode(0).SetMessage("LDAP parsing failed to find matching value type").SetProperty("Attribute Field", value).BuildWithSource());
      }
    }

    public string GetKind() {
      string retstr = type;
      return retstr;
    }
    public string GetName() {
      string retstr = name;
      return retstr;
    }
    public string GetSuperior() {
      string retstr = sup;
      return retstr;
    }
    public HashSet<string> GetMayAttributes() {
      // Returns the live set, so a caller's changes alter this definition; the Add methods below
      // merge through the same set, so duplicate names collapse.
      HashSet<string> retarr = mays;
      return retarr;
    }
    public void AddMayAttribute(string name) {
      this.mays.Add(name);
    }
    public void AddMayAttributes(HashSet<string> mays) {
	    foreach (string may in mays) {
		    this.AddMayAttribute(may);
	    }
    }
    public HashSet<string> GetMustAttributes() {
      HashSet<string> retarr = musts;
      return retarr;
    }
    public void AddMustAttribute(string name) {
      musts.Add(name);
    }
    public void AddMustAttributes(HashSet<string> musts) {
	    foreach (string must in musts) {
		    this.AddMustAttribute(must);
	    }
    }
    /// <summary>
    /// Runs before Parse can be used, so the keyword arrays are never null during parsing.
    /// </summary>
    static LdapSchemaDefinition() {
      string[] arr = new string[10];
      arr[0] = "NAME";
      arr[1] = "DESC";
      arr[2] = "SUP";
      arr[3] = "EQUALITY";
      arr[4] = "ORDERING";
      arr[5] = "SUBSTR";
      arr[6] = "SYNTAX";
      arr[7] = "USAGE";
      arr[8] = "MAY";
      arr[9] = "MUST";
      AttributeKeywords = arr;

      arr = new string[6];
      arr[0] = "AUXILIARY";
      arr[1] = "ABSTRACT";
      arr[2] = "OBSOLETE";
      arr[3] = "SINGLE-VALUE";
      arr[4] = "NO-USER-MODIFICATION";
      arr[5] = "STRUCTURAL";
      FlagKeywords = arr;
      
    }
  }
}
