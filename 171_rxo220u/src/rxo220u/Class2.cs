/*
 * Turns a search value into a typed filter criterion and reads the XML parts of a spreadsheet
 * package as streams of element callbacks. WJk.i picks a criterion class from the value's runtime
 * type, or from a string after a leading comparison operator from WJZ is split off; each
 * criterion's ta then tests a cell value by passing either a numeric difference to WJZ.q or a
 * regex match to WJZ.h. Each Wcp subclass registers with the package, names its part through tF,
 * and receives element starts and ends with any namespace prefix removed. Character data goes into
 * the shared buffer dsr only while dss is set. WcX finds its part through WcV.G and Wcn.m, so
 * those two parsers must already hold the workbook's sheets and relationships, and WcX then hands
 * out cells chunk by chunk through q. WcI parses and formats A1 references and ranges.
 */
using System;
using System.Resources;
using Microsoft.VisualBasic;

namespace rxo220u
{
	/// <summary>
	/// Has one static factory; every criterion it can return (Wcc, WcJ, WcS, WcW) implements WcY
	/// and tests a cell value through ta.
	/// </summary>
	sealed class WJk { /* builds filter criteria from search values */
		
		/// <summary>
		/// Boxed bool, double and WJR values become criteria with the empty operator dso, which q
		/// and h treat as equality. Any other value is converted to text, and its leading operator
		/// is split off. The rest is then tried as a bool, then as a number, then as a date, and in
		/// the end kept as text. For example, "&gt;=10" yields operator J with text "10", which
		/// becomes WcJ(J, 10) once the bool parse has rejected it.
		/// </summary>
		public static WcY i(object value, bool option) { /* the search value */
		    string text; /* the search value as a string */
		    WJZ op; /* the { '', '=', '<>', '<=', '<', '>', '>=' } operation to apply */
		    bool[] boolResult;
		    double[] numberResult;
			WJR date;
			WcY criterion; /* the filter criterion */
			// A boxed value has only one runtime type, so the order of the bool, double and WJR
			// checks does not change the result; only other types reach the string path.
			bool test = (bool)(value is bool);
			if (test) {
				criterion = new Wcc(WJZ.dso, (bool)value);
			} else {
				test = (bool)(value is double);
				if (test) {
					criterion = new WcJ(WJZ.dso, (double)value, option);
				} else {
					test = (bool)(value is WJR);
					if (test) {
						criterion = new WcS(WJZ.dso, (WJR)value);
					} else {
						text = (string)(WJO.m(value));
						op = WJZ.E((string)(text)); /* split the leading operator from the value */
						// A reference comparison is enough, because the constructor of WJZ is
						// private and E only returns the static instances. The operator symbol is
						// cut off only when one was found: "<>abc" gives v, whose symbol has
						// length 2, which leaves "abc".
						test = (object)op == (object)WJZ.dso;
						if (!(test)) {
							text = (string)(cuZ.l((string)(text), (int)(op.V().Length)));
						}
						// One-element arrays act as out parameters; WJO.C and WJO.n write the
						// parsed value into element 0 when they return true.
						bool[] parsedBool = new bool[1];
						boolResult = parsedBool;
						test = (bool)(WJO.C((string)(text), (bool[])boolResult, (bool)(option), false, false, false, (bool)(true))); /* try parsing the value as bool */
						if (test) {
							criterion = new Wcc(op, boolResult[0]);
						} else {
							double[] parsedNumber = new double[1];
							numberResult = parsedNumber;
							test = (bool)(WJO.n((object)(text), (double[])numberResult, (bool)(option), false, true, false, (bool)(true), false)); /* try parsing the value as number */
							if (test) {
								criterion = new WcJ(op, numberResult[0], (bool)(option));
							} else {
								// A null from WJR.Y means the text is not a date, so the code
								// falls through to the text criterion.
								test = (date = WJR.Y((string)(text))) == null; /* try parsing the value as date */
								if (!(test)) {
									criterion = new WcS(op, date);
								} else {
									// The text criterion always ignores case and anchors wildcard
									// patterns at the start of the cell text. It receives the text
									// with its operator already removed.
									criterion = new WcW(op, text, true, true);
								}
							}
						}
					}
				}
			}
			return criterion;
		}
	}
	/// <summary>
	/// A comparison operator limited to the seven static instances below, with codes 0 to 6. Code 0
	/// (no operator) and code 1 ("=") behave the same in h and q.
	/// </summary>
	sealed class WJZ {
	  private int code;
	  private string symbol;
	  
	  private WJZ(int code, string symbol) {
	    this.code = code;
	    this.symbol = symbol;
	  }
	  
	  public int w() { /* operator code */
		int result = (int)(code);
	    return result;
	  }
	    
	  public string V() { // operator symbol
		string result = (string)(symbol);
	    return result;
	  }
	  
	  /// <summary>
	  /// Maps a wildcard regex match to a result. Codes 0 and 1 return the match, and code 2
	  /// inverts it. Any relational code returns false, so "&lt;", "&lt;=", "&gt;" and "&gt;="
	  /// never match a wildcard pattern.
	  /// </summary>
	  public bool h(bool matched) {
		bool result;
		switch (code) {
			case 0:
			case 1:
				result = (bool)(matched);
				break;
			case 2:
				result = (bool)(!(matched));
				break;
			default:
				result = (bool)(false);
				break;
		}
	    return result;
	  }
	  
	  /// <summary>
	  /// Callers pass cell value minus operand, and the sign decides the result. With operand 10
	  /// and cell 7, the difference is -3, so K ("&gt;") gives false and i ("&lt;") gives true.
	  /// Codes outside 0 to 6 give false.
	  /// </summary>
	  public bool q(double difference) {
		bool result;
		switch (code) {
			case 0:
		    case 1:
                result = (bool)(difference == 0 ? true : false);
                break;
			case 2:
				result = (bool)(!(difference == 0 ? true : false));
				break;
			case 4:
                result = (bool)(difference < 0 ? true : false);
                break;
		    case 3:
				result = (bool)(difference <= 0 ? true : false);
                break;
			case 5:
                result = (bool)(difference > 0 ? true : false);
                break;
			case 6:
				result = (bool)(difference >= 0 ? true : false);
				break;
			default:				
				result = (bool)(false);
				break;
		}
	    return result;
	  }
	  
