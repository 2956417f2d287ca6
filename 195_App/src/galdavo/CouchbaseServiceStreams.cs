/*
 * Turns streamed HTTP responses into rows and errors. dEn takes character chunks through e and
 * passes them to an Im parser registered with it. Its Er, Ea and EF drive a state machine over the
 * "results" and "errors" sections and hand each finished row to a dEW handler. dEa rebuilds JSON
 * text for nested column values and for an optional raw column. dEy takes bytes on stream type 1,
 * decodes them, can keep them, and passes the text to a uy reader. Both classes store the first Fm
 * they meet, ignore the input that follows, and rethrow it from V or k.
 */
using System;
using System.Collections;
using System.IO;

namespace galdavo
{
  ///////////////////////
  // Post/Get Response //
  ///////////////////////
  internal class dEn : IW {
    ////////////
    // Fields //
    ////////////
    private Fm error;
    private System.Collections.ArrayList values;
    private bool[] quoted;
    private dEW rowHandler;
    /// <summary>
    /// Maps each column key to its position in values and quoted. It is shared across rows, so a
    /// column keeps the same index for the whole response.
    /// </summary>
    private System.Collections.Hashtable columnIndexes;
    private Im parser;
    /// <summary>
    /// 0 is outside results, 1 inside results, 2 inside a row, 3 on a column, 4 inside a nested
    /// value of that column, 10 inside errors, and 11 after a msg key.
    /// </summary>
    private int state;
    /// <summary>
    /// Bracket depth inside a nested value; state 4 ends when it gets back to 0.
    /// </summary>
    private int depth;
    private string columnName;
    private ddI columnValue;
    private bool isNull;
    private bool isQuoted;
    private dEa nestedJson;
    /// <summary>
    /// columnMap is optional and, when it holds a name, supplies that name's key. columnNames
    /// receives each new key with its original name through d.
    /// </summary>
    private IOF<string,string> columnMap;
    private IOF<string,string> columnNames;
    /// <summary>
    /// When non-null, the whole JSON text of each row is also stored under this column name.
    /// </summary>
    private string rawColumn;
    private dEa rawJson;

    //////////////////
    // Constructors //
    //////////////////
    public
    dEn (dEW handler, string rawColumnName, IOF<string,string> map){
      state = 0; rowHandler = handler;
      columnIndexes = new System.Collections.Hashtable();
      columnMap = map; columnNames = new IOF<string,string>();
      columnValue = new ddI(); nestedJson = new dEa();
      // rawJson is created only when a raw column name is given, and every later rawJson check
      // depends on that.
      bool noRaw = rawColumnName == null;
      if (! noRaw){
        this.rawColumn = rawColumnName;
        rawJson = new dEa();
      }
      parser = new Im();
      parser.j (this);
      parser.c (false);
      parser.o (false);
      parser.u ("CacheContent=false");
      parser.u ("FireEventsOnBrackets=True");
    }

    /////////////
    // Methods //
    /////////////
    public
    void e (char[] buffer, int offset, int length){
      parser.b (buffer, offset, length);
    }

    public
    void V(){
      // Rethrows the first stored Fm; call it after all data has been fed through e.
      bool failed = error != null;
      if (failed){
        throw error;
      }
    }

