/*
 * Turns streamed JSON text into rows. K feeds characters to the reader, which reports start tokens
 * to p, end tokens to T, and values to c. A state machine in the state field tracks the position:
 * each object under results becomes one row whose keys are columns, and nested objects or arrays
 * are rebuilt as text by nestedWriter. When a row closes, the column names, index table, values
 * and flags go to the handler's J. A msg under errors, or an Na thrown by J, is stored, silences
 * later events, and is rethrown by Y.
 */
using System;
using System.Collections;

namespace sybeLio {
internal class sWV : IJsonEvents {
  private Na error;

  private ArrayList values;
  private bool[] flags;

  private sWC rowHandler;
  private Hashtable columnIndexes;

  private ll reader;

  /// <summary>
  /// The states are: 0 outside results; 1 in results between rows; 2 in a row; 3 a key is open; 4
  /// in a nested value; 10 in errors; 11 in an errors msg.
  /// </summary>
  private int state;
  /// <summary>
  /// Counts the open brackets of the current nested value; the value ends when this count returns
  /// to 0.
  /// </summary>
  private int depth;

  private string currentName;
  private lIV currentValue;
  private bool isNull;

  /// <summary>
  /// Set by c for the current value; its own token type decides it, and each column's flag travels
  /// with the values to J.
  /// </summary>
  private bool currentFlag;

  private sWY nestedWriter;

  private lqD<string,string> columnNameMap;
  private lqD<string,string> columnNames;

  private string rowColumnName;
  private sWY rowWriter;

  public sWV(sWC handler, string rowColumn, lqD<string,string> nameMap) {
    state = 0;

    rowHandler = handler;
    columnIndexes = new Hashtable();
    this.columnNameMap = nameMap;
    columnNames = new lqD<string,string>();

    currentValue = new lIV();
    nestedWriter = new sWY();

    // When a row column is named, every event inside a row is replayed into rowWriter. At the
    // row's end the whole row's text is stored under that column.
    if (rowColumn != null) {
      rowColumnName = rowColumn;
      rowWriter = new sWY();
    }

    reader = new ll();
    reader.t(this);
    reader.g(false);
    reader.p(false);
    reader.m("CacheContent=false");
    reader.m("FireEventsOnBrackets=True");
  }

  public void K(char[] chars, int offset, int length) {
    reader.s(chars, offset, length);
  }

  public void Y() {
    if (error != null) {
      throw error;
    }
  }

  public void p(string token) {
    if (error != null) {
      return;
    }

    // This runs before the state changes. A row's opening { arrives in state 1 and is written
    // below; its closing } arrives in state 2 and is caught by the same check in T.
    if (rowWriter != null && state >= 2) {
      rowWriter.e(token);
    }

    switch (state) {
    case 0:
      if (token.Equals("results")) {
        state = 1;
      }
      else if (token.Equals("errors")) {
        state = 10;
      }
      break;

    case 10: /* Within "errors" */
      if (token.Equals("msg")) {
        state = 11;
      }
      break;

    case 1:
      if (token.Equals("{")) {
        state = 2;

        // Values is pre-sized to every column seen in earlier rows, so column indexes stay stable
        // and columns missing from this row stay null. Flags are cleared the same way.
        values = new ArrayList();
        while (columnIndexes.Count > values.Count) {
          values.Add(null);
        }
        EnsureFlagCapacity(columnIndexes.Count);

        for (int i = 0; i < flags.Length; i++) {
          flags[i] = false;
        }

        if (rowWriter != null) {
          rowWriter.r();
          rowWriter.e(token);
        }
      }

      break;

    case 2:
      currentName = token;
      currentValue.w(0);
      isNull = false;

      state = 3;
      break;

    // A start token while a key is open means the value is an object or array, so its tokens now
    // go to nestedWriter.
    case 3:
      depth = 1;

      state = 4;
      nestedWriter.r();
      nestedWriter.e(token);

      break;

    case 4:
      nestedWriter.e(token);

      if (token.Equals("{") || token.Equals("[")) {
        depth++;
      }

      break;
    }
  }
  
