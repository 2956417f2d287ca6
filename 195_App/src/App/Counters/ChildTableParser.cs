/*
 * Walks parser events for a response and builds two maps as it goes: aliases, from each key's N
 * name to the bracket path open at that point, and childTables, from a key path to a ChildPathInfo
 * for each array or object-inside-array it meets. currentPath is a string of open "{" and "["
 * characters. OnStartValue grows it and OnEndValue shrinks it under the same test, so the two must
 * stay paired. An "errors" label followed by "msg" arms errorState, and the next key event then
 * throws.
 */
using System;

namespace App.Counters {
internal class ChildTableParser : fl {
   /// <summary>
   /// Goes from 0 to 1 when an "errors" label arrives while alb.y() is 12, then from 1 to 2 on a
   /// following "msg". At 2, OnKey and OnKeyValue throw, and nothing here resets it.
   /// </summary>
   private int errorState;
   private string currentPath;
   private KeyIndex<string, string> aliases;
   private KeyIndex<string, ChildPathInfo> childTables;
   private string tableName;
   private bool isForObjectMeta;
   internal ChildTableParser(ProcedureSession props, string tableName, bool isForObjMeta) : base (props) {
      errorState = 0;
      this.tableName = tableName;
      this.currentPath = "";
      aliases = new KeyIndex<string, string>();
      childTables = new KeyIndex<string, ChildPathInfo>();
      isForObjectMeta = isForObjMeta;
   }
   public string GetAlias(string name) {
      // An unknown name gives an empty string rather than failing.
      string short1 = aliases.ContainsKey(name) ? aliases.r(name) : "";
      return short1;
   }
   public KeyIndex<string, ChildPathInfo> GetChildTables()  {
      KeyIndex<string, ChildPathInfo> retVal = this.childTables;
      return retVal;
   }
   public override void OnStartValue(string label) {
      if (((fw)this).A != null) { return; }
      base.OnStartValue(label);
      int level = alb.y();
      if (level == 12 && label.Equals("errors")) { errorState = 1; }
      else if (errorState == 1 && label.Equals("msg")) { errorState = 2; }
      if (base.O.E() == false) { return; }
      bool isDeeper = alb.y() > base.O.u().Length;
      if (isDeeper == true && (label.Equals("{") || label.Equals("["))) {
         this.currentPath += label;
         string s1 = alb.ToString();
         // Entries are keyed by alb.ToString(). An existing entry that is not marked IsArray is
         // never rewritten.
         bool hasName = this.childTables.ContainsKey(s1);
         bool hasNameIsArray = hasName && this.childTables.r(s1).IsArray;
         // A new "[" records an array child whose parent path still includes that "[", so a
         // currentPath of "{[" is stored as it is.
         if (hasName == false && label.Equals("[")) {
            int oi = base.O.u().Length + 1;
            string field = NameMatcher.r(s1, oi).Replace("/", this.tableName);
            this.childTables.g(s1, new ChildPathInfo(field, this.currentPath, true));
         }
         else if ((hasName == false || hasNameIsArray) && currentPath.EndsWith("[{") == true) {
            int oi = base.O.u().Length + 1;
            string field = NameMatcher.r(s1, oi).Replace("/", this.tableName);
            string field2 = this.currentPath;
            this.childTables.g(s1, new ChildPathInfo(field, field2.Substring(0, currentPath.Length - 2), false));
         }
      }
   }
   public override void OnEndValue(string label) {
      if (((fw)this).A != null) { return; }
      bool isDeeper = alb.y() > base.O.u().Length;
      if (base.O.E() == true && isDeeper == true &&
         (label.Equals("]") || label.Equals("}"))) {
         string of0 = this.currentPath;
         // Drops exactly one character per closing bracket, undoing one append from OnStartValue.
         // This trim runs before base.OnEndValue, while the append runs after base.OnStartValue.
         this.currentPath = of0.Substring(0, this.currentPath.Length - 1);
      }
      base.OnEndValue(label);
   }
   protected internal override void OnKey(string propsValue) {
      if (errorState == 2) {
         throw new ComparisonException("Couchbase", "Received error from server: " + akz.ToString());
      }
      // For object metadata, keys already recorded as child tables are skipped entirely: they get
      // no base handling and no alias.
      if (this.isForObjectMeta == true && this.childTables.ContainsKey(alb.ToString())) { return; }
      base.OnKey(propsValue);
      if (base.O.E() == true && amp.j()) {
         aliases.g(base.O.N(alb.ToString()), this.currentPath);
      }
   }
   protected internal override void OnKeyValue(string realColl, string realValue) {
      if (errorState == 2) {
         throw new ComparisonException("Couchbase", "Received error from server: " + realValue);
      }
      if (this.isForObjectMeta == true && this.childTables.ContainsKey(realColl)) { return; }
      base.OnKeyValue(realColl, realValue);
      aliases.g(base.O.N(realColl), this.currentPath);
   }
}
}
