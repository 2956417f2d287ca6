/*
 * Presents a list of result sets as one reader. Rows come from the set at index current, and when
 * that set runs out ReadRow moves forward to later sets, while NextResult searches the current set
 * and then earlier ones. rowIndex starts at -1 and becomes non-negative once a row has been read,
 * which the value getters require. Every public method except GetFieldCount, GetRecordsAffected
 * and ApplyOptions wraps failures in a DetailedException.
 */
namespace DataProvider {

using System;
using System.Collections;

internal class MultipleResultSetWrapper : ResultSet {
    /// <summary>
    /// Moves current one step forward and returns that set, or returns null without moving when
    /// current is already the last index. Example: with three sets and current 0, it returns the
    /// set at index 1 and leaves current at 1.
    /// </summary>
    private ResultSet NextResultSet() {
        ResultSet a;
        if (this.current + 1 >= this.resultSets.GetCount()) {
            a = null;
        }
        else {
            a = this.resultSets.GetAt(this.current++ + 1);
        }
        return a;
    }

    /// <summary>
    /// Returns the set before current and steps current back, or returns null when current is
    /// already 0.
    /// </summary>
    private ResultSet PreviousResultSet() {
        ResultSet a;
        if (this.current - 1 < 0) {
            a = null;
        }
        else {
            a = this.resultSets.GetAt(this.current-- - 1);
        }
        return a;
    }

    /// <summary>
    /// Asks the current set for another result. If it has none, this steps back through earlier
    /// sets until one has, leaving current on that set. Every set down to index 0 is tried before
    /// false is returned.
    /// </summary>
    public bool NextResult() {
        bool a;
        try {
            a = this.resultSets.GetAt(this.current).NextResult();
            if (!a) {
                while (true) {
                    ResultSet d = this.PreviousResultSet();
                    if (d == null) {
                        break;
                    }
                    else {
                        a = d.NextResult();
                        if (a) {
                            break;
                        }
                    }
                }
            }
            if (a) {
                this.rowIndex--;
            }
        }
        catch (Exception e) {
            throw new DetailedException("MultipleResultSet", ExceptionFormatter.Format(e));
        }
        return a;
    }

    public bool ReadRow() {
        bool a;
        try {
            // The count check keeps an empty list from being indexed and makes ReadRow return
            // false.
            a = this.resultSets.GetCount() > 0 && this.resultSets.GetAt(this.current).ReadRow();
            if (!a) {
                while (true) {
                    // Each step advances current, so a later ReadRow continues from the set that
                    // gave the last row. Example: sets holding 2 and 1 rows give three true calls,
                    // with rowIndex going -1, 0, 1, 2, and then false.
                    ResultSet d = this.NextResultSet();
                    if (d == null) {
                        break;
                    }
                    else {
                        a = d.ReadRow();
                        if (a) {
                            break;
                        }
                    }
                }
            }
            if (a) {
                this.rowIndex++;
            }
        }
        catch (Exception e) {
            throw new DetailedException("MultipleResultSet", ExceptionFormatter.Format(e));
        }
        return a;
    }

    public bool SeekRow(int a) {
        bool d;
        try {
            d = this.resultSets.GetAt(this.current).SeekRow(a);
            if (d) {
                // On success rowIndex takes the requested row, replacing the running count kept by
                // ReadRow. Only the current set is searched.
                this.rowIndex = a;
            }
        }
        catch (Exception c) {
            throw new DetailedException("WrapperResultSet", ExceptionFormatter.Format(c));
        }
        return d;
    }

    public void CloseResultSets() {
        try {
            IEnumerator a = this.resultSets.GetEnumerator();
            try {
                // A failure while closing one set leaves the later sets unclosed, because the
                // exception leaves the loop. The enumerator is still disposed in finally.
                while (a.MoveNext()) {
                    ResultSet c = (ResultSet) a.Current;
                    c.CloseResultSets();
                }
            }
            finally {
                IDisposable d = a as IDisposable;
                if (d != null) {
                    d.Dispose();
                }
            }
        }
        catch (Exception b) {
            throw new DetailedException("WrapperResultSet", ExceptionFormatter.Format(b));
        }
    }

    public ConnectionSettings5[] GetColumnMetadata() {
        ConnectionSettings5[] a;
        try {
            // An empty list yields a zero-length array instead of indexing the list.
            if (this.resultSets.GetCount() <= 0) {
                a = new ExtendedSettings[0];
            }
            else {
                a = this.resultSets.GetAt(this.current).GetColumnMetadata();
            }
        }
        catch (Exception b) {
            throw new DetailedException("WrapperResultSet", ExceptionFormatter.Format(b));
        }
        return a;
    }

    public object GetValue(int a) {
        object d;
        // rowIndex is -1 until ReadRow has returned true.
        if (this.rowIndex == -1) throw new DetailedException("WrapperResultSet", ErrorFactory5.Format("You must iterate through the result set and check for the next row before reading from it."));
        try {
            d = this.resultSets.GetAt(this.current).GetValue(a);
        }
        catch (Exception c) {
            throw new DetailedException("WrapperResultSet", ExceptionFormatter.Format(c));
        }
        return d;
    }

    public object GetValueSegment(int a, int c) {
        object d;
        if (this.rowIndex == -1) throw new DetailedException("WrapperResultSet", ErrorFactory5.Format("You must iterate through the result set and check for the next row before reading from it."));
        try {
            d = this.resultSets.GetAt(this.current).GetValueSegment(a, c);
        }
        catch (Exception b) {
            throw new DetailedException("WrapperResultSet", ExceptionFormatter.Format(b));
        }
        return d;
    }

    /// <summary>
    /// Unlike the readers, this method and GetRecordsAffected have no empty-list check and do not
    /// wrap exceptions.
    /// </summary>
    public int GetFieldCount() {
        int a = this.resultSets.GetAt(this.current).GetFieldCount();
        return a;
    }

    public int GetRecordsAffected() {
        int a = this.resultSets.GetAt(this.current).GetRecordsAffected();
        return a;
    }

    /// <summary>
    /// Options are not passed on to the wrapped sets.
    /// </summary>
    public void ApplyOptions(IConnectionHandler a) {
    }

    /// <summary>
    /// Wrapped sets in reading order. current indexes into this list and is moved by NextResultSet
    /// and PreviousResultSet.
    /// </summary>
    private ResultList<ResultSet> resultSets = new ResultList<ResultSet>();

    private int rowIndex = -1;

    private int current = 0;
}

}