  public void T(string token) {
    if (error != null) {
      return;
    }

    if (state >= 2 && rowWriter != null) {
      rowWriter.d(token);
    }

    switch (state) {
    case 1:
      if (token.Equals("results")) {
        state = 0;
      }
      break;

    // The row's object has closed: store the full row text if wanted, then hand the row to J.
    case 2:
      state = 1;

      if (rowWriter != null) {
        SetValue(rowColumnName, rowWriter.ToString(), false);
      }
      try {
        rowHandler.J(columnNames, columnIndexes, values, flags);
      }
      catch (Na ex) {
        error = ex;
      }
      break;

    // The key has closed: a null value is stored as null, and anything else as the collected text.
    case 3:
      state = 2;

      SetValue(currentName, isNull ? (string) null : currentValue.ToString(), currentFlag);
      break;

    case 4:
      nestedWriter.d(token);

      if (token.Equals("}") || token.Equals("]")) {
        depth--;
      }
      // Example: for {"a":[1]}, the { sets depth 1, the [ raises it to 2, the ] drops it to 1, and
      // the } drops it to 0. That ends the value and returns to state 3 with the rebuilt text.
      if (depth == 0) {
        state = 3;
        isNull = false;
        currentValue.Ty(nestedWriter.ToString());
      }

      break;
    }
  }

  public void c(string text) {
    if (error != null) {
      return;
    }

    if (state >= 2 && rowWriter != null) {
      rowWriter.w(text);
    }

    switch (state) {
    case 4:
      nestedWriter.w(text);
      break;

    case 11: /* Within "errors" -> "msg" */
      error = new Na("Couchbase", "Received error from server: " + YK.Ia(text));
      break;

    case 3:
      // The codes are the reader's token types. A null clears the flag and marks the value null;
      // numbers and strings clear the flag and append the text. Any other type sets the flag and
      // goes through YK.FF.
      switch (reader.e()) {
      case 5: /* JSON_NULL */
        currentFlag = false;
        isNull = true;
        break;

      case 3: /* JSON_NUMBER */
      case 4: /* JSON_STRING */
        currentFlag = false;
        currentValue.Ty(text);
        break;

      default:
        currentFlag = true;
        YK.FF(text, true, currentValue);
        break;
      }

      break;
    }
  }

  public void c(int code, string text) {
  }
  public void n(string text) {
  }
  public void g(string text) {
  }
  public void c() {
  }
  public void W() {
  }

  private void SetValue(string name, string value, bool flag) {
    string key;
    // A mapped name wins; otherwise the key is lower-cased. So Name and name share one column, and
    // columnNames keeps the spelling first seen.
    if (columnNameMap != null && columnNameMap.ContainsKey(name)) {
      key = (string) columnNameMap.t(name);
    }
    else {
      key = name.ToLower();
    }

    // A key repeated within a row overwrites its earlier value and flag.
    if (columnIndexes.ContainsKey(key)) {
      int index = (int) columnIndexes[key];
      values[index] = value;
      EnsureFlagCapacity(index + 1);
      flags[index] = flag;
    }
    else {
      int index = columnIndexes.Count;
      columnIndexes[key] = index;
      columnNames.i(key, name);
      values.Add(value);
      EnsureFlagCapacity(index + 1);
      flags[index] = flag;
    }
  }

  private void EnsureFlagCapacity(int size) {
    // The array holds at least 16 entries. Growth doubles the current length until it fits: a
    // length of 16 that needs 40 becomes 64.
    size = System.Math.Max(size, 16);
    
    if (flags == null) {
      flags = new bool[size];
    }
    else if (flags.Length < size) {
      int newSize;

      for (newSize = flags.Length * 2; newSize < size; newSize *= 2);

      bool[] grown = new bool[newSize];
      lOG.N(flags, 0, grown, 0, flags.Length);
      flags = grown;
    }
  }
}
}