	  /// <summary>
	  /// Looks at no more than the first two characters. "&lt;=5" gives U, "&lt;&gt;5" gives v,
	  /// "&lt;5" gives i, "&gt;=5" gives J, "&gt;5" gives K and "=5" gives A. Empty text, or text
	  /// starting with any other character, gives dso. Only the first character is checked for "=",
	  /// so "=&gt;" is A.
	  /// </summary>
	  public static WJZ E(string text) { /* parse the leading operator of a search value */
        int length = (int)(text.Length);
        WJZ result;
		if (length == 0) {
			result = dso;
		} else {
			switch (text[0]) {
				case '=':
					result = A;
					break;
				case '>':
					if (length > 1 && text[1] == '=') {
						result = J;
					} else {
						result = K;
					}
					break;
				case '<':
					if (length > 1 && text[1] == '=') {
						result = U;
					} else if (length > 1 && text[1] == '>') {
						result = v;
					} else {
						result = i;
					}
					break;
				default:
					result = dso;
					break;
			}
		}
	    return result;
	  }
	  /// <summary>
	  /// The codes here are the case labels used by h, q and the criteria's ta methods.
	  /// </summary>
	  public static WJZ dso = new WJZ(0, ""); // no operator
	  public static WJZ A = new WJZ(1, "="); // equals
	  public static WJZ v = new WJZ(2, "<>"); // not equals
	  public static WJZ U = new WJZ(3, "<="); // smaller than or equals
	  public static WJZ i = new WJZ(4, "<"); // smaller than
	  public static WJZ K = new WJZ(5, ">"); // greater than
	  public static WJZ J = new WJZ(6, ">="); // greater than or equals
	}
	/// <summary>
	/// A numeric criterion that compares a cell against operand after parsing the cell with WJO.n,
	/// using the same option flag that was used to parse the search value.
	/// </summary>
	sealed class WcJ : WcY {
	  private bool option;
	  private WJZ operation; // search operation
	  private double operand;
	  
	  public WcJ(WJZ operation, double operand, bool option) {
	    this.operation = (WJZ)(operation);
		this.operand = (double)(operand);
		this.option = (bool)(option);
	  }
	  
	  /// <summary>
	  /// A string cell is not rejected outright. With no operator or "=", it still goes to the
	  /// numeric parse; with "&lt;&gt;" it matches at once; with any relational operator it fails.
	  /// For example, with operand 10, operator J and cell 12, q gets 2 and returns true.
	  /// </summary>
	  public bool ta(object cellValue) {
		double[] parsed = new double[1];
		bool result;
		bool test = (bool)(cellValue is string);
		if (test) {
			switch (operation.w()) {
				case 0:
				case 1:
					break;
                case 2:
					return true;
		        default:
                    return false;
			}
	    }
	    // A cell that WJO.n cannot read as a number never matches, even under "<>".
	    test = (bool)(WJO.n(cellValue, parsed, option, false, true, false, true, false)); /* parse the value as a number */
		if (!test) {
            result = false;
	    } else {
			result = (bool)(operation.q(parsed[0] - operand));
	    }
	    return result;
	  }
	}
 	/// <summary>
 	/// A boolean criterion that stores its value as 0 or 1, so comparisons become an integer
 	/// difference passed to q.
 	/// </summary>
 	sealed class Wcc : WcY {
	  private WJZ operation; // search operation
	  private int value;
	  
	  public Wcc(WJZ operation, bool value) {
	    this.operation = (WJZ)(operation);
		this.value = (int)(value ? 1 : 0);
	  }
	
	  /// <summary>
	  /// Only boxed bool cells can match. With stored false and a true cell under K, the difference
	  /// is 1 - 0 = 1, so the result is true.
	  /// </summary>
	  public bool ta(object cellValue) {
        bool flag;
		int number;
        bool result;
		bool test = (bool)(cellValue is bool);
		if (test) {
			flag = (bool)((bool) cellValue);
			number = (int)(flag ? 1 : 0);
			result = (bool)(operation.q(number - value));
        } else {
            result = (bool)(false);
        }
	    return result;
	  }
	}
	
	/// <summary>
	/// A date criterion that keeps only the serial from WJR.T and compares the cell's serial
	/// against it.
	/// </summary>
	sealed class WcS : WcY {
	  private WJZ operation; // search operation
	  private int serial;
	  
	  /// <summary>
	  /// The date is dereferenced, so it must not be null; WJk only passes a non-null WJR.
	  /// </summary>
	  public WcS(WJZ operation, WJR date) {
	    this.operation = (WJZ)(operation);
		serial = (int)(date.T());
	  }
	  
	  /// <summary>
	  /// Only WJR cells are compared. The test returns false when the stored serial equals the
	  /// serial of WJR.s or WJR.g, or when the cell is one of those two instances, which are
	  /// compared by reference.
	  /// </summary>
	  public bool ta(object cellValue) {
        int other;
        bool result;
		bool test = (bool)(cellValue is WJR);
	    if (test) {
            test = (bool)(serial != WJR.s.T() && serial != WJR.g.T() && cellValue != (object)WJR.g && cellValue != (object)WJR.s);
            if (test) {
                other = (int)(((WJR) cellValue).T());
                result = (bool)(operation.q(other - serial));
            } else {
                result = false;
            }
        } else {
            result = false;
        }
        return result;
	  }
	}
	
	/// <summary>
	/// A text criterion. Patterns with "*" or "?" are matched through a regex; other patterns use a
	/// culture-sensitive CompareTo, or a substring search in E.
	/// </summary>
	sealed class WcW : WcY {
	  private WJZ operation; // search operation
	  private string pattern;
	  private System.Text.RegularExpressions.Regex regex;
	  private bool anchorStart;
	  private bool ignoreCase;
	  
	  /// <summary>
	  /// With ignoreCase set, the pattern is lowercased here and each cell text is lowercased in ta
	  /// and E, so both sides use the same ToLower.
	  /// </summary>
	  public WcW(WJZ operation, string text, bool ignoreCase, bool anchorStart) {
	    this.operation = (WJZ)(operation);
		this.ignoreCase = (bool)(ignoreCase);
	    if (ignoreCase) {
			text = text.ToLower();
		}
	    pattern = (string)(text);
		this.anchorStart = (bool)(anchorStart);
	    // Relational operators (codes 3 to 6) never get a regex, so for them ta always compares
	    // whole strings.
	    switch (operation.w()) {
			case 0:
			case 1:
			case 2:
			    regex = BuildRegex();
			    break;
	    }
	  }
	  
