/*
 * Presents a sequence of result sets as one reader. Calls are forwarded to the current set, and
 * any exception they throw is wrapped in a SinkException tagged MultipleResultSet.
 * MoveNextResultSet advances through the list, and the other members work on whichever set is
 * current.
 */
using System;

using QueryEngine;

namespace QueryEngine {
  class ResultSetCursor : DbConnection2, IBatchAdvancer {
    int index;
    DbConnection2 current;
    TypedList<DbConnection2> resultSets;

    /// <summary>
    /// Clears the list slot at the current index, then advances. The previous set is closed only
    /// when another set follows; at the end the method returns false and leaves the current set
    /// open. A missing list or a negative index returns false at once.
    /// </summary>
    public bool MoveNextResultSet() {
      if(this.resultSets==null||this.index < 0) {
        return false; }

      this.resultSets.SetAt(this.index, null);

      this.index++;

      if(this.index>=this.resultSets.CountItems()) {
        return false; }

      if(this.current!=null) {
        this.current.Close(); }

      this.current = this.resultSets.GetAt(this.index);

      return true;
    }

    public bool IsTerminal() {
      if(this.current!=null&&(this.current is EmptyResultSet))
        return true;
      else
        return false;
    }

    public bool ReadNext() {
      try {
        if(this.current!=null)
          return this.current.ReadNext();
      }
      catch(System.Exception b) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(b), b);
      }
      return false;
    }

    public bool HasRows() {
      try {
        if(this.current!=null)
          return this.current.HasRows();
      }
      catch(System.Exception b) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(b), b);
      }

      return false;
    }

    public bool ReadNextAt(int b) {
      try {
        if(this.current!=null) {
          return this.current.ReadNextAt(b); }
      }
      catch(System.Exception c) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(c), c);
      }
      return false;
    }

    public void Close() {
      try {
        if(this.current!=null) {
          this.current.Close(); }
      }
      catch(System.Exception b) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(b), b);
      }
    }

    public ColumnMetadata[] GetFields() {
      try {
        if(this.current!=null)
          return this.current.GetFields();
      }
      catch(System.Exception b) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(b), b);
      }

      return null;
    }

    /// <summary>
    /// There is no check for a current set here; with none, the resulting exception is wrapped like
    /// any other.
    /// </summary>
    public object GetObject(int b) {
      try {
        return this.current.GetObject(b);
      }
      catch(System.Exception c) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(c), c);
      }
    }

    public object GetOffsetValue(int b, int c) {
      try {
        return this.current.GetOffsetValue(b, c);
      }
      catch(System.Exception d) {
        throw new SinkException("MultipleResultSet", ExceptionFormatter.R(d), d);
      }
    }

    public int GetFieldCount() {
      if(this.current!=null) {
        return this.current.GetFieldCount(); }

      return 0;
    }

    /// <summary>
    /// -1 means there is no current set.
    /// </summary>
    public int GetAffectedRows() {
      if(this.current!=null) {
        return this.current.GetAffectedRows();
      }

      return -1;
    }

    public void CloseWith(IStateSink b) {
      this.current.CloseWith(b);
    }
  }
}
