/*
 * Exposes a CFr list of items through count, position and navigation methods, each forwarding to a
 * single CFr call, and makes the list usable in foreach. The list is built once in the constructor
 * by CFr.F. The enumerator yO is handed the same CFr object as the collection. Moving through a
 * foreach and calling df or dX on the collection therefore both act on that one CFr.
 */
namespace eo160m {
using System.Collections;

class CFX : CFS
, System.Collections.Generic.IEnumerable<CFH>
{
   private CFr list = null;

   public CFX(CSl info, string parent, CFH item) 
   {
      list = CFr.F(info, parent, item, null, null, false);
   }

   public CFX(CSl info, lS parent, CFH proto) 
   {
      list = CFr.F(info, parent, proto, null, null, false);
   }


   public int dB() 
   {
      return list.c();
   }

   public void di(int idx) 
   {
      list.D(idx);
   }

   public int dV() 
   {
      return list.A();
   }

   public void @do(int size) 
   {
      list.b(size);
   }

   public int dJ() 
   {
      return list.I();
   }

   public void dp(int size) 
   {
      list.t(size);
   }

   /// <summary>
   /// Uses the same v(-1) call as yO.MoveNext, whereas dT passes an explicit index instead.
   /// </summary>
   public bool df() 
   {
      return list.v(-1);
   }

   public bool dT(int idx) 
   {
      return list.v(idx);
   }

   public CFH dX() 
   {
      return list.q();
   }

   public CFH dw() 
   {
      return list.j();
   }

   public void dQ(CST s) 
   {
      list.j(s);
   }

   public void dy() 
   {
      list.Y(null);
   }

   public void dk(HK e) 
   {
      list.Y(e);
   }

   public CFH du() 
   {
      return list.K();
   }

   public bool dr() 
   {
      return list.g();
   }

   public System.Collections.Generic.IEnumerator<CFH> GetEnumerator() 
   {
      return(System.Collections.Generic.IEnumerator<CFH>) new CFX.yO(list);
   }
   
   // Explicit interface implementation for non-generic interface:
   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
   {
       System.Collections.IEnumerator enumerator = this.GetEnumerator();
       return enumerator;
   }

public class yO : System.Collections.Generic.IEnumerator<CFH>
   {
      private CFr enumer = null;
       private CFH item = null;

      public yO(CFr enumer) 
      {
         this.enumer = enumer;
      }

      /// <summary>
      /// Ends the enumeration with the same Y(null) call that dy makes, so finishing a foreach has
      /// the same effect as calling dy. HK exceptions from this call are dropped.
      /// </summary>
      public void Dispose() 
      {
         try 
         {
             enumer.Y(null);
         }
          catch (HK /* ignore */)
         {
         }
      }

      /// <summary>
      /// Advances with v(-1) and caches the result of q() for Current; once the end is reached,
      /// Current becomes null.
      /// </summary>
      public bool MoveNext() 
      {

          if (enumer.v(-1))
         {
            item = enumer.q();

             return true;
         }

          item = null;
         return false;
      }

      /// <summary>
      /// Reset always throws HK with code rsb:iterator.
      /// </summary>
      public void Reset() 
      {
          throw new HK("rsb:iterator", "Reset is not supported.");
      }

      public CFH Current 
      {
         get 
         {
             return this.item;
         }
      }

      object System.Collections.IEnumerator.Current
      {
       get
       {
       return this.item;
       }
      }
   }
}
}