	  /// <summary>
	  /// "?" becomes ".", and "*" becomes ".*". "~*" and "~?" become escaped literals, and a "~"
	  /// followed by anything else stays literal. Regex metacharacters are escaped. For example,
	  /// "a*b?" with anchorStart becomes "^a.*b.". Singleline lets "." match newlines. The result
	  /// is null when no wildcard flag was set.
	  /// </summary>
	  private System.Text.RegularExpressions.Regex BuildRegex() { /* create a regex from the wildcard pattern */
		ckS builder = new ckS();
		bool wildcard; /* pattern holds wildcards */
		int index; /* char index */
		char ch;
		System.Text.RegularExpressions.Regex result;
		if (anchorStart) {
			builder.Mg("^"); /* match begin of value only */
		}
        wildcard = false;
        for (index = 0; index < pattern.Length; index++) {
			ch = (char)(pattern[index]);
            switch (ch) {
				case '?':
			        wildcard = true;
	                builder.Mg('.');
			        break;
		        case '*':
		            wildcard = true;
		            builder.Mg(".*");
		            break;
		        // An escaped wildcard also sets the flag, so a pattern such as "5~*" still gets a
		        // regex, which matches the literal star.
		        case '~':
		            if (index + 1 < pattern.Length && (pattern[index + 1] == '*' || pattern[index + 1] == '?')) {
						wildcard = true;
						builder.Mg("\\").Mg(pattern[index + 1]); /* escaped wildcard */
						index++;
					} else {
						builder.Mg("~");
					}
				    break;
				case '$':
				case '(':
				case ')':
				case '+':
				case '.':
				case '/':
				case '[':
				case '\\':
				case ']':
				case '^':
				case '{':
				case '|':
				case '}':
			        builder.Mg("\\").Mg(ch); /* escape regex special char */
			        break;
		        default:
				    builder.Mg(ch);
				    break;
		    }
		}
		if (wildcard) {
		    result = new System.Text.RegularExpressions.Regex(builder.ToString(), System.Text.RegularExpressions.RegexOptions.Singleline);
		} else {
		    result = null; /* no wildcards, so no regex needed */
		}

		return result;
	  }
	  
	  /// <summary>
	  /// A null cell matches only under no operator or "=", and only when the pattern is empty. Any
	  /// other non-string cell never matches.
	  /// </summary>
	  public bool ta(object cellValue) {
	    string text;
		bool result;
  		if (cellValue == null) {
			switch (operation.w()) {
				case 0:
				case 1:
				    return pattern.Length == 0;
                default:
                    return false;
			}
		}
		bool test = (bool)(cellValue is string);
  		if (!test) {
            result = false;
        } else {
			text = (string)cellValue;
			if (ignoreCase) {
				text = text.ToLower();
			}
			// An empty cell text with an empty pattern is decided by the operator alone: codes 0
			// and 2 give true, and every other code gives false.
			test = (bool)(text.Length == 0 && pattern.Length == 0);
			if (test) {
				switch (operation.w()) {
					case 0:
						return true;
					case 1:
	                   return false;
	                case 2:
	                   return true;
			        default:
                       return false;
				}
			}
			if (this.regex != null) { // the pattern holds wildcards
				result = (bool)(operation.h(this.regex.IsMatch(text)));
			} else { /* plain literal comparison */
		        // Only the sign of CompareTo matters. With pattern "b" and cell "c" under K, the
		        // result is positive, so the cell matches. Code 0 without wildcards therefore
		        // needs the whole text to equal the pattern.
		        result = (bool)(operation.q((double)(text.CompareTo((string)(pattern)))));
			}
        }
	    return result;
	  }
	
	  /// <summary>
	  /// Returns the position of the first match at or after start, or -1. It also returns -1 when
	  /// WJO.d accepts the text or start lies outside 0 to Length-1. Positions refer to the
	  /// lowercased text when ignoreCase is set.
	  /// </summary>
	  public int E(string text, int start) { // position of the next match
        System.Text.RegularExpressions.MatchCollection matches;
		int result;
        bool test = (bool)(WJO.d(text) || start < 0 || start >= text.Length);
  		if (test) {
			result = -1;
		} else {
		    if (ignoreCase) {
		    	text = text.ToLower();
		    }
		    // Relational operators and plain patterns both lack a regex, so they both use this
		    // culture-sensitive IndexOf.
		    if (this.regex == null) { /* plain literal substring search */
		    	result = text.IndexOf((string)(pattern), (int)(start));
		    } else {
		        matches = (System.Text.RegularExpressions.MatchCollection)(this.regex.Matches(text, (int)(start))); 
		        test = (bool)(matches.Count > 0);
		        if (!(test)) {
					result = -1;
		        } else {
		            result = (int)(matches[0].Index);
		        }
		    }
		}
	    return result;		
	  }
	}
	/// <summary>
	/// Holds the package, the AIf parser built with this object as its handler, the character
	/// buffer dsr and the capture flag dss. Subclasses override only oN and oe and switch dss to
	/// choose which text to keep.
	/// </summary>
	abstract class Wcp : Wh, WcB { /* base handler for the package part parsers */
	  protected internal WSe G;
	  protected internal AIf L; /* the parser */
	  protected internal ckS dsr; /* captured character data */
	  protected internal object Y;
	  protected internal bool dss; /* capture character data */
	   
	  /// <summary>
	  /// Registers the handler with the package through G.f before the parser is created and
	  /// configured. The handle is kept in Y and also passed to the parser.
	  /// </summary>
	  protected internal Wcp(WSe package, object handle) {
	    G = (WSe)(package);
		G.f(this);
		Y = (object)(handle);
		L = new AIf((Wh)this, handle);
		L.AV("CacheContent=false");
		L.AV("CheckPendingException=false");
		L.A(false);
		L.G(false);
		dsr = new ckS();
		dss = false;
	  }
	  
	  /// <summary>
	  /// Asks the package to go on through G.Ps.
	  /// </summary>
	  public virtual void p() {
		G.Ps();
	  } 
	  
	  public void te(string text) {
		L.Ax(text);
	  } 
	  
	  /// <summary>
	  /// The base element hooks do nothing; each part parser overrides them.
	  /// </summary>
	  public virtual void oN(string elementName, bool isEmpty) { // element start
	  }
	  
	  public virtual void oe(string elementName, bool isEmpty) { // element end
	  }
	
	  /// <summary>
	  /// These callbacks ignore their arguments and do nothing in this class.
	  /// </summary>
	  public void sN(string text) {
	  }
	 
	  public void se(string text) {
	  }

	  public void ss(int code, string text) {
	  }

      public void sW(string prefix, string[] values) {
	  }
	
	  public void sr(string prefix) {
	  }
	  
	  public void sv(string text) {
	  }
	
	  public void sD(string first, string second) {
	  }
	
	  public void sI(string first, string second) {
	  }
	  
