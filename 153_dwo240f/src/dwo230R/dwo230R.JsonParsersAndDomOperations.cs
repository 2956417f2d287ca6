/*
 * Adds generated id columns to rows built from a streaming document parse, reads documents from a
 * uri or text, and runs query operations over opened handles. Qdx, Qdp and Qdv override element
 * start/end events from their base handlers and keep the first exception in aqx, so later events
 * in that parse are ignored. Qdx numbers rows through counters, and its o()/M() pair lets a caller
 * save and restore that numbering. Qyl resolves the input, runs the reader and stores handler
 * errors in dum, which is thrown once the reader is closed. QyN and QyB plug into that load, and
 * Qyj and QyQ query documents reached through QyT.
 */
using System;
using System.Net;
using System.Xml.Xsl;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace dwo230R {
  /// <summary>
  /// Writes id values into the current row: mode 2 keeps a document count in counters[0] and a row
  /// count in counters[1], while mode 1 keeps one counter per key, whose slot is found through
  /// pathIndex and whose column name sits at the same slot in columnNames.
  /// </summary>
  internal class Qdx : Ta {
    private bool includeIds = true;
    private String idColumn = "_id";
    private String repeatPath = "";
    private String parentName = null;
    /// <summary>
    /// 2 after o("RELATIONAL"), 1 after o("FLATTENEDDOCUMENTS"), 0 for any other value; mode 0
    /// writes no ids.
    /// </summary>
    private int mode = 0;
    private String separator = ":";
    /// <summary>
    /// Starts with 12 slots and is doubled by GrowCounters, together with columnNames, when a new
    /// slot index reaches the end.
    /// </summary>
    private int[] counters = new int[12];
    private String[] columnNames = new String[12];
    /// <summary>
    /// Maps each distinct F.I() string seen in mode 1 to its slot in counters and columnNames.
    /// </summary>
    private Nmy<String,int> pathIndex = new Nmy<String,int>();

    // constructor
    public Qdx(MelmeTro.RSBContext context) : base(context) {
    }

    public override void yw(BmU<String> propIndex) {
      base.yw(propIndex);
    }

    public void b(bool value) {
      includeIds = value;
    }

    public void S(String s) {
      if (KK.aG(s)) {
        return;
      }
	  
      idColumn = s;
    }

    public void F(String url) {
      if (KK.aG(url)) {
        return;
      }

      repeatPath = Ty.R(url, true);
      parentName = jNR.C(repeatPath, repeatPath.LastIndexOf('/')+1);
    }

    /// <summary>
    /// The value is upper-cased first, so the match ignores case: "Relational" also selects mode 2.
    /// </summary>
    public void o(String value) {
	  value = value.ToUpper();
      if (value.ToUpper().Equals("RELATIONAL")) {
        mode = 2;
      }else{
		if (value.ToUpper().Equals("FLATTENEDDOCUMENTS")) {
          mode = 1;
		}else{	
		  mode = 0;
		}
	  }
    }

    public void A(String value) {
      separator = value;
    }
    /// <summary>
    /// Snapshot of the numbering for M to restore later: null when ids are off or in mode 0, only
    /// the counters in mode 2, and counters, names and the path map in mode 1.
    /// </summary>
    public QO o() {
      if (!includeIds) {
        return null;
      }
      if (mode == 2){
        return new QO(counters, null, null);
	  }		  
	  if (mode == 1){
        return new QO(counters, columnNames, pathIndex);
	  }
	  return null;
    }

    /// <summary>
    /// Reads back the same QO fields that o() fills for the current mode; does nothing when ids are
    /// off or in mode 0.
    /// </summary>
    public void M(QO dlInfo) {
      if (!includeIds) {
        return;
      }
      if (mode == 2){
	    counters = dlInfo.p;
	  }else{
        if (mode == 1){
          counters = dlInfo.p;
          columnNames = dlInfo.T;
          pathIndex = dlInfo.agb;
		}
	  }
    }

    /// <summary>
    /// The first exception is kept in aqx instead of thrown, and every later event then returns at
    /// once.
    /// </summary>
    public override void yr(String text) {
      if (aqx != null) {
        return;
      }

      try {
        base.yr(text);
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
    }

	// handle element events
    public override void V(String eName, String qName, String nsURI, bool elementExists) {
      if (aqx != null) {
        return;
      }

      try {
        base.V(eName, qName, nsURI, elementExists);

        // Before F.D() holds, only mode 2 does work here: each start whose ari equals repeatPath
        // counts one more document in counters[0], before any row exists.
        if (!((TK)this).F.D()) {
          if (mode == 2 && ari.ToString().Equals(repeatPath)) {
            counters[0]++;
          }
          return;
	    }

		if (!includeIds) {
		  return;
		}

        // The first id of a document: with w set and no document counted yet, the counter is set
        // to 1 and "1" is written to "/" + idColumn, named from ara when mapped, else e.g.
        // "xml:_id" with the default separator and idColumn.
        if (((TK)this).w && counters[0] <= 0) {
          if (mode == 1){
	        if (pathIndex.ContainsKey(((TK)this).F.I()) == false){
		      pathIndex.rB(((TK)this).F.I(), 0);
			  columnNames[0]  = "xml" + separator + idColumn;
			}
            counters[0] = 1; 
		  } else {
            counters[0] = 1;
		  } 
		  String fullPath = "/"+idColumn;
	      if (ara.ContainsKey(fullPath)){
		    ((TK)this).F.F(fullPath, (String)ara.S(fullPath), "1");
		  }else{
            ((TK)this).F.F(fullPath, "xml" + separator + idColumn, "1");
		  }
		  return;
        }

        // Writes only when O.U() equals the length of F.I(): first the parent id from counters[0],
        // then the row's own id; with parentName "order" and idColumn "_id" the parent column is
        // "order_id".
        if (mode == 2){
          if (((TK)this).F.D() && (O.U() ==  ((TK)this).F.I().Length)){
            String currentContext = O.ToString();
            if (!KK.aG(parentName)) {
              String fullPath = currentContext + "/" + parentName + idColumn;
              if (ara.ContainsKey(fullPath)){
	            ((TK)this).F.F(fullPath, (String)ara.S(fullPath), KK.aM(counters[0]));
              }else{
			    ((TK)this).F.F(fullPath, parentName + idColumn, KK.aM(counters[0]));
			  }
			}
			// Incremented before it is written, so the first row of the run gets id 1, the second
			// 2.
			counters[1]++;
		    String currentPath = currentContext + "/" + idColumn;
            if (ara.ContainsKey(currentPath)){
	          ((TK)this).F.F(currentPath, (String)ara.S(currentPath), KK.aM(counters[1]));
			}else{
              ((TK)this).F.F(currentPath, idColumn, KK.aM(counters[1]));
            }
		    
          }
		  return;
        }
        // A new F.I() takes slot pathIndex.J() and a column name from its last segment, e.g.
        // "/root/item" with ":" gives "item:_id"; a known key reuses its slot.
        if (mode == 1){
          if (O.U() ==  ((TK)this).F.I().Length){
            int len;
	        if (pathIndex.ContainsKey(((TK)this).F.I()) == false){
              len = pathIndex.J();
		      pathIndex.rB(((TK)this).F.I(), len);
		      // Grows before writing, so counters[len] and columnNames[len] exist.
		      if (len >= counters.Length){
			    GrowCounters();
		      }
		      counters[len] = 0;
		      columnNames[len] = ((TK)this).F.I().Substring(((TK)this).F.I().LastIndexOf('/')+1)+separator+idColumn;
	        } else {
              len = pathIndex.b(((TK)this).F.I());
			}
			// Incremented before use, so the first row under a key gets 1.
			counters[len]++;
		    String currentPath = O.ToString()+ "/" + idColumn;
            if (ara.ContainsKey(currentPath)){
	          ((TK)this).F.F(currentPath, (String)ara.S(currentPath), KK.aM(counters[len]));
			}else{
              ((TK)this).F.F(currentPath, columnNames[len], KK.aM(counters[len]));
            }
		  }
		}
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
    }

    public override void G(String eName, String qName, String nsURI, bool elementExists) {
      if (aqx != null) {
        return;
      }

      try {
        base.G(eName, qName, nsURI, elementExists);
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
    }
    /// <summary>
    /// Doubles both arrays together, e.g. 12 to 24, so one slot index stays valid in counters and
    /// in columnNames.
    /// </summary>
    private void GrowCounters() {
      int len = counters.Length*2;
      int[] no = new int[len];
      String[] no1 = new String[len];

      for (int i = 0; i < pathIndex.J()-1; i++) {
        no[i] = counters[i];
        no1[i] = columnNames[i];
      }
      counters = no;
      columnNames = no1;
    }

	/// <summary>
	/// Looks up theFullPath's position in F.R() and reads that position of the row F.b(); a nested
	/// jNl there yields its first entry, and null comes back when the key is unmapped, the row is
	/// empty or the position is past its end.
	/// </summary>
	public String W(String theFullPath) {
	    if (((TK)this).F.R().ContainsKey(theFullPath)) {
          jNl chRow = ((TK)this).F.b();
		  if (chRow.D() > 0) {
            int vPos = (int)((TK)this).F.R().S(theFullPath);
            if (vPos < chRow.D()) { 
		      if (chRow.F(vPos) is jNl) {
			    return (String)((jNl)chRow.F(vPos)).F(0);
		      } else {
			    return (String)chRow.F(vPos);
              }
			}
		  }
		}
		return null;
	}
  }

  /// <summary>
  /// Declares id columns when tables are set up through ys, names them by the chosen mode, and can
  /// skip whole subtrees whose keys are listed in uniqueArrays.
  /// </summary>
  internal class Qdp : TI {
    private bool addIds = true;
    private String idColumn = "_id";
    private int namingMode = 0;
    private String separator = ":";
    private String parentName = null;
    private int mode = 0;
    /// <summary>
    /// Kept null unless given a non-empty map, so the skip checks in V fail fast.
    /// </summary>
    private Nmy<String, String> uniqueArrays = null;
    private bool resetTables = false;
    private BmU<String> idColumns = new BmU<String>();
    private BmU<String> parentIdColumns = new BmU<String>();
    /// <summary>
    /// Counts matching skipped starts still open; while it is above zero, start and end events
    /// bypass the base handler.
    /// </summary>
    private int skipDepth = 0;
    /// <summary>
    /// n holds the column prefix built by ys in naming mode 1; duj holds the path prefix it is cut
    /// from, cleared again at the end of ys.
    /// </summary>
    internal String n = "";
    internal String duj = null;

    public Qdp(MelmeTro.RSBContext context) : base(context) {
    }

    /// <summary>
    /// When propIndex.hK() is 0, arb is cleared and the tables are flagged for reset; idColumns is
    /// always emptied, and naming mode 1 survives only in mode 2... only in mode 1.
    /// </summary>
    public override void yw(BmU<String> propIndex) {
      base.yw(propIndex);
	  if (propIndex.hK() == 0){
        arb.Clear();
        this.resetTables = true;
	  }
      idColumns.Clear();
      if (mode != 1) {
        namingMode = 0;
      }
    }

    public override void jG() {
      // With w set and F.D() true, base.C moves to C.J() when that is non-null, then yu(true)
      // declares tables whatever the size checks say.
      if (w && ((TK)this).F.D() && base.C.J() != null){
        base.C = base.C.J();
      }
      yu(true);
      
	  // In mode 2, when asf is 0, F.T() is false and F.R().W() is positive, one item is pushed
	  // whose values are a new jNl built from that count and whose key index is F.R(); it goes
	  // through art when set, else straight to arr.
	  if ((mode == 2) && (asf == 0) && !(((TK)this).F.T()) && (((TK)this).F.R().W() > 0)) {
	    MelmeTro.RSBItem outItem = arr.GetOutputItem();
		outItem.UseVectorItem(true);  
		outItem.SetValues(new jNl(((TK)this).F.R().W()));
		outItem.SetKeyIndex(((TK)this).F.R());
		if (art == null){
		  arr.PushItem();
		}else{
		  art.jt(arr);
		}
	  }
        
      base.jG();
    }
    /// <summary>
    /// Returns the list itself, not a copy, so the clear in yw also empties what a caller holds.
    /// </summary>
    public BmU<String> M() {
      BmU<String> rVal = idColumns;
      return rVal;
    }
    public BmU<String> v() {
      BmU<String> rVal = parentIdColumns; 
      return rVal;
    }
    public void W(bool value){ 
      addIds = value; 
    }
    public void U(String s) {
      if (KK.aG(s)) {
        return;
      }
	  
      idColumn = s;
    }
    /// <summary>
    /// Upper-cased first, so "parentTables" also selects naming mode 1; anything else gives 0.
    /// </summary>
    public void E(String value) {
	  value = value.ToUpper();
      if (value.Equals("PARENTTABLES")) {
        namingMode = 1;
      }else {
        namingMode = 0;
      }
    }
    public void R(String value) {
      separator = value;
    }
    /// <summary>
    /// Only parentName is kept; the path from Ty.R is not stored.
    /// </summary>
    public void Q(String url) {
      if (KK.aG(url)) {
        return;
      }

      String A = Ty.R(url, true);
      parentName = jNR.C(A, A.LastIndexOf('/') + 1);
    }
    public void o(String value) {
	  value = value.ToUpper();
      if (value.Equals("RELATIONAL")) {
        mode = 2;
      }else {
		if (value.Equals("FLATTENEDDOCUMENTS")) {
          mode = 1;
		}else{	
		  mode = 0;
		}
	  }
    }

    public void D(Nmy<String,String> uniqueArrays) {
      if ((uniqueArrays != null) && (uniqueArrays.J() != 0)) {
	    this.uniqueArrays = uniqueArrays;
      } else {
        this.uniqueArrays = null;
      }
    }    
    public override void V(String eName, String qName, String nsURI, bool elementExists) {
      if (aqx != null) {
        return;
      }
      
	  try {
		// Only in mode 2 with a skip map and F.D() true: the element name after a colon past the
		// first character goes through jNR.C, otherwise qName is used whole, and the key F.I() +
		// "/" + name is checked.
		if (uniqueArrays != null && (mode == 2) && (((TK)this).F.D())){
		  if (qName.IndexOf(':') > 0){
		    arw = jNR.C(qName, qName.IndexOf(':') + 1);
		  } else {
		    arw = qName;
		  }
	      if (uniqueArrays.ContainsKey(((TK)this).F.I() + "/" + arw)) {
	        skipDepth++;
	      }
	    }
 
	    // A matching name nested inside a skipped subtree still raises skipDepth above, so the
	    // subtree ends only at its outermost matching end.
	    if (skipDepth > 0){
		  return;
	    }	

        base.V(eName, qName, nsURI, elementExists);
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
    }

    public override void G(String eName, String qName, String nsURI, bool elementExists) {
      if (aqx != null) {
        return;
      }
     
      try {
		// Because base.V is never called while skipping, F.I() stays at the parent key, so this
		// end builds the same key as the start that raised skipDepth.
		if (skipDepth > 0){
		  if (qName.IndexOf(':') > 0){
		    arw = jNR.C(qName, qName.IndexOf(':') + 1);
		  } else {
		    arw = qName;
		  }
		  if (uniqueArrays.ContainsKey(((TK)this).F.I() + "/" + arw)){
            skipDepth--;
          }
		  arg = false;
		  ((TK)this).P.C(0);
		  return;
        }

        base.G(eName, qName, nsURI, elementExists);
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
    }

    protected internal override void yu(bool force) {
      // Unless forced, tables are declared only when C.J() is null, C.o() holds and C.E().F() has
      // reached asb.
      if (!force && (base.C.J() != null || !base.C.o() || base.C.E().F() < asb)) {
        return;
      }
	  
      asf = 0;
      // In mode 2 with ids on, C itself is declared when C.o() is false and C.I() is not blank;
      // otherwise, when C.o() holds, each entry of C.E() is declared in order.
      if ((mode == 2) && addIds && !base.C.o() && !(KK.aG(base.C.I()))) {
        this.ys(base.C);
	  }else {
		if (base.C.o()){
          jNB<Td> ch = base.C.E();
          for (int i = 0; i < ch.F(); i++) {
            this.ys(ch.D(i));
		  }
		}
      }
      base.C.X();
    }

    protected internal override void ys(Td currT) {
      // Naming mode 1: duj is fixed at the first call as the text before the last '/', e.g.
      // "/root/items/item" gives "/root/items" and n "item"; with no '/' past position 0 it is "".
      if(namingMode == 1) {
	    if (duj == null) {
          int len = currT.I().LastIndexOf('/');
		  if (len > 0) {
            duj = currT.I().Substring(0, len);
	      } else {
            duj = "";
		  }
        }
        n = currT.I().Substring(duj.Length + 1);
        if (ark) {
          if (n.Equals(Ty.aqw)) {
            n = jNR.C(duj, duj.LastIndexOf('/')+1);
		  } else {
	        if (n.EndsWith("/" + Ty.aqw)) {
		      n = jNR.L(n, 0, n.Length-2);
		    }
          }
	    }

        // An empty name becomes "xml"; the name then goes through KK.Bo with "/" and the
        // separator, and the separator is appended.
        if (n.Length == 0) {
		  n = "xml";
        }
		n = KK.Bo(n, "/", this.separator) + this.separator;
      }
      if (addIds) {
	    // Mode 2 declares the parent id column (parentName + idColumn) and the row's own idColumn
	    // under currT.I(), and each name is listed once in its list.
	    if ((mode == 2)) {
          if (!KK.aG(parentName)) {
	        String cKey = parentName + idColumn;
            ((TK)this).F.F(currT.I() + "/"+cKey, cKey, null);
            if (!parentIdColumns.Contains(cKey)) {
              parentIdColumns.Add(cKey);
            }
          }
          ((TK)this).F.F(currT.I()+ "/"+idColumn, idColumn, null);
          if (!idColumns.Contains(idColumn)) {
            idColumns.Add(idColumn);
          }
        } else {
          // Mode 1 names the id column from n in naming mode 1, else from getParentTable, e.g.
          // "item" + ":" + "_id" gives "item:_id".
          if ((mode == 1)){
            String pKey;
            if (namingMode == 1) {
              pKey = n  + idColumn; 
			} else {
              pKey = getParentTable(currT.I())+this.separator  + idColumn; 
			}
            ((TK)this).F.F(currT.I() + "/" + idColumn, pKey, null);
            if (!idColumns.Contains(pKey)) {
              idColumns.Add(pKey);
            }
          }
        }
      }
      base.ys(currT);
      // duj is kept only while currT.J() and its own J() are both non-null; n is always reset.
      if (!((currT.J() != null) && (currT.J().J() != null))) {
        duj = null;
      }
      n = "";
    }
    
	protected internal override void a(String dstField, TT currT, Nmy<String,int> idIdx, Nmy<String,int> idbIdx, Nmy<String,jNx> tValsI, int tPos) {
	  int val;
      // In mode 2 a field is skipped when its idIdx entry equals Td.t and its name is in arb; a
      // name missing from idIdx counts as -1.
      if (mode == 2){
        if (idIdx.ContainsKey(currT.W())){
          val = idIdx.b(currT.W());
        } else {
          val = -1;           
        }

        if (val == Td.t && this.arb.Contains(currT.W())) {
          return;
		}
      }
	  base.a(dstField, currT, idIdx, idbIdx, tValsI, tPos);
    }
	
    protected internal override void jx(String dstField, String tVal) {
      // Naming mode 1 writes through F.T with the prefix n; other modes use the base handler.
      if(namingMode == 1) {
        ((TK)this).F.T(dstField, n, null, tVal);
      } else {
	    base.jx(dstField, tVal);
      }
    }
    
    private String getParentTable(String theFullPath) {	
	    // Takes the last segment of theFullPath; when ark is set and that segment is Ty.aqw, the
	    // segment one level up is used, and a blank result becomes "xml".
	    int pos = theFullPath.LastIndexOf('/');
	    String objName = jNR.C(theFullPath, pos + 1);
	    if (ark && objName.Equals(Ty.aqw)) {
	      theFullPath = jNR.L(theFullPath, 0, pos);
	      pos = theFullPath.LastIndexOf('/');
	      objName = jNR.C(theFullPath, pos + 1);
	    }
        if (KK.aG(objName)) {
	      return "xml";
        }
		return objName;
    }


  }

  /// <summary>
  /// Emits one-column items for elements: a start pushes ari when l.E(l.g() - 1) is positive and
  /// the key is in aro or arrays are on, else pushes a non-empty arv when objects are on.
  /// </summary>
  internal class Qdv : TK {
    private bool documentEnded;
    private bool emitObjects = false;
    private bool emitArrays = false;
    private jNy keyIndex = new jNy();
    protected internal jNy r = new jNy();

    public Qdv(MelmeTro.RSBContext context) : base(context) {
    }

    public override void yw(BmU<String> propIndex) {      
	  base.yw(propIndex);
	  arb.Clear();
	  // Each pushed value lands in the one column "repeatelement" at position 0.
	  keyIndex = new jNy(); 
	  keyIndex.W("repeatelement", 0);
    }

	public void W(String set){
	  if (set == null) {
	    return;
      }
	  // The upper-cased value is split on commas; "OBJECTS" and "ARRAYS" set their flags, other
	  // entries are ignored, and flags once set stay set.
	  String[] settings = KK.ak(set.ToUpper(), ",");
      foreach (String setting in settings) {
        if (setting.Equals("OBJECTS")) {
		  this.emitObjects = true;
        } else {
	      if (setting.Equals("ARRAYS")) {
		    this.emitArrays = true;
		  }
        }
      } 
	}
	
	public bool U() {
      bool rVal = documentEnded;
      return rVal; 
    }

    public override void yr(String text) {
    }

    public  override void V(String eName, String qName, String nsURI, bool elementExists) {
      if (aqx != null) {
        return;
      }
      
	  // Cleared on every start so U() is true only after the end that brings depth back to 0.
	  documentEnded = false;
      
	  try {	
        base.V(eName, qName, nsURI, elementExists);
        if (l.E(l.g() - 1) > 0) {
          String cKey = ari.ToString();
          if (aro.ContainsKey(cKey) || emitArrays){
            this.PushValue(cKey);
          }
	    } else {
          if (emitObjects && (arv.Length > 0)){
		    this.PushValue(arv);
		  }
		}
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
    }

    public override void G(String eName, String qName, String nsURI, bool elementExists) {
      if (aqx != null) {
        return;
      }

      try {
		// An end at depth 1 with objects on and an empty arv pushes "/" for the top level.
		if (emitObjects && (l.g() == 1)){
          if (arv.Length == 0){
            this.PushValue("/");
		  }
		}
      } catch (System.Exception cExcp) {
        aqx = cExcp;
      }
      // Runs outside the try, so exceptions from the base end handler propagate instead of going
      // to aqx.
      base.G(eName, qName, nsURI, elementExists);
      if (l.g() == 0){
		documentEnded = true;
      }
    }

    protected internal override void yK(String text) {
    }
	
    private void PushValue(String colValue) {
      jNl irow = new jNl();
	  irow.Add(colValue);

      // The item reuses keyIndex, and it goes through art when set, else arr pushes it directly.
      MelmeTro.RSBItem outItem = arr.GetOutputItem();
      outItem.UseVectorItem(true); 
      outItem.SetValues(irow);
      outItem.SetKeyIndex(keyIndex);
      if (art == null){
	    arr.PushItem();
	  } else{
		art.jt(arr); 
	  }
    }
  }

  // An operation to close an open handle
  internal class QdZ : MelmeTro.RSBOperation {
    public String Info() {
      String rVal = "";
      return rVal;
    }

    public void Exec(MelmeTro.RSBContext ctx) {

      // A missing or blank handle throws before QyT.g is reached.
      String handle = ctx.GetInput("handle");

      if(KK.aG(handle)) {
        throw new MelmeTro.RSBException("Close", "Handle required by Close operation");
      }

      QyT.g(handle);
    }
  }

  internal class Qyl {
    internal QyB n;
    protected internal Gj r;
    private QW resultChecker;
    /// <summary>
    /// Loads from a uri when one is given, else feeds text straight to the handler r; with neither,
    /// ye is thrown.
    /// </summary>
    protected internal void T(MelmeTro.RSBContext ctx) {

      cN connection = (cN)ctx.GetObject("connection");

      String fileLocation = ctx.GetInput("filelocation");
      String uri = ctx.GetInput("uri");
	  String txt = ctx.GetInput("text");
	  bool ignoreContentType = KK.Rk(ctx.GetInput("ignorecontenttype"), false);
	  bool parsedata = !KK.Rk(ctx.GetInput("parsedata"), true);
      
	  if (KK.aG(uri) && KK.aG(txt)) {
	    throw new ye("The uri or text attribute must be specified.");
      }

      if (!KK.aG(uri)) {
	    bool error = false;
		try {
          jve fileLoc = jvv.C(uri, connection);
          if (fileLoc == jve.UNSUPPORTED) {
            throw new ye("Could not resolve URI " + uri + ", check that a file exists there");
          }
          // A directory location means the uri is rebuilt from fileLocation and the uri through
          // KK.U and KK.C.
          if (fileLoc == jve.DIRECTORY) {
            uri = KK.U(fileLocation, KK.C(uri));
		  }
          // A copy of the input item carries the URI and connection settings into the load
          // parameters.
          MelmeTro.RSBItem iItem = ctx.CreateItem();
          KK.BU(ctx.GetInputItem(), iItem, false);
          
          iItem.SetAttr("URI", uri);
          Wa.E(iItem, connection);
          jZa.C(ctx, iItem, (sG)(object)connection);
          
          jvx loadParams = new jvx(ctx, iItem);
          // With a handler, the result xpath inputs are copied under the names QW reads and the
          // checker wraps r; without one, QyN may be attached to stop a load after 4096
          // characters.
          if (r != null) {
            iItem.AppendAttr("errorcodepath", iItem.GetAttr("resultcodexpath"));
            iItem.AppendAttr("successcodepath", iItem.GetAttr("resultsuccesscode"));
            iItem.AppendAttr("errormessagepath", iItem.GetAttr("errormsgxpath"));
            resultChecker = new QW(iItem);
            r.Q((Qs)resultChecker);
            loadParams.C((GN)r);
          } else if (parsedata){
			loadParams.C(new QyN(this));
		  }
          // File locations read through QyB, which records response headers; other locations read
          // without it.
          if (fileLoc == jve.FILE || fileLoc == jve.GZIPFILE) {
            n = new QyB(loadParams, r);
            n.I(ignoreContentType);
            x = jvO.b().I(loadParams, n);
	      } else {
            x = jvO.b().N(loadParams);
	      }
          jvR text = new jvR(loadParams.k(), loadParams.E());
          x.sB(text);
          CheckError();
        } catch (System.Exception loadExc) {
		  error = true;
          if (aborted) {
		    error = false;
          } else if (loadExc is MelmeTro.RSBException){
            throw;
          } else {
            throw new ye(loadExc);
          }
        } finally{
          // The reader always closes; a stored handler error is thrown only when the try ended
          // without an exception, so it never hides an earlier one.
          CloseReader();
		  if (!error && dum != null){
		    throw dum;
		  }
        }
	  } else {
	    D(txt);
        v();
      }
    }
    public void C() {
      // Runs once: aborted is set first, so repeat calls and the QyN counter return here, and
      // errors while finishing are discarded.
      if (aborted) {
        return;
      }
      try {
        aborted = true;
        v();
        if (x != null) {
          x.ch();
        }
      } catch (System.Exception) {
      }
    }

    public void D(string piece) {
      try {
	    // Exceptions from the handler are stored in dum and thrown later by T's finally.
	    if (r != null) {
          r.U(piece);
		}
	  } catch (MelmeTro.RSBException rExc) {
        dum = rExc;
      }
    }
	
    public void v() {
      // Checks results before finishing the handler, and any exception becomes dum, non-RSB ones
      // wrapped in ye.
      try {
        CheckError();
        if (r != null){
          r.b(); 
        }
      } catch (MelmeTro.RSBException rExc) {
        dum = rExc;
      } catch (System.Exception sExc) {
        dum = new ye(sExc);
      }
    }
    
	private void CheckError() {
      MelmeTro.RSBException perror;
      // No check once an error is already stored, or when no checker was set up.
      if ((dum != null) || (resultChecker == null)) {
        return;
      }
      perror = resultChecker.F();
      if (perror != null) {
        throw perror;
      }
    }

    private void CloseReader() {
      if (x == null) {
        return;
      }
      x.rx();
    }

	protected internal jOR x = null;
    protected internal MelmeTro.RSBException dum = null;   
    private  bool aborted =  false;
  }

  /// <summary>
  /// Records response headers under lower-cased names; a repeated name is joined with commas, so
  /// "a" then "b" gives "a,b", and names for which KK.Rd with "Set-Cookie" holds are not recorded.
  /// </summary>
  internal sealed class QyB : jvW {
    private readonly Gj handler;
    private bool ignoreContentType;
    private readonly Nmy<String, String> headers = new Nmy<String, String>();
    
	public QyB(jvx p, Gj fdi) : base(p) {
      handler = fdi;
    }
	
    public void I(bool value) {
	  ignoreContentType = value;
    }
 
    public override void je(String attName, String attValue) {
      base.je(attName, attValue);
      if (!KK.Rd(attName, "Set-Cookie")){
        if (headers.ContainsKey(attName.ToLower())){
          attValue = headers.b(attName.ToLower()) + "," + attValue;
        }
        headers.rB(attName.ToLower(), attValue); 
	  }
	  // Only a "Content-Type" header, in any case, reaches the handler, and only when content type
	  // checks are on.
	  if (handler == null || ignoreContentType || !attName.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
        return;
	  }
	  handler.R(attValue);
    }

    public Nmy<String, String> W() {
      Nmy<String, String> ri = headers;
      return ri;
    }
  }

  /// <summary>
  /// Counts characters against a budget of 4096 and aborts the load through loader.C() once it is
  /// spent: chunks of 3000 and 1200 leave -104, so the second chunk aborts.
  /// </summary>
  internal sealed class QyN : GN {
    private Qyl loader;
    private bool done = false;
    private int remaining = 4096;
    internal QyN(Qyl ksLoader) {
      loader = ksLoader;
    }
 
    public void yl(char[] ch) {
	  if (done) {
	    return;
	  }
      remaining -= ch.Length;
      if (remaining <= 0) {
        loader.C();
      }
    }

    public void jy(char[] ch, int start, int len) {
	  if (done) {
	    return;
	  }
      remaining -= len;
      if (remaining <= 0) {
        loader.C();
      }
    }

    /// <summary>
    /// Restores the full budget for another load.
    /// </summary>
    public void jy() {
      done = false;
      remaining = 4096;
    }

	public void je() {
	}
  }



  internal class Qyj : MelmeTro.RSBOperation {
    public String Info() {
      String rVal = "";
      return rVal;
    }

    /// <summary>
    /// Reads each map:* entry for each context and pushes the results; at least one map entry is
    /// required.
    /// </summary>
    public void Exec(MelmeTro.RSBContext ctx) {
      Nd iXmlDoc = QyT.L(ctx, ctx.GetInput("handle"));
      jNy xpathMap = KK.Cd(ctx.GetInputItem(), "map:*");

      if (xpathMap.W() == 0) {
        throw new MelmeTro.RSBException("DOMGet", "At least one entry for map:* required by DOMGet operation");
      }
      
      jNB<Qyy> contexts = new jNB<Qyy>();
      // A blank repeatelement input adds the root context "", any other adds every match of QyT.J;
      // without the input the root alone is used.
      if (ctx.GetInputCount("repeatelement") > 0) {
        for (int i = 0; i < ctx.GetInputCount("repeatelement"); i++) {
          String eName = KK.Rx(ctx.GetInput("repeatelement", i), "");
          if (KK.aG(eName)) {
            contexts.Add(new Qyy("", ""));
          } else {
            contexts.g(QyT.J(iXmlDoc, eName));
          }
        }
      } else {
        contexts.Add(new Qyy("", ""));
      }
 
	  // The mode comes from KK.Rd on repeatmode, which defaults to "ITEM".
	  bool itemMode = KK.Rd(KK.Rx(ctx.GetInput("repeatmode"), "ITEM"), "ITEM");
      for (int i = 0; i < contexts.F(); i++) {
        Qyy cNode = contexts.D(i);
        String cPath = cNode.T();
        // A "/" is added so values join cleanly: context "/root/item" with value "name" queries
        // "/root/item/name".
        if (!KK.aG(cPath) && !cPath.EndsWith("/")) {
          cPath = cPath + "/";
        }
        jNQ iter = xpathMap.U();
        while (iter.sh()) {
          String key = (String) iter.sq();
          String val = (String) xpathMap.S(key);
          String myValue = QyT.T(iXmlDoc, cPath + val);
          
          // Item mode pushes one item per context and leaves out missing values; the other mode
          // fills index i of each output with "" for missing values and pushes one item at the
          // end.
          if (itemMode)
		  {
            if (myValue != null){
              ctx.SetOutput(key, myValue);
            }
          }else {
            ctx.SetOutput(key, myValue == null ? "" : myValue, i);
          }
        }
        if (itemMode)
        {
          ctx.PushItem();
        }
      }
      
      if (!itemMode) {
        ctx.PushItem();
      }
    }
  }

  internal class QyQ : MelmeTro.RSBOperation {
    public String Info() {
      String rVal = "";
      return rVal;
    }

    /// <summary>
    /// With a handle, each match of jsonpath is pushed as one item; without one, the "_json" object
    /// is searched or a temporary handle is opened from uri or text.
    /// </summary>
    public void Exec(MelmeTro.RSBContext ctx) {

      String handle = ctx.GetInput("handle");
      String jPath = ctx.GetInput("jsonpath");

      if (KK.aG(jPath)) {
        throw new MelmeTro.RSBException("DOMSearch", "JSONPath required by DOMSearch");
      }

      if (!KK.aG(handle)) {
        jNB<Qyy> contexts = QyT.J(QyT.L(ctx, handle), jPath);
        for (int i = 0; i < contexts.F(); i++) {
          Qyy cNode = contexts.D(i);
          if (cNode != null) {
            ctx.SetOutput("jsonpath", cNode.T());
            ctx.SetOutput("name", cNode.N());
            ctx.SetOutput("type", cNode.A());
            ctx.PushItem();
          }
        }
        return;
	  }
      
	  handle = null;
	  Object jsonO = ctx.GetObject("_json");
      QTp jdReader = (QTp)jsonO;
      
	  String uri  =  ctx.GetInput("uri");     
      String text = ctx.GetInput("text");
      
      if((!KK.aG(uri))){
	    // The stored reader is reused when cj accepts the uri or text; otherwise a temporary
	    // handle opens through QyT.C, with 1 for a uri and 2 for text.
	    if (jdReader == null || !jdReader.cj(uri)) {
          handle = QyT.C(ctx, 1, uri);
          jdReader = (QTp)(object)QyT.L(ctx, handle);
        }
	  } else if ((!KK.aG(text))) {
        if (jdReader == null || !jdReader.cj(text)) {
	      handle = QyT.C(ctx, 2, text);         
          jdReader = (QTp)(object)QyT.L(ctx, handle);
        }
      }
	  else {	    
        if (jdReader == null) {
          throw new MelmeTro.RSBException("DOMSearch", "Unable to find Json object, make sure the file has been loaded.");
        }
      }
	  try {
	    String oldState = null;
	    // Only a reused reader has a state, and the search path is resolved against it.
	    if (handle == null){
	      oldState = jdReader.s();       
	    }
	    jNB<Qyy> contexts = QyT.J((Nd)(object)jdReader, setJPath(oldState, jPath));
        ctx.SetObject("_json", jdReader);	   
		try {
          for (int i = 0; i < contexts.F(); i++) {
            Qyy cNode = contexts.D(i);
            if (cNode != null) {
              // The reader's state is set to each match while its item is pushed, then put back,
              // so a later match starts from the old state.
              jdReader.s(cNode.T());
              ctx.SetOutput("jsonpath", cNode.T());
              ctx.SetOutput("name", cNode.N());
              ctx.SetOutput("type", cNode.A());
              ctx.PushItem();
              if (oldState != null) {
                jdReader.s(oldState);
              }
			}
		  }
		} finally{
          if (oldState != null) {
            jdReader.s(oldState);
          }
          // "_json" is restored to the object found on entry even though the reader was stored
          // during the search.
          ctx.SetObject("_json", jsonO);
		}

	  } finally {
	   // A handle opened here is passed to QyT.g after the search, even when it fails.
	   if (handle != null) {
          QyT.g(handle);
	   }
	  }
    }

	/// <summary>
	/// Resolves newState against state: when neither KK.aG check holds, "/a" with "b" gives "/a/b",
	/// "/a/" with "b" gives "/a/b", and any newState starting with "/" is used as is.
	/// </summary>
	private String setJPath(String state, String newState){
	  String returnVal;
	  if (KK.aG(state)){
		returnVal = newState;
	  } else if (KK.aG(newState)) {
		returnVal = state;  
	  } else if (newState.StartsWith("/")) {
        returnVal = newState;
      }else if (state.EndsWith("/")) {
        returnVal = state + newState;
      }else {
        returnVal = state + "/" + newState;
      }
	  return returnVal;
	} 
    
  }
}
