/*
 * Plain holders for schema metadata: a database view's source table, a column definition and a
 * column label, plus a comparer that orders column definitions by name. All fields are public and
 * filled by the constructors. ColumnDefinition's three constructors chain, each longer one setting
 * extra fields on top of the shorter one.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
  internal class ViewTableSource {
    public string sysId;
    public string viewName;
    public string sourceTableName;
    public string variablePrefix;

    public ViewTableSource(string sysId, string viewName, string variablePrefix, string sourceTableName) {
      this.sysId = sysId;
      this.viewName = viewName;
      this.variablePrefix = variablePrefix;
      this.sourceTableName = sourceTableName;
    }
  }

  internal class ColumnDefinition {
    public string columnName;
    public string internalName;
    public string dataType;
    public string tableName;
    public string internalType;
    public string reference;
    public string columnSize;
    public bool isDomainId;
    public string description;
    public string comments;
    public string projection;
    public string displayValuePath;
    /// <summary>
    /// These three flags start as false, but every constructor assigns all three, so the initial
    /// values only matter to code that sets fields directly.
    /// </summary>
    public bool isKey = false;
    public bool isPseudoColumn = false;
    public bool isResourceId = false;

    public ColumnDefinition(string columnName, string internalName, string dataType, string tableName, bool isKey, string internalType, string reference, bool isPseudoColumn, bool isDomainId, string columnSize, bool isResourceId) {
      this.columnName = columnName;
      this.internalName = internalName;
      this.dataType = dataType;
      this.tableName = tableName;
      this.internalType = internalType;
      this.isKey = isKey;
      this.reference = reference;
      this.columnSize = columnSize;
      this.isPseudoColumn = isPseudoColumn;
      this.isDomainId = isDomainId;
      this.isResourceId = isResourceId;
    }
    public ColumnDefinition(string columnName, string internalName, string dataType, string tableName, bool isKey, string internalType, string reference, bool isPseudoColumn, bool isDomainId, string columnSize, bool isResourceId, string displayValuePath) : this(columnName, internalName, dataType, tableName, isKey, internalType, reference, isPseudoColumn, isDomainId, columnSize, isResourceId) {
      this.displayValuePath = displayValuePath;
    }
    /// <summary>
    /// The longest form also sets description, comments and projection, which the shorter forms
    /// leave null.
    /// </summary>
    public ColumnDefinition(string columnName, string internalName, string dataType, string tableName, bool isKey, string internalType, string reference, bool isPseudoColumn, bool isDomainId, string columnSize, string description, string comments, string projection, bool isResourceId, string displayValuePath) : this(columnName, internalName, dataType, tableName, isKey, internalType, reference, isPseudoColumn, isDomainId, columnSize, isResourceId, displayValuePath) {
      this.description = description;
      this.comments = comments;
      this.projection = projection;
    }

    /// <summary>
    /// The copy is built through the longest constructor, so every field is carried over. Callers
    /// can rename, prefix or relabel the copy without changing the original definition.
    /// </summary>
    public ColumnDefinition Clone() {
      ColumnDefinition _col = new ColumnDefinition(this.columnName, this.internalName, this.dataType, this.tableName, this.isKey, this.internalType, this.reference, this.isPseudoColumn, this.isDomainId, this.columnSize, this.description, this.comments, this.projection, this.isResourceId, this.displayValuePath);
      return _col;
    }
  }

  internal class ColumnLabel {
    public string element;
    public string label;

    public ColumnLabel(string element, string label) {
      this.element = element;
      this.label = label;
    }
  }

  internal class ColumnNameComparer : System.Collections.Generic.IComparer<ColumnDefinition> {
    /// <summary>
    /// When true, names containing "Sys ID" are moved toward the front in the same way as key
    /// columns.
    /// </summary>
    private bool idForeFront;

    public ColumnNameComparer() {
      idForeFront = false;
    }

    public ColumnNameComparer(bool foreFront) {
      idForeFront = foreFront;
    }

    public int Compare(ColumnDefinition x, ColumnDefinition y) {
      string _xname = x.columnName;
      string _yname = y.columnName;

      // A key column compares as the string "a", so it sorts ahead of any name that starts with a
      // later letter. For example, key "sys_id" against "number" compares "a" with "number" and
      // comes first.
      if(x.isKey) {
        _xname = "a";
      }

      if(y.isKey) {
        _yname = "a";
      }

      if(idForeFront) {
        // The "Sys ID" match ignores case and tests containment, so a display name like "Incident
        // Sys ID" is also moved forward.
        if(ImportHelpers.ContainsText(_xname, "Sys ID", true)) {
          _xname = "a";
        }

        if(ImportHelpers.ContainsText(_yname, "Sys ID", true)) {
          _yname = "a";
        }
      }
      // Two columns that were both moved forward compare as "a" and return 0, which leaves their
      // relative order to the sort.
      int _output = String.Compare(_xname, _yname, StringComparison.OrdinalIgnoreCase);
      return _output;
    }
  }
}