	  /// <summary>
	  /// Everything up to and including the first colon is removed, so "x:sheet" reaches oN as
	  /// "sheet"; subclasses compare local names only. The namespace and qualified name are not
	  /// used.
	  /// </summary>
	  public void I(string namespaceUri, string elementName, string qualifiedName, bool isEmpty) {
	  	int colon = elementName.IndexOf(":");
	  	if (colon >= 0) {
	  		elementName = cuZ.l(elementName, colon + 1);
	  	}
	  	oN(elementName, isEmpty);
	  }
	  
	  public void D(string namespaceUri, string elementName, string qualifiedName, bool isEmpty) {
	  	int colon = elementName.IndexOf(":");
	  	if (colon >= 0) {
	  		elementName = cuZ.l(elementName, colon + 1);
	  	}
	  	oe(elementName, isEmpty);
	  }
	  
	  /// <summary>
	  /// Character data and the text passed to so both go to the same buffer, and only while dss is
	  /// set.
	  /// </summary>
	  public virtual void sa(string text) {
		if (dss) {
			dsr.Mg(text);
		}
	  } 
	  
	  public virtual void so(string text) {
		if (dss) {
			dsr.Mg(text);
		}
	  }

      /// <summary>
      /// Disposes the parser before notifying the package through PL.
      /// </summary>
      public void C() {
        L.Dispose();
		G.PL();
	  } 
	}
	/// <summary>
	/// Each sheet element adds one entry, in document order, to three parallel lists, so one index
	/// links name, sheetId and relationship id. Names are stored upper-cased after WSd.Ph, which
	/// makes sheet lookups case-insensitive. Visible defined names are collected into definedNames.
	/// </summary>
	class WcV : Wcp, Wcd, WcQ, Wcl { /* workbook.xml parser */
	  private cud<string> sheetNames;
	  private cud<string> sheetIds; // list of sheetId
	  private cud<string> relationIds; // list of relationship id
	  private WSl definedNames;
	  private string definedName;
	  private string localSheetId;
	  private string hidden;
	  private bool date1904 = false;
	  
	  /// <summary>
	  /// Names the workbook part through tF before the lists and the defined-name table are
	  /// created.
	  /// </summary>
	  public WcV(WSe package, object handle) : base(package, handle) {
	    base.G.tF("xl/workbook.xml");
		sheetNames = new cud<string>();
		sheetIds = new cud<string>();
		relationIds = new cud<string>();
		this.definedNames = new WSl(this);
		this.definedNames.v = true;
		this.definedNames.b(this);
	  }
	  
	  /// <summary>
	  /// Throws 553 when pO.YF accepts the name, or when no stored name equals its upper-cased
	  /// form. For example, "data" finds a sheet stored as "DATA".
	  /// </summary>
	  public string G(string sheetName) { // relationship id of a sheet
		int index;
		string result;
        bool test = (bool)(!(pO.YF(sheetName)));
  		if (!test) {
			throw new WWf(553, "You must specify a sheet name");
	  	}
        index = (int)(sheetNames.IndexOf((string)(sheetName.ToUpper())));
		test = (bool)(index > -1);
  		if (test) {
			result = (string)(relationIds.A(index));
	  	} else {
			throw new WWf(553, "Sheet not exist: " + sheetName);
	  	}
		return result;
	  } 
	  
	  /// <summary>
	  /// The text inside a definedName element is its reference, so capture starts here. Capture is
	  /// only switched on inside definedName, so the buffer holds only that element's text.
	  /// </summary>
	  public override void oN(string elementName, bool isEmpty) {
	    bool test = (bool)(elementName.Equals("sheet"));
		if (test) {
			sheetNames.Add((string)(WSd.Ph((string)(L.AQ((string)("name")))).ToUpper()));
			sheetIds.Add((string)(L.AQ((string)("sheetId"))));
			relationIds.Add((string)(L.AQ((string)("id"))));
		} else {
		    test = (bool)(elementName.Equals("workbookPr"));
			if (test) {
				test = (bool)("1".Equals(L.AQ("date1904")) || "true".Equals(L.AQ("date1904")));
				if (test) { // use 1904 date system
			         this.date1904 = true;
	                 this.definedNames.dvo = true;
			    }
			} else {
			    test = (bool)(elementName.Equals("definedName"));
			    if (test) {
			        definedName = L.AQ("name");
				    localSheetId = L.AQ("localSheetId");
				    hidden = L.AQ("hidden");
	                dss = true; /* capture the cell reference */
			    }
			}
		}
	  }
	
	  /// <summary>
	  /// Capture is stopped and the buffer is cleared whether or not the name is hidden, so the
	  /// next name starts empty.
	  /// </summary>
	  public override void oe(string elementName, bool isEmpty) {
	    bool test = (bool)(elementName.Equals("definedName"));
		if (test) {
	        test = (bool)("1".Equals(hidden));
	        if (!test) { /* hidden names are skipped */
			    this.definedNames.Y(WSd.Ph(definedName), WSd.Ph(dsr.ToString()), true, localSheetId);
		    }
			dss = false; /* stop capturing the cell reference */
	        dsr.U(0); // reset string data
	    }
	  }
	  
	  public string q(string name) {
		string result = (string)(this.definedNames.T(name));
		return result;
	  } 
	  
	  public bool h() { // workbook uses the 1904 date system
		bool result = (bool)(this.date1904);
		return result;
	  } 
	  
	  /// <summary>
	  /// Returns -1 for an unknown name, for an id that pO.Qw turns into its default -1, and for
	  /// any exception, because the catch ignores it.
	  /// </summary>
	  public int to(string sheetName) { // sheet id of a sheet
        int index = (int)(sheetNames.IndexOf((string)(sheetName.ToUpper())));
		int result = -1;
		try {
			if (index > -1) {
				result = (int)(pO.Qw((string)(sheetIds.A(index)), -1));
			}
		} catch (System.Exception) {}
		return result;
	  }
	  
	  /// <summary>
	  /// Ids are matched as decimal text, and the name returned is the stored upper-case form; the
	  /// result is "" when the id is not found.
	  /// </summary>
	  public string tr(int sheetId) { // sheet name of a sheet id
        int index = (int)(sheetIds.IndexOf((string)("" + sheetId)));
		string result;
        bool test = (bool)(index > -1);
  		if (test) {
			result = (string)(sheetNames.A(index));
	  	} else {
			result = "";
	  	}
		return result;
	  }
	  
	  /// <summary>
	  /// Bounds are checked against the sheetIds list, which has the same count as sheetNames
	  /// because both grow together.
	  /// </summary>
	  public string tv(int index) { // sheet name at index
		string result;
        bool test = (bool)(index < 0 || index >= sheetIds.w());
  		if (test) {
			result = (string)("");
	  	} else {
			result = (string)(sheetNames.A(index));
	  	}
		return result;
	  } 
	  
