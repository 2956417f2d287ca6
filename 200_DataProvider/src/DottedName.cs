/*
 * Holds a three-part name plus a combined form built at construction from only the first and last
 * parts, so ("a","b","c") gives "a.c" while the middle part is kept on its own.
 */
namespace DataProvider {
internal class DottedName {
   public DottedName(string firstPart, string middlePart, string lastPart) {
      first = firstPart;
      middle = middlePart;
      last = lastPart;
      combined = firstPart + "." + last;
   }

   public string GetMiddle() { 
      return middle; 
   }

   public string GetCombined() { 
      return combined; 
   }

   public string GetFirst() { 
      return first; 
   }

   public string GetLast() { 
      return last; 
   }
   
   private readonly string first;
   private readonly string middle;
   private readonly string last;
   private readonly string combined;
}
}
