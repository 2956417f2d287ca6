/*
 * Holds nine kIl buffers and an integer counter behind read-only accessors. Each GetFieldN method
 * returns the string from j() on its matching buffer. Reset calls D() on every buffer and sets the
 * counter back to zero. Clone makes a shallow copy.
 */
using System;
using System.Data.Common;
using System.Dynamic;
using System.Transactions;

namespace ue240u {
   internal sealed class BufferedFieldSet: ICloneable
   {
      /// <summary>
      /// Calls D() on all nine buffers and zeroes the counter between buffer4 and buffer5, in the
      /// same order the fields are declared.
      /// </summary>
      public void Reset() {
         buffer1.D();
         buffer2.D();
         buffer3.D();
         buffer4.D();
         counter = 0;
         buffer5.D();
         buffer6.D();
         buffer7.D();
         buffer8.D();
         buffer9.D();
      }

      public string GetField1()
      {
         string result = buffer1.j();
         return result;
      }

      public string GetField2()
      {
         string result = buffer2.j();
         return result;
      }

      public string GetField3()
      {
         string result = buffer3.j();
         return result;
      }

      public string GetField4()
      {
         string result = buffer4.j();
         return result;
      }

      public int GetCounter() {
         int result = counter;
         return result;
      }
      public string GetField5() {
         string result = buffer5.j();
         return result;
      }

      public string GetField6()
      {
         string result = buffer6.j();
         return result;
      }

      public string GetField7()
      {
         string result = buffer7.j();
         return result;
      }

      public string GetField8()
      {
         string result = buffer8.j();
         return result;
      }

      public string GetField9()
      {
         string result = buffer9.j();
         return result;
      }

      /// <summary>
      /// MemberwiseClone copies the counter value but only the buffer references, so the clone and
      /// the original share the same nine kIl instances and a Reset on either affects both.
      /// </summary>
      public object Clone() {
         object result = MemberwiseClone();
         return result;
      }

      /// <summary>
      /// Every buffer is created along with the instance, so the getters and Reset always have an
      /// object to call into.
      /// </summary>
      private kIl buffer1 = new kIl();
      private kIl buffer2 = new kIl();
      private kIl buffer3 = new kIl();
      private kIl buffer4 = new kIl();
      /// <summary>
      /// Starts at zero; Reset is the only method that writes it, and GetCounter is the only one
      /// that reads it.
      /// </summary>
      private int counter;
      private kIl buffer5 = new kIl();
      private kIl buffer6 = new kIl();
      private kIl buffer7 = new kIl();
      private kIl buffer8 = new kIl();
      private kIl buffer9 = new kIl();
   }
}
