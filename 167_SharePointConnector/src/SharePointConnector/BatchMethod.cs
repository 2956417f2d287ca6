/*
 * Holds one batch entry as three string lists (field names, values and raw entries) kept in step
 * by position, plus a cursor that the per-field get and set calls use instead of taking an index.
 * Callers move the cursor with SelectField first, then read or write through it.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal class BatchMethod : System.ICloneable {
      public BatchMethod() {
         this.currentIndex = 0;
         return;
      }
    
      public int GetFieldCount() {
         int count = this.fieldNames.S();
         return count;
      }
    
      public string GetFieldName() {
         string value = this.fieldNames.S(this.currentIndex);
         return value;
      }
    
      public string GetFieldValue() {
         string value = this.fieldValues.S(this.currentIndex);
         return value;
      }
    
      public string GetRawEntry() {
         string value = this.rawEntries.S(this.currentIndex);
         return value;
      }
    
      /// <summary>
      /// The same index goes to all three lists, so the names, values and raw entries stay aligned
      /// position by position.
      /// </summary>
      public void RemoveFieldAt(int index) {
         this.fieldNames.x(index);
         this.fieldValues.x(index);
         this.rawEntries.x(index);
         return;
      }
    
      public void SelectField(int index) {
         this.currentIndex = index;
         return;
      }
    
      public void SetFieldName(string value) {
         this.fieldNames.S(this.currentIndex, value);
         return;
      }
    
      public void SetFieldValue(string value) {
         this.fieldValues.S(this.currentIndex, value);
         return;
      }
    
      /// <summary>
      /// MemberwiseClone copies only the fields, so the copy shares the three list objects with the
      /// original; only the cursor is its own.
      /// </summary>
      public object Clone() {
         object copy = this.MemberwiseClone();
         return copy;
      }
      
      private int currentIndex;
      private StringList fieldNames = new StringList();
      private StringList fieldValues = new StringList();
      private StringList rawEntries = new StringList();
   }

}