    public
    void Er(string token){
      bool flag = error != null;
      if (flag){
        return;
      }
      // From state 2 on, every token is also fed into rawJson, so the row's text is rebuilt
      // alongside its columns.
      flag = rawJson != null && state >= 2;
      if (flag){
        rawJson.Q (token);
      }
      // In state 0, "results" enters state 1 and "errors" enters state 10; other names leave the
      // state unchanged.
      switch (state){
        case 0:
          flag = token.Equals ("results");
          if (flag){
            state = 1;
          }
          else {
            flag = token.Equals ("errors");
            if (flag){
              state = 10;
            }
          }
          break;
        case 10:
          flag = token.Equals ("msg");
          if (flag){
            state = 11;
          }
          break;
        case 1:
          flag = token.Equals ("{");
          if (flag){
            state = 2;
            // A new row starts with values padded with nulls to every column seen so far, so a
            // column missing from this row stays null at its index; all quoted flags are cleared.
            values = new System.Collections.ArrayList();
            while (columnIndexes.Count > values.Count){
              values.Add(null);
            }
            EnsureCapacity (columnIndexes.Count);
            for (int index = 0; index < quoted.Length; ++index){
              quoted[index] = false;
            }
            flag = rawJson != null;
            if (flag){
              // rawJson is reset and restarted with this "{" for the row.
              rawJson.X();
              rawJson.Q (token);
            }
          }
          break;
        case 2:
          // A name inside a row becomes the current column; columnValue is reset with o(0), and
          // isNull is cleared.
          columnName = token;
          columnValue.o(0);
          isNull = false;
          state = 3;
          break;
        case 3:
          // Any Er token while a column is open starts a nested value, with depth 1 and nestedJson
          // restarted from this token.
          depth = 1;
          state = 4;
          nestedJson.X();
          nestedJson.Q (token);
          break;
        case 4:
          nestedJson.Q (token);
          // Deeper brackets raise depth, so only the matching close ends the nested value.
          flag = token.Equals("{") || token.Equals("[");
          if (flag){
            depth++;
          }
          break;
      }
    }

    public
    void Ea(string token){
      bool flag = error != null;
      if (flag){
        return;
      }
      flag = state >= 2 && rawJson != null;
      if (flag){
        rawJson.V (token);
      }
      switch (state){
        // Ending "results" returns to state 0.
        case 1:
          flag = token.Equals ("results");
          if (flag){
            state = 0;
          }
          break;
        case 2:
          // Closing a row returns to state 1 and stores the raw JSON under rawColumn if it is set.
          // Then names, indexes, values and quoted flags go to rowHandler.u; an Fm from it is kept
          // and stops further processing.
          state = 1;
          flag = rawJson != null;
          if (flag){
            SetValue (rawColumn, rawJson.ToString(), false);
          }
          try {
            rowHandler.u (columnNames, columnIndexes, values, quoted);
          }
          catch (Fm failure){
            error = failure;
          }
          break;
        case 3:
          // Closing a column stores its text, or null when the value was marked null, under the
          // column name with its quoted flag.
          state = 2;
          SetValue (columnName, isNull ? null : columnValue.ToString(), isQuoted);
          break;
        case 4:
          nestedJson.V (token);
          flag = token.Equals("}") || token.Equals("]");
          if (flag){
            depth--;
          }
          // Example for a column value {"a":[1]}: Er "{" sets depth 1, Er "a" adds a key, Er "["
          // makes depth 2, Ea "]" makes it 1, and Ea "}" makes it 0, which returns to state 3.
          flag = depth == 0;
          if (flag){
            state = 3;
            isNull = false;
            // isNull is cleared, and columnValue gets nestedJson's text, which is "" for an empty
            // {} or [].
            columnValue.sF (nestedJson.ToString());
          }
          break;
      }
    }

    public
    void EF(string value){
      bool flag = error != null;
      if (flag){
        return;
      }
      flag = state >= 2 && rawJson != null;
      if (flag){
        rawJson.L (value);
      }
      switch (state){
        case 3:
          // parser.c() decides how the value is kept: 5 marks it null, 3 and 4 append it as is and
          // unquoted, and any other result goes through xF.Ik into columnValue and is marked
          // quoted.
          switch (parser.c()){
            case 5:
              isQuoted = false;
              isNull = true;
              break;
            case 3:
            case 4:
              isQuoted = false;
              columnValue.sF(value);
              break;
            default:
              isQuoted = true;
              xF.Ik (value, true, columnValue);
              break;
          }
          break;
        case 4:
          nestedJson.L (value);
          break;
        case 11:
          // A msg value inside errors becomes the stored error; from then on every callback
          // returns at once.
          error = new Fm("Couchbase", "Received error from server: "+xF.sQ(value));
          break;
      }
    }

    /// <summary>
    /// The remaining parser callbacks do nothing.
    /// </summary>
    public
    void EF(int code, string text){}
    public
    void Ev(string text){}
    public
    void En(string text){}
    public
    void D(){}
    public
    void i(){}

