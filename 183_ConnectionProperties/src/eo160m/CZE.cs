/*
 * Runs one operation on behalf of a call keyword and moves values between the caller's context and
 * that operation. The operation is given either as a path, which CHB.t parses into a name and
 * input values, or directly as an lS object. When only the name is known, it is resolved lazily
 * through ctx.P. A CFQ describing the operation is built once and reused. A wraps the input,
 * output and meta items in CFW objects, runs the operation and turns its failures into HK errors
 * tagged with the operation name.
 */
using System;

namespace eo160m
{
   /*
    *
    * The OperationCallOperation represents a <rsb:call> function and has to marshall values to and form the
    * target operation.
    *
    */
  class CZE : CSU 
   {
      private string itemName;
      string opName;
      lS op;
      string target = "";
      string context = "";
      CXE opmetaitem = new CXE();
      CFQ opitem = null;

      public CZE(string fpath) {
         target = fpath;
         // CHB.t fills opmetaitem and writes the operation name into the one-element array p.
         string[] p = new string[1];
         CHB.t(fpath, opmetaitem, p);
         opName = p[0];
         itemName = opName;
      }

      public CZE(lS aop) 
      {
         op = aop;
         opName = CHB.K(aop);
         itemName = "RSBOperation";
      }

      public CFQ az(CFn ctx) 
      {

         if (op == null) 
         {
            op = ctx.P(opName);
         }

         if (opitem == null) 
         {
            opitem = new CFQ(itemName);
            string rssp = op.Qk();
            if (rssp != null) 
            {
               opitem.D(rssp);
            }
         }

         return opitem;
      }

      public void aJ(string s) 
      {
         context = s;
      }

      public void Qd(CFn ctx, bool plugin) 
      {
         opmetaitem = new CXE();
         if (op == null) 
         {
            op = ctx.P(opName);
         }
         // opmetaitem is rebuilt on every call, and the target path is parsed again with the
         // context string from aJ appended, so a value set through aJ takes effect only here.
         if (target.Length > 0) 
         {
            CHB.t(target + context, opmetaitem, null);
         }
         A(op, ctx);
      }

      private void RunOperation(lS mop, CSl info) {
         int stackable = CFG.S(mop);
         // When CFG.S reports a stack position, the operation itself is not run. Instead, a
         // partition is built from the input item's QB("*", true), and the results from CFG.t are
         // copied one by one into new output items through dQ, MJ and @do.
         if(stackable != -1) {
            CFW partition = new CFW(((CFW)info.dT()).A().QB("*", true));
            CFG.O(partition, stackable);

            CFH[] items = CFG.t(stackable);
            for(int i=0; i<items.Length; i++){
               CFH sitem = info.dQ();
               sitem.MJ(items[i]);
               info.@do();
            }
         } else {
            mop.kQ(info);
         }
      }

      public void A(lS op, CFn ctx) 
      {

         if (opitem == null) 
         {
            opitem = new CFQ(itemName);
            string rssp = op.Qk();
            if (rssp != null) 
            {
               opitem.D(rssp);
            }
         }

         // When ctx.bwy.e is info, the operation is not run and only opitem.O is called.
         if (ctx.bwy.e != null && ctx.bwy.e.Equals("info")) 
         {
            opitem.O(ctx);
         }
         else 
         {
            opmetaitem.MG(ctx.A());

            CXE gi = opitem.t(opmetaitem, ctx);

            // Values from opmetaitem are merged into the input item only when opitem.J is false.
            if (!opitem.J) 
            {
                gi.MG(opmetaitem);
            }

            CFW geri = new CFW(gi);
            CFW peri = new CFW(ctx.P());
            CFW meri = new CFW(ctx.W());

            CXE meta = ctx.W();
            string prefix = opitem.P();
            if (!CHB.c(prefix)) 
            {
               peri.R(prefix);
            }
            try 
            {
               // _path is set on the meta item only while the operation runs, and it is cleared in
               // finally even when the operation throws.
               meta.ki("_path", (string)ctx.M.m());
               CSl opinfo = new CSl(ctx, geri, peri, meri, ctx.j());
               RunOperation(op, opinfo);
            }
            catch (System.Exception e) 
            {
               if(e is CSy) 
               {
                  throw (CSy)e;
               }
               if(e is CSS) 
               {
                  throw (CSS)e;
               }
               // CSy and CSS pass through unchanged. An HK with a null or empty code is rebuilt
               // with the operation's name as its code, and any other exception becomes an HK
               // carrying its message and stack trace.
               if(e is HK) 
               {
                  if(((HK)e).e() == null || ((HK)e).e().Length == 0) 
                  {
                     throw new HK(CHB.g(opName), ((HK)e).l(), ((HK)e).b());
                  }
                  throw ((HK)e);
               }
               throw new HK(CHB.g(opName), e.Message, e.StackTrace);
            }
            finally 
            {
               meta.ki("_path", (EyW)null);
            }

         }
      }


   }

}