	  /// <summary>
	  /// The limits are zero-based and the same for every sheet: row 1048575 is the last of
	  /// 1,048,576 rows, and column 16383 the last of 16,384 columns.
	  /// </summary>
	  public int tu(int sheet) { // maximum row index
		int result = (int)(1048575);
		return result;
	  } 
	  
	  public int tk(int sheet) { // maximum column index
		int result = (int)(16383);
		return result;
	  } 
	  
	  /// <summary>
	  /// These members return null or do nothing for the workbook part.
	  /// </summary>
	  public object HI(int sheet, int row, int column) {
		object result = (object)(null);
		return result;
	  }
	  public void Wc(int sheet, int row, int column, string value) {
	  }
	  
	  public void WB(int sheet, int row, int column, int count) {
	  }
	
	  public object tM(object[] args) {
		object result = (object)(null);
		return result;
	  } 
	 
	  public void HH(string sheet, string cell, string[] values) {
	  }
	}
	
	/// <summary>
	/// Reads a worksheet as a pull stream. oe queues complete cells in cells, and q hands them out
	/// one at a time, refilling the chunk through G.Ps when it runs out. Accessors read the cell
	/// that q selected last. Styles from col elements serve as a fallback for numeric cells that
	/// have no style.
	/// </summary>
	class WcX : Wcp {/* worksheet parser */
	  private string cellType; // cell type
	  private string cellStyle;
	  private string dimension; // worksheet dimension reference
	  private cup columnStyles; // styles of the col elements
	  private string sheetName;
	  /// <summary>
	  /// rowIndex is zero-based, cellPosition starts at -1 so the first q reads entry 0, and
	  /// phonetic is 1 only inside an rPh element.
	  /// </summary>
	  private int rowIndex = -1;
	  private int columnIndex = -1;
	  private cup cells = new cup(); // cells of the current chunk
	  private WcX.Sq currentCell = null;
	  private int cellPosition = -1;
	  private int phonetic = 0; // inside phonetic run information

	  /// <summary>
	  /// Resolves the part name before tF. Unknown sheets or relationship ids throw 553 from WcV.G,
	  /// Wcn.m or ResolvePartName.
	  /// </summary>
	  public WcX(WSe package, object handle, string sheetName, WcV workbook, Wcn relations) : base(package, handle) {
        string partName = this.ResolvePartName(sheetName, workbook, relations);
        G.tF(partName);
		columnStyles = new cup();
		this.sheetName = (string)(sheetName);
	  }
	  
	  /// <summary>
	  /// With three queued cells and cellPosition 2, the position moves to 3, which is past the
	  /// end, so a new empty chunk is started at position 0. Ps is then called until oe has queued
	  /// at least one cell or Ps returns false. On the first call the position goes from -1 to 0,
	  /// so any cells queued earlier by n are returned first.
	  /// </summary>
	  public bool q() { // move to the next cell
		this.cellPosition++;
		bool found;
		bool test = (bool)(this.cellPosition >= cells.O());
		if (!test) {
		    currentCell = (WcX.Sq)cells.R(this.cellPosition);
		    found = true; // have cell
		} else {
		    // Replacing the list drops cells that were already handed out before more elements are
		    // parsed.
		    cells = new cup(); // next chunk
		    this.cellPosition = 0;
		    do {
		        test = G.Ps();
		    } while (test && cells.O() <= 0);
		    test = cells.O() > 0;
		    if (!test) { // end of stream
		        currentCell = null;
		        found = false;
		    } else {
			    currentCell = (WcX.Sq)cells.R(this.cellPosition);
			    found = true; // have cell
		    }
		}
	 	return found;
	  } 

	  public string h() { // sheet name
		string result = (string)(sheetName);
		return result;
	  } 
	
	  public int Y() { // column of the current cell
		this.EnsureCurrentCell();
		int result = (int)(currentCell.s);
		return result;
	  } 
	
	  public int d() { // row of the current cell
        this.EnsureCurrentCell();
		int result = (int)(currentCell.d);
		return result;
	  } 

	  /// <summary>
	  /// Only "n" cells can be reported as "date". The cell's own style index is used first, with
	  /// style 0 when parsing or the lookup throws. Without a cell style, the column's style is
	  /// used when one is known. If the resulting mask is non-empty and WSd.PW accepts it, the type
	  /// is "date"; otherwise the raw type is returned.
	  /// </summary>
	  public string V(WcM styles) { // type of the current cell
		this.EnsureCurrentCell();
		string mask;
        object columnStyle;
		string type;
		bool test = (bool)("n".Equals(currentCell.W));
		if (test) {
			mask = null;
			test = (bool)(pO.YF(currentCell.G));
			if (!test) {
				try {
	                  mask = (string)(styles.R((int)(pO.Qw(currentCell.G, 0))));
	            } catch (System.Exception) {
					mask = (string)(styles.R(0));
	            }
			} else {
				test = (bool)(currentCell.s < columnStyles.O());
				if (test) {
					columnStyle = columnStyles.C(currentCell.s); // fall back to the column style
					if (columnStyle != null) {
						mask = (string)(styles.R((int)columnStyle));
					}
				}
			}
			if (!pO.YF(mask) && WSd.PW(mask)) {
				return "date";
			}
		}
		type = (string)currentCell.W;
		return type;
	  }

	  /// <summary>
	  /// For "s" cells with a value, the value is an index into the shared strings, so "3" returns
	  /// entry 3. A parse failure or lookup exception falls back to entry 0. Any other cell returns
	  /// its raw text.
	  /// </summary>
	  public string K(Wch sharedStrings) { // value of the current cell
	    this.EnsureCurrentCell();
		string result;
		bool test = (bool)(!("s".Equals(currentCell.W)) || pO.YF(currentCell.D));
  		if (!test) {
          try {
			  result = (string)(sharedStrings.h((int)(pO.Qw(currentCell.D, 0)))); // shared strings resolution
          } catch (System.Exception) {
			  result = (string)(sharedStrings.h(0));
  		  }
		} else {
			result = (string)(currentCell.D);
		}
		return result;
	  } 
	  
	  /// <summary>
	  /// Follows the same path as K, but reads the phonetic text of the shared string through q.
	  /// </summary>
	  public string E(Wch sharedStrings) { // phonetic value of the current cell
	    this.EnsureCurrentCell();
		string result;
		bool test = (bool)(!("s".Equals(currentCell.W)) || pO.YF(currentCell.D));
  		if (!test) {
          try {
			  result = (string)(sharedStrings.q((int)(pO.Qw(currentCell.D, 0)))); // shared strings resolution
          } catch (System.Exception) {
			  result = (string)(sharedStrings.q(0));
  		  }
		} else {
			result = (string)(currentCell.D);
		}
		return result;
	  }