    //////////////////////
    // Internal Methods //
    //////////////////////
    private
    void SetValue (string name, string value, bool stringValue){
      // The key comes from columnMap when the map holds name; otherwise the name is lowercased, so
      // "Name" with no map gets key "name". A new key takes index columnIndexes.Count, so
      // first-seen order fixes the column positions.
      string key;
      bool flag = columnMap == null || !columnMap.ContainsKey(name);
      if (!flag){
        key = columnMap.N(name);
      }
      else {
        key = name.ToLower();
      }
      flag = columnIndexes.ContainsKey(key);
      if (flag){
        int index = (int)columnIndexes[key];
        values[index] = value;
        // EnsureCapacity runs before quoted is written, because quoted can be shorter than values.
        EnsureCapacity (index+1);
        quoted[index] = stringValue;
      }
      else {
        int next = columnIndexes.Count;
        columnIndexes[key] = next;
        columnNames.d(key, name);
        values.Add (value);
        EnsureCapacity (next+1);
        quoted[next] = stringValue;
      }
    }

    private
    void EnsureCapacity (int size){
      // The size is never below 16, and growth doubles from the current length until it fits:
      // length 16 and size 40 give 32, then 64. The old flags are passed to dIm.Q, and new slots
      // start false.
      size = System.Math.Max (size, 16);
      bool missing = quoted == null;
      if (missing){
        quoted = new bool[size];
      }
      else if (quoted.Length < size) {
        int length;
        for (length = 2*quoted.Length; length < size; ){
          length *= 2;
        }
        bool[] grown = new bool[length];
        dIm.Q (quoted, 0, grown, 0, quoted.Length);
        quoted = grown;
      }
    }
  }

  // Utility
  internal sealed
  class dEa {
    ////////////
    // Fields //
    ////////////
    private ddI buffer;
    /// <summary>
    /// Opening a bracket calls H(false), closing one calls I, and Separate consults R and u.
    /// </summary>
    private dIW<bool> levels;
    /// <summary>
    /// Set once a key and its ":" are written, so the value that follows gets no comma.
    /// </summary>
    private bool afterKey;

    //////////////////
    // Constructors //
    //////////////////
    public
    dEa(){
      buffer = new ddI();
      levels = new dIW<bool>();
      afterKey = false;
    }

    /////////////
    // Methods //
    /////////////
    public
    void X(){
      buffer.o(0);
      levels.w();
      afterKey = false;
    }

    public override
    string ToString(){
      string text = buffer.ToString();
      string result;
      // An empty object or array comes out as "" rather than as its brackets.
      bool isEmpty = text.Equals("[]") || text.Equals("{}");
      if (isEmpty){
        result = "";
      }
      else {
        result = text;
      }
      return result;
    }

    private
    void Separate(){
      bool flag = levels.R() == 0;

      if (flag){
        return ;
      }
      flag = afterKey;
      if (flag){
        afterKey = false;
        return ;
      }

      flag = levels.u();
      if (flag){
        buffer.sF (",");
      }
      else {
        levels.I();
        levels.H (true);
      }
    }

    public
    void Q (string token){
      bool flag = token.Equals ("{");
      if (flag){
        Separate();
        levels.H (false);
        buffer.sF (token);
      }
      else {
        flag = token.Equals ("[");
        if (flag){
          Separate();
          levels.H (false);
          buffer.sF (token);
        }
        else {
          // Any token that is not a bracket is handled as a key: it is written through xF.IW and
          // followed by ":".
          Separate();
          xF.IW (token, true, buffer);
          buffer.sF (":");
          afterKey = true;
        }
      }
    }

    public
    void V (string token){
      // Only closing brackets are written; any other token is ignored here.
      bool flag = token.Equals ("}") || token.Equals ("]");
      if (flag){
        levels.I();
        buffer.sF (token);
        return ;
      }
    }

    public
    void L (string value){
      // A value is written unchanged after any comma it needs.
      Separate();
      buffer.sF (value);
    }
  } // JSONBuilder

  ///////////////////
  // Get/Put/Delet //
  ///////////////////
  internal class dEy : Iq, IT, mW {
    ////////////
    // Fields //
    ////////////
    private Pn decoder;
    private uy reader;
    private Fm error;

