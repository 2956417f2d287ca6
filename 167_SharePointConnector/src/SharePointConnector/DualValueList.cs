/*
 * Pairs two string lists read by position, returning an empty string instead of failing when an
 * index is out of range for the list being read.
 */
using SharePointConnector;

namespace SharePointConnector {
   internal sealed class DualValueList : System.ICloneable {
      public string GetFirstValue(int index) {
         string value;
         // An index below zero, or one not below that list's S() result, gives an empty string.
         bool outOfRange = index <= -1 || !(index < firstValues.S());
         if (!outOfRange) {
            value = firstValues.S(index);
         }
         else {
            value = "";
         }
         return value;
      }
    
      public string GetSecondValue(int index) {
         string value;
         bool outOfRange = index <= -1 || !(index < secondValues.S());
         if (!outOfRange) {
            value = secondValues.S(index);
         }
         else {
            value = "";
         }
         return value;
      }
    
      /// <summary>
      /// The count comes from the first list only.
      /// </summary>
      public int GetCount() {
         int count = firstValues.S();
         return count;
      }
    
      public void ClearAll() {
         firstValues.p();
         secondValues.p();
         return;
      }
    
      /// <summary>
      /// The shallow copy shares both lists with the original.
      /// </summary>
      public object Clone() {
         object copy = this.MemberwiseClone();
         return copy;
      }
      
      private StringList firstValues = new StringList();
      private StringList secondValues = new StringList();
   }

}