	  /// <summary>
	  /// "r" on a row element is 1-based, so r="5" gives rowIndex 4, and parse errors are wrapped
	  /// in WWf. A c element clears the buffer, takes its column from WSd.h of its reference and
	  /// its type from "t", defaulting to "n". Text from v, from t outside rPh, and from extLst is
	  /// captured into the cell's buffer.
	  /// </summary>
	  public override void oN(string elementName, bool isEmpty) {
        string styleText, minText, maxText;
        int last, first, styleId, column;
        bool s = (bool)(elementName.Equals("row"));
        if (s) {
	        try {
			  rowIndex = (int)(pO.Qw((string)L.AQ("r"), 0) - 1); // index access >> 0..
		    } catch (System.Exception ex) {
			  throw new WWf(ex);
		    }
		} else {
		    s = (bool)(elementName.Equals("c"));
		    if (s) {
				dsr.U(0);
			    columnIndex = (int)(WSd.h((string) L.AQ("r")));
				cellType = L.AQ("t");
				s = (bool)(pO.YF(cellType));
				if (s) {
			        cellType = "n";
			    }
			    cellStyle = L.AQ("s");
			} else {
			    s = (bool)(elementName.Equals("v"));
			    if (s) {
                    dss = true;
			    } else {
			        s = (bool)(elementName.Equals("dimension"));
			        if (s) {
			            dimension = L.AQ("ref");
			        } else {
			            s = (bool)(elementName.Equals("col"));
			            if (s) {
					        styleText = L.AQ("style");
						    minText = L.AQ("min");
						    maxText = L.AQ("max");
						    s = (bool)(styleText.Equals("") || minText.Equals("") || maxText.Equals(""));
                            if (!(s)) {
					            last = (int)(int.Parse((string)(maxText)));
						        first = (int)(int.Parse((string)(minText)));
						        styleId = (int)(int.Parse((string)(styleText)));
						        if (first < 1) { // columns are numbered from 1
						            first = 1;
						        }
						        if (last > 16383 + 1) { // no column beyond the maximum column index
						            last = 16383 + 1;
						        }
                                // Each 1-based column from min to max is stored at index column-1.
                                // With min=2, max=4 and style=7, indexes 1, 2 and 3 get 7. Min is
                                // raised to 1 and max is capped at 16384.
                                for (column = first - 1; column < last; column++) { // index access >> 0..
                                    WSd.T((cup)(columnStyles), (int)(column));
                                    columnStyles.f((object)styleId, column); //set style at the column index
                                }
	                        }
			            } else {
						    s = (bool)(elementName.Equals("rPh"));
						    if (s) {
						    	phonetic = 1;
						    } else {
						    	s = (bool)(elementName.Equals("t") && phonetic != 1); // skip phonetic text
						    	if (s) {
								    dss = true;
	                            } else {
			                        s = (bool)(elementName.Equals("extLst"));
			                     	if (s) {
			                     		dss = true;
			                        }
			                    }
						    }
			            }				
			        }
			    }
			}
		}		
	  }
	
	  /// <summary>
	  /// Ending v, t or extLst stops capture. Ending rPh clears the phonetic flag. Ending c queues
	  /// a cell only when text was captured, so cells with no value never reach q. The buffer
	  /// itself is cleared at the next c start.
	  /// </summary>
	  public override void oe(string elementName, bool isEmpty) {
	    WcX.Sq cell;
		bool test = (bool)(elementName.Equals("v") || elementName.Equals("t") || elementName.Equals("extLst"));
		if (test) {
			dss = false;
		} else {
		    test = (bool)(elementName.Equals("rPh"));
		    if (test) {
		    	phonetic = 0;
		    } else {
	            test = (bool)(elementName.Equals("c"));
		        if (test) {
					test = (bool)(dsr.Y() > 0);
					if (test) {
                        cell = new WcX.Sq();
                        cell.d = (int)(rowIndex);
                        cell.s = (int)(columnIndex);
                        cell.D = (string)(WSd.Ph((string)(dsr.ToString())));
                        cell.W = (string)(cellType);
                        cell.G = (string)(this.cellStyle);
                        cells.Add(cell);
                     }
                     phonetic = 0;
			         this.cellStyle = null;
			         cellType = null;
			     }
		    }
		}
	  }
	 
	  /// <summary>
	  /// Calls Ps until a dimension element has been seen or the stream ends, so it can return
	  /// null. Cells parsed along the way stay queued for q.
	  /// </summary>
	  public string n() { // worksheet dimension
		string result;
		bool test;
		do {
          test = (bool)(dimension == null && G.Ps());
		} while (test);
		result = (string)(dimension);
		return result;
	  } 
	 
	  /// <summary>
	  /// Returns WSd.PK of the column's format mask, or null when no col element gave that column a
	  /// style.
	  /// </summary>
	  public string R(int column, WcM styles) { // format mask of a column
	    object columnStyle;
   	  	string mask;
   	  	string result;
		bool test = (bool)(column < columnStyles.O());
		if (test) {
			columnStyle = (object)(columnStyles.C(column));
		  	if (columnStyle != null) {
				mask = (string)(styles.R((int)(columnStyle)));
				result = (string)(WSd.PK(mask));
				return result;	
			}
	  	}
		result = (string)(null);
	    return result;
	  }
	  
	  /// <summary>
	  /// Throws 551 before the first q, and again once q has returned false, because both leave
	  /// currentCell null.
	  /// </summary>
	  private void EnsureCurrentCell() {
		bool test = (bool)(currentCell == null);
	    if (test) {
			throw new WWf(551, "CurrentCell is null, please read first");
	    }	    
	  }
	  
	  private string ResolvePartName(string sheetName, WcV workbook, Wcn relations) {
		string relationId = (string)(workbook.G((string)(sheetName)));
		string result;
        bool test = (bool)(!(pO.YF(relationId)));
		if (test) {
			result = (string)(relations.m((string)(relationId)));
		} else {
			throw new WWf(553, "The sheetId could not be found in workbook: " + sheetName + ".");
		}
		return result;
	  }
	
