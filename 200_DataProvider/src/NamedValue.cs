/*
 * A name and value pair with an encrypted flag; the name and flag are fixed at construction, while
 * SetValue can replace the value.
 */
using System;

namespace DataProvider {
internal class NamedValue {
   /// <summary>
   /// Both shorter constructors set encrypted to true.
   /// </summary>
   public NamedValue()
      : this("", "", true) {
   }

   public NamedValue(String name, String value)
      : this(name, value, true) {
   }

   public NamedValue(String name, String value, bool encrypted) {
      this.name = name;
      this.value = value;
      this.encrypted = encrypted;
   }

   public String GetName() {
      return name;
   }

   public String GetValue() {
      return value;
   }

   public bool IsEncrypted() {
      return encrypted;
   }

   public void SetValue(String newValue) {
      value = newValue;
   }

   private String name;

   private String value;

   private bool encrypted;
}

}