    /// <summary>
    /// Off until H(true) is called; until then response is null and M returns null.
    /// </summary>
    private bool keepResponse = false;
    private ddI response = null;

    //////////////////
    // Constructors //
    //////////////////
    public dEy (ISW c) {
      decoder = new Pn();
      reader = new uy(c);
      reader.X(true);
      reader.c(1);
      ((uF)reader).g('.');
      reader.I((mW) this);
      reader.j("$");
    }

    public
    void H (bool keep) {
      this.keepResponse = keep;
      if (keep) {
        response = new ddI();
      }
    }

    public
    string M() {
      string result;
      bool hasResponse = !(response == null);
      if (!hasResponse) {
        result = null;
      } else {
        result = response.ToString();
      }
      return result;
    }

    /////////////////////
    // Response Stream //
    /////////////////////
    public
    void k() {
      // Rethrows the first error stored by v, J or EE; P calls this in its finally block.
      bool failed = error != null;
      if (failed) {
        throw error;
      }
    }

    public
    void v (int streamType, long position, int count, byte[] data) {
      string text;

      bool flag = error != null;
      if (flag) {
        return ;
      }
      // Only stream type 1 is read; chunks of any other type are dropped.
      flag = ! (streamType == 1);
      if (flag) {
        return ;
      }
      try {
        decoder.P(data);
        text = decoder.B();
        flag = this.keepResponse;
        if (flag) {
          // The text is kept before the not-found check, so M still returns it after that failure.
          response.sF(text);
        }
        // Text that xF.II matches against "Requested resource not found." becomes a stored Fm, and
        // that chunk is not passed to the reader.
        flag = xF.II (text, "Requested resource not found.", true);
        if (flag){
          throw new Fm("Couchbase", "Requested resource not found.");
        }
        reader.k (text);
      } catch (Fm failure) {
          error = failure;
      }
    }

    public
    void J(int streamType) {
      bool flag = ! (streamType == 1);
      if (flag) {
        return ;
      }
      try {
        // At the end of stream 1 the reader finishes with c(). Any exception becomes the stored
        // error, and non-Fm exceptions are wrapped using xF.Pi's text.
        reader.c();
      } catch (Fm failure) {
        error = failure;
      }
      catch (System.Exception exception) {
        error = new Fm ("Couchbase", xF.Pi(exception));
      }
    }

    //////////////////////////
    // Execution Validation //
    //////////////////////////
    public
    void Es(ISW c) {
      dJu output = c.sq();
      string[] names = output.sU();
      foreach (string name in names){
        // Every name starting with "errors." is checked first, and only then a name equal to "_";
        // each throws with its WG value.
        bool flag = name.StartsWith("errors.");
        if (flag){
          throw new Fm("Couchbase", "Error received from server: "+output.WG(name));
        }
      }
      foreach (string name in names){
        bool flag = name.Equals("_");
        if (flag){
          throw new Fm("Couchbase", "Error received from server: "+output.WG(name));
        }
      }
    }

    public
    void Ea (string name, string value) {
        // A content-type header is handed to reader.u; other headers are ignored.
        bool flag = xF.No (name, "content-type");
        if (flag) {
            reader.u (value);
            return;
        }
    }

    /////////////////
    // Handle Call //
    /////////////////
    public
    void EE (int status, string description) {
      // A non-zero status is recorded only if nothing failed earlier; status 404 with "Not Found"
      // gives Fm("404", "Not Found").
      bool flag = (status != 0) && error == null;
      if (flag) {
        error = new Fm(string.Concat(status),description);
      }
    }

    /// <summary>
    /// The remaining callbacks are not used and do nothing.
    /// </summary>
    public void EK(int c, string e) {}
    public void q(string c, int e, string f) {}
    public void EF(int c, string e) {}
    public void y(int c, string e, string f) {}
    public void Ev(string c, bool[] e) {}
    public void F(string c, string e, string f, string i, string o, bool p) {}
    public void v(byte[] c, string e, string f, string i, bool[] o) {}
    public void Z(string c) {}
    public void EK(int c) {}
    public void W(string c, int e, string f) {}
  }
} // galdavo