	  /// <summary>
	  /// Set only in oe: d is the zero-based row, s the column from WSd.h, D the captured text, W
	  /// the type and G the style attribute text.
	  /// </summary>
	  internal sealed class Sq { // cell entry
		public int d;
		public int s;
		public string D;
		public string W;
		public string G;
	  }
	}
	/// <summary>
	/// Each element start hands the parser to strings and begins capture, and each end passes the
	/// element name and its captured text to strings.b, then resets the buffer. For example, a t
	/// element inside si delivers its text at its own end, and the later si end delivers the buffer
	/// as it stands after that reset.
	/// </summary>
	class Wch : Wcp {/* sharedStrings.xml parser */
	  private WXS strings;
	  
	  public Wch(WSe package, object handle) : base(package, handle) {
        base.G.tF("xl/sharedStrings.xml");
		strings = new WXS();
	  }
		  
	  public string h(int index) { // shared string value
		string result = (string)(strings.j((int)(index)).o);
		return result;
	  } 
	  
	  public string q(int index) {
		string result = (string)(strings.j((int)(index)).Pv()); // phonetic value
		return result;
	  } 
	 
	  public void E(int index) {
		strings.K((int)(index));
	  } 
	  
	  public override void oN(string elementName, bool isEmpty) {
	    strings.O(L);
		strings.w(elementName);
		dss = true; // capture next character data
	  }
	
	  public override void oe(string elementName, bool isEmpty) {
	    strings.O(L); 
		strings.b((string)(elementName), dsr.ToString());
		dss = false; // stop capturing character data
        dsr.U(0); // reset string data
	  }
	}

	/// <summary>
	/// Maps relationship ids, upper-cased so lookups are case-insensitive, to target part names.
	/// </summary>
	class Wcn : Wcp {/* workbook.xml.rels part parser */
	  private cut targets; // relationship id and target part name
	  
	  public Wcn(WSe package, object handle) : base(package, handle) {
	    base.G.tF("xl/_rels/workbook.xml.rels");
		this.targets = new cut();
	  }
	  
	  public override void oN(string elementName, bool isEmpty) {
	    bool test = (bool)(elementName.Equals("Relationship"));
		if (test) {
			this.targets.E(L.AQ("Id").ToUpper(), L.AQ("Target"));
		}
	  }
	
	  public string m(string relationId) {
		string target, result;
        bool test = (bool)(this.targets.ContainsKey((string)(relationId.ToUpper())));
		if (test) {
			target = (string)(this.targets.U(relationId.ToUpper()));
			// An absolute target "/xl/worksheets/sheet1.xml" loses its slash, while a relative
			// "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml". An unknown id throws
			// 553.
			test = (bool)(target.StartsWith("/"));
			if (test) { // remove the leading slash of an absolute part name
				result = (string)(cuZ.l(target, 1));
			} else {
				result = "xl/" + target;
			}
		} else {
			throw new WWf(553, "Cannot find the target in workbook.xml.rels: " + relationId + ".");
		}
		return result;
	  }
	}
	
	/// <summary>
	/// Section 1 means inside numFmts, 2 inside cellXfs and 0 elsewhere, so xf elements outside
	/// cellXfs are ignored. cellFormats holds the numFmtId of each xf in document order, so a
	/// cell's style index selects its entry.
	/// </summary>
	class WcM : Wcp { /* styles.xml parser */
	  private cut numberFormats; // custom number formats
	  private cup cellFormats; // number format ids of the cell formats
	  private int section = 0; // current section
	  
	  public WcM(WSe package, object handle) : base(package, handle) {
        base.G.tF("xl/styles.xml");
		this.numberFormats = new cut();
		this.cellFormats = new cup();
	  }
	  
	  public override void oN(string elementName, bool isEmpty) {
	    bool test = (bool)(elementName.Equals("cellXfs"));/* cell formats */
		if (test) {
			this.section = 2;
		} else {
		    test = (bool)(elementName.Equals("numFmts"));/* custom number formats */
			if (test) {
				this.section = 1;
			} else {
			    test = (bool)((bool)(section == 1 && elementName.Equals("numFmt")));
				if (test) { /* numFmtId identifies formatCode */
				    this.numberFormats.E(L.AQ("numFmtId"), L.AQ("formatCode"));
				} else {
				    test = (bool)((bool)(section == 2 && elementName.Equals("xf")));
					if (test) { /* number format of a cell format */
					    this.cellFormats.K(L.AQ("numFmtId"));
					}
				}
			}
		}
	  }
	  
	  public override void oe(string elementName, bool isEmpty) {
	    bool test = (bool)(elementName.Equals("cellXfs"));
		if (test) {
			this.section = 0;
		} else {
		    test = (bool)(elementName.Equals("numFmts"));
			if (test) {
				this.section = 0;
			}
		}
	  }
	  
	  /// <summary>
	  /// Returns null when the xf has no numFmtId. Otherwise a custom format with that id wins over
	  /// the built-in one from WSG.R; for example, an xf with numFmtId "164" gets the formatCode of
	  /// numFmt 164.
	  /// </summary>
	  public string R(int index) { // format mask of a cell format
		string formatId = (string)(this.cellFormats.C((int)(index))); // number format id
		string result;
        bool test = (bool)(pO.YF(formatId));
		if (test) {
			result = (string)(null);
		} else {
            test = (bool)(this.numberFormats.ContainsKey((string)(formatId)));
			if (test) { // custom number format
				result = (string)(this.numberFormats.U(formatId));
			} else { // built-in number format
				result = (string)(WSG.R((string)(formatId)));
			}
		}
		return result;
	  }
	}
	
	/// <summary>
	/// Six descriptor strings start as empty auto, indexed, rgb, tint and theme entries, paired
	/// with six ints, plus dsz; h is a shared default instance.
	/// </summary>
	class Wct {/* cell format properties */
	  public string G = "auto=;indexed=;rgb=;tint=;theme=";
	  public int j = 0;
	  public string P = "auto=;indexed=;rgb=;tint=;theme=";
	  public int M = 0;
	  public string v = "auto=;indexed=;rgb=;tint=;theme=";
	  public int X = 0;
	  public string J = "auto=;indexed=;rgb=;tint=;theme=";
	  public int dsy = 0;
	  public string o = "auto=;indexed=;rgb=;tint=;theme=";
	  public int k = 0;
	  public string D = "auto=;indexed=;rgb=;tint=;theme=";
	  public int u = 0;
	  public int dsz = 0;
	  
	  public static Wct h = new Wct();
	  
	  /// <summary>
	  /// Copies the same twelve fields that x compares; dsz is left at its default in the copy.
	  /// </summary>
	  public Wct n() { // clone
		Wct copy = new Wct();
		copy.G = (string)(G);
		copy.j = (int)(j);
		copy.P = (string)(P);
		copy.M = (int)(M);
		copy.v = (string)(v);
		copy.X = (int)(X);
		copy.J = (string)(J);
		copy.dsy = (int)(dsy);
		copy.o = (string)(o);
		copy.k = (int)(k);
		copy.D = (string)(D);
		copy.u = (int)(u);
		Wct result = copy;
		return result;
	  }
	  
