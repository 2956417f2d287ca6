/*
 * Holds per-item option values, most as text builders and three as encoded strings, and marks
 * itself modified on every change. Each setter sets the modified flag before storing its value.
 * SetExplicit also records that the flag was chosen explicitly and then goes through SetFlagged.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal class ItemOptions : System.ICloneable {
      /// <summary>
      /// A new object starts out modified and not saved, with priority and sort order 0 and both
      /// flags off.
      /// </summary>
      public ItemOptions() {
         this.modified = true;
         this.saved = false;
         this.priority = 0;
         this.flagged = false;
         this.sortOrder = 0;
         this.explicitFlag = false;
         return;
      }
    
      public string GetContent() {
         string value = this.content.t();
         return value;
      }
    
      public string GetLabel() {
         string value = this.label.t();
         return value;
      }
    
      public int GetPriority() {
         int value = this.priority;
         return value;
      }
    
      public string GetPath() {
         string value = this.path.t();
         return value;
      }
    
      public string GetName() {
         string value = this.name;
         return value;
      }
    
      public string GetNote() {
         string value = this.note.t();
         return value;
      }
    
      public string GetUrl() {
         string value = this.url;
         return value;
      }
    
      public string GetSummary() {
         string value = this.summary;
         return value;
      }
    
      public bool IsFlagged() {
         bool value = this.flagged;
         return value;
      }
    
      public int GetSortOrder() {
         int value = this.sortOrder;
         return value;
      }
    
      public bool IsExplicit() {
         bool value = this.explicitFlag;
         return value;
      }
    
      public string GetExtra() {
         string value = this.extra.t();
         return value;
      }
    
      /// <summary>
      /// Content, label, path and extra go into their existing builders through M rather than
      /// replacing the builder.
      /// </summary>
      public void SetContent(string value) {
         this.modified = true;
         this.content.M(value);
         return;
      }
    
      public void SetLabel(string value) {
         this.modified = true;
         this.label.M(value);
         return;
      }
    
      public void SetPriority(int value) {
         this.modified = true;
         this.priority = value;
         return;
      }
    
      public void SetPath(string value) {
         this.modified = true;
         this.path.M(value);
         return;
      }
    
      /// <summary>
      /// Name, url and summary are stored as plain strings after passing through TextEncoder.W,
      /// unlike the builder-backed values, so their getters return the stored result directly.
      /// </summary>
      public void SetName(string value) {
         this.modified = true;
         this.name = TextEncoder.W(value);
         return;
      }
    
      public void SetUrl(string value) {
         this.modified = true;
         this.url = TextEncoder.W(value);
         return;
      }
    
      public void SetSummary(string value) {
         this.modified = true;
         this.summary = TextEncoder.W(value);
         return;
      }
    
      public void SetFlagged(bool value) {
         this.modified = true;
         this.flagged = value;
         return;
      }
    
      /// <summary>
      /// explicitFlag becomes true whatever the value, so passing false still marks the flag as
      /// explicitly set; SetFlagged then stores the value and sets modified.
      /// </summary>
      public void SetExplicit(bool value) {
         this.explicitFlag = true;
         this.SetFlagged(value);
         return;
      }
    
      public void SetSortOrder(int value) {
         this.modified = true;
         this.sortOrder = value;
         return;
      }
    
      public void SetExtra(string value) {
         this.modified = true;
         this.extra.M(value);
         return;
      }
    
      /// <summary>
      /// MemberwiseClone copies the strings, numbers and booleans, but both objects then refer to
      /// the same text builder objects for content, label, path, note and extra.
      /// </summary>
      public object Clone() {
         object copy = this.MemberwiseClone();
         return copy;
      }
      
      /// <summary>
      /// Set by the constructor and by every setter; nothing in this class clears it.
      /// </summary>
      private bool modified;
      private bool saved;
      private string name;
      private string url;
      private string summary;
      private bool flagged;
      private TextBuilder content = new TextBuilder();
      private TextBuilder label = new TextBuilder();
      private int priority;
      private TextBuilder path = new TextBuilder();
      private TextBuilder note = new TextBuilder();
      private TextBuilder extra = new TextBuilder();
      private bool explicitFlag;
      private int sortOrder;
   }

}
