/*
 * Implements the setm keyword, a multi-line form of set. The text from node.y() holds one attr =
 * value line per assignment. ParseSetCode turns each line into a WgU that shares this element's
 * item and ns attributes, and l executes them in order. Parsing repeats on every aq and ac call
 * rather than at construction, so malformed set code surfaces only when the keyword runs or is
 * written out.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace oto220r {
internal sealed class WgY : WHN{
    internal static WXL g = new WXL("setm", "rsb:setm","api:setm", "arc:setm");
	private string name = null;
    private string item, ns, code;
    private WPJ node;
	public WgY(WPJ element) {
		this.node = element;
		this.name = g.r(element);
		string itemAttr = null, nsAttr = null;
		string body = this.node.y();
		Wdt attrs = this.node.ctr.d();
		while(attrs.ng()) {
			WRV attribute = (WRV)attrs.nn();
			string attrName = attribute.A();
			string attrValue = attribute.G();
			if(attrName.Equals("item")) {
				itemAttr = attrValue;
			} else if(attrName.Equals("ns")) {
				nsAttr = attrValue;
			} else {
				throw new WHq(on(), "Unknown attribute \"" + attrName + "\".", node);
			}
		}
		Init(itemAttr, body, nsAttr);
	}
	private void Init(string itemAttr, string body, string nsAttr) {
        this.item = itemAttr;
        this.code = body;
        ns = nsAttr;
	}
	public void aq(WKR context) {
		context.Oy(node.T);
		context.C(this);
		try {
            l(this, context);
		} catch (Sq e)  {
			context.H(this, e);
			throw;
		} finally {
			context.y(this);
		}
	}
	/// <summary>
	/// An Sq from any set stops the remaining ones and is rethrown as a WHq quoting the whole set
	/// code.
	/// </summary>
	public static void l(WgY keyword, WKR context) {
		WgZ sets = ParseSetCode(keyword);
		try{
    		for(int idx = 0 ; idx < sets.G(); idx++) {
                WgU.G((WgU) sets.H(idx),context);
    		}
		} catch(Sq e){
		    throw new WHq(keyword.on(), "Failed to execute set code: \"" + keyword.code + "\". Error: " + bo.Fq(e), keyword.node);
		}
	}
	/// <summary>
	/// Lines for which bo.lX returns true are skipped. Every other line needs an "=" after at least
	/// one character, or WHq is thrown. The text on each side of the first "=" is trimmed into
	/// attribute and value, so later "=" signs stay in the value.
	/// </summary>
	private static WgZ ParseSetCode(WgY keyword) {
	    WgZ sets = new WgZ();
	    string newline = "\n";
	    string[] lines = bo.NQ(keyword.code, newline);
	    if(lines!=null){
			for(int idx = 0;idx<lines.Length; idx++){
			    string line = lines[idx];
			    if(bo.lX(line))
					continue;
                int eq = line.IndexOf('=');
                if(eq<=0){
                    throw new WHq(keyword.on(), "Invalid set code: \"" + line + "\".", keyword.node) ;
                }
                string attr = Wdm.P(line,0,eq).Trim();
                string value = Wdm.r(line, eq+1).Trim();
                // A value opening with triple quotes absorbs following lines, joined with newline,
                // until the text ends with triple quotes or the lines run out. idx moves past the
                // absorbed lines so they are not parsed as set lines. The closing quotes are
                // removed only if found.
                if(value.StartsWith("'''")){
                    value = Wdm.r(value, 3);
                    while(!value.EndsWith("'''") && idx < lines.Length-1){//need to trim the tailing '''
                        value = value + newline + lines[++idx];
                    }
                    if(value.EndsWith("'''")){
                        value = Wdm.P(value, 0, value.Length-3);
                    }
                } else if(value.StartsWith("\"")){
                    value = Wdm.r(value, 1);
                    if(value.EndsWith("\"")){
                        value = Wdm.P(value, 0, value.Length-1);
                    }
                }
                sets.Add(new WgU(keyword.on(), keyword.item, attr, value, keyword.ns, null));
			}
		}
		return sets;
	}
	public string on() {
		return name;
	}
	public void ac(WCC writer) {
	    writer.C(node).v();
	    WgZ sets = ParseSetCode(this);
	    for(int idx = 0; idx < sets.G();idx++){
	        ((WgU) sets.H(idx)).ac(writer);
	    }
	}
}
}