	  /// <summary>
	  /// Strings are compared with Equals, so fields must not be null; dsz takes no part in the
	  /// comparison.
	  /// </summary>
	  public bool x(Wct other) { // test for equal property values
		bool result = (bool)(j == other.j && G.Equals(other.G) && M == other.M && P.Equals(other.P) && X == other.X && v.Equals(other.v) && dsy == other.dsy && J.Equals(other.J) && o.Equals(other.o) && k == other.k && D.Equals(other.D) && u == other.u);
		return result;
	  }
	}
	
	/// <summary>
	/// Fields are declared in the order first row, first column, last column, last row. All four at
	/// -1 mark an empty range.
	/// </summary>
	class WcI {/* A1 or A1:B3 cell range */
	  public int H = -1; /* first row */
	  public int J = -1; /* first column */
	  public int t = -1; /* last column */
	  public int L = -1; /* last row */
	  public int dta = 0; /* kind of range(0..2), 0 = normal (default), 1 = column range, 2 = row range */

	  private static int IndexOfColon(string text) { /* position of the range separator */
		int length = (int)(text.Length);
		for (int index = 0; index < length; index++) {
			if (text[index] == ':') {
				return index;
			}
		}
		return -1;
	  }
	  
	  /// <summary>
	  /// Fills an existing range instead of returning a new one. WSd.G packs a cell with the column
	  /// in the low 32 bits and the row in the high 32 bits. Null or empty input throws 502, and so
	  /// does an empty side of the colon, such as "A1:".
	  /// </summary>
	  public static void G(string reference, WcI range) { /* parse a single or range of cell(s) */
		int colon;
		string startText, endText;
		long packed;
		int startColumn, startRow, endColumn, endRow;
		bool q = (bool)(!(pO.YF(reference)));
		if (!q) {
			throw new WWf(502, "Cell name is null or empty");
		}
		colon = -1;
		range.dta = 0;
		q = (bool)((colon = (int)(IndexOfColon(reference))) != -1);
		if (q) {
		    startText = (string)(cuZ.m(reference, 0, colon));
		    endText = (string)(cuZ.l(reference, (int)(colon + 1)));
		    q = (bool)(!(pO.YF(startText)) && !(pO.YF(endText)));
		    if (!q) {
			    throw new WWf(502, "Invalid cell name: " + reference + ".");
		    }
		    packed = (long)(WSd.G(startText)); /* extract start cell */
		    startColumn = (int)(packed);
		    startRow = (int)(((long)(packed >> 32)) & 0xFFFFFFFFL);
		    packed = (long)(WSd.G(endText)); /* extract end cell */
		    endColumn = (int)(packed);
		    endRow = (int)(((long)(packed >> 32)) & 0xFFFFFFFFL);
		    // Corners are ordered, so if the start decodes to row 4, column 2 and the end to row
		    // 1, column 0, the range becomes rows 1 to 4 and columns 0 to 2.
		    range.H = (int)(startRow < endRow ? startRow : endRow); // smaller row is the start
		    range.L = (int)(startRow > endRow ? startRow : endRow); // larger row is the end
		    range.J = (int)(startColumn < endColumn ? startColumn : endColumn);
		    range.t = (int)(startColumn > endColumn ? startColumn : endColumn);
		    // Kind 1 is set when the rows span exactly 0 to 1048575 or are both -1. Kind 2 is set
		    // under the same test for columns 0 to 16383, and it replaces kind 1 when both tests
		    // hold.
		    q = (bool)((range.H != 0 || range.L != 1048575) && !(range.H == -1 && range.L == -1)); // specific rows?
		    if (!q) {
			  range.dta = 1; // column search
		    }
		    q = (bool)((range.J != 0 || range.t != 16383) && !(range.J == -1 && range.t == -1)); // specific columns?
		    if (!q) {
			  range.dta = 2; // row search
		    }
		} else { // single cell
		    // A single cell keeps the kind 0 set above, with both corners equal.
		    startText = reference;
		    packed = (long)(WSd.G(startText)); /* extract single cell */
		    range.J = range.t = (int)(packed);
		    range.H = range.L = (int)(((long)(packed >> 32)) & 0xFFFFFFFFL);
		}
	  }
	
	  private WcI() {
	  }

	  /// <summary>
	  /// The shared empty range built by the private constructor, so E returns true for it.
	  /// </summary>
	  public static WcI f = new WcI(); /* used for empty range, that is, no A1 reference selected (indicated by -1's) */
	
	  /// <summary>
	  /// A single-cell range is stored as a range whose two corners are the same cell.
	  /// </summary>
	  public WcI(int row, int column) : this(row, column, row, column, 0) {
	  }

	  public WcI(int firstRow, int firstColumn, int lastRow, int lastColumn) : this(firstRow, firstColumn, lastRow, lastColumn, 0) {
	  }
	
	  public WcI(int firstRow, int firstColumn, int lastRow, int lastColumn, int kind) {
		H = (int)(firstRow); // start row
		this.J = (int)(firstColumn); // start column
		t = (int)(lastColumn); // end column
		L = (int)(lastRow); // end row
		dta = (int)(kind);
	  }

	  /// <summary>
	  /// Extents are inclusive, so rows 2 to 5 give 4.
	  /// </summary>
	  public int p() { // row extent
		int result = (int)(L - H + 1);
		return result;
	  }
	
	  public int b() { // column extent
		int result = (int)(t - this.J + 1);
		return result;
	  }
	
	  public bool E() { // empty check
		bool result = (bool)(H == -1 && L == -1 && this.J == -1 && t == -1);
		return result;
	  }
	  
	  public bool S() { // test for a single cell reference, thus no range A1:B3
		bool result = (bool)(H == L && t == this.J);
		return result;
	  }
	
	  /// <summary>
	  /// Throws 502 for the empty range. Otherwise it formats one cell through WSd.E, or both
	  /// corners through WSd.l.
	  /// </summary>
	  public string O() { // single A1 or range A1:B3 reference
		string result;
        bool test = (bool)(!(E()));
		if (!test) {
			throw new WWf(502, "The cell name is invalid.");
		}
		test = (bool)(S());
		if (test) { // single reference
			result = (string)(WSd.E(H, this.J));
		} else {
			result = (string)(WSd.l(H, this.J, L, t));
		}
		return result;
	  }
	}
}
