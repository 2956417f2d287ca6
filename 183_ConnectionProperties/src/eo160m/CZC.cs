/**
 *
 * <summary>
 * <last/> keyword handler
 * </summary>
 */
using System;

namespace eo160m
{
   /*
    *
    * <last/> keyword handler
    *
    */
   class CZC : CWX {
      private EUv node;
      public CZC(EUv n) 
      {
         // The parent node's handler is created through CZy.I if it is missing, so its cnv can be
         // checked. The keyword is accepted only directly under a CSB or CXl handler, and it must
         // carry no attributes.
         node = n;
         CZy.I(node.l());
         // make sure parent is proper
         if (!(node.l().cnv is CSB || node.l().cnv is CXl))
         {
            throw new CSy("rsb:last", "rsb:last can only be within rsb:call or rsb:enum.", node);
         }

         if (n.u != null && n.u.m() != 0)
         {
            throw new CSy("rsb:last", "rsb:last should not have any attributes.", node);
         }

      }

      public void aB(CFn ctx) 
      {
         // Calls ctx.N and then ctx.Tl with the node's F before running each child's handler in
         // order; children without a handler are skipped.
         ctx.N();
         ctx.Tl(node.F);
         EyW children = node.R();
         for(EyZ ci = children.Y(); ci.GC();) 
         {
            EUv n = (EUv)ci.GL();
            CWX k = (CWX)n.cnv;
            if(k != null) 
            {
               k.aB(ctx);
            }
         }
      }

      public void aV(CHJ tctx) 
      {
         // A CHm context gets an rsb:last entry with the children's output added under it; any
         // other context only gets g called with rsb:last.
         if(tctx is CHm) 
         {
            AppendChildren((CHm)tctx);
         }
         else 
         {
            tctx.g("rsb:last");
         }
      }

      private void AppendChildren(CHm tctx)
      {
         tctx.j("rsb:last").N();
         EyW children = node.R();
         for(EyZ ci = children.Y(); ci.GC();) 
         {
            EUv n = (EUv)ci.GL();
            CWX k = (CWX)n.cnv;
            if(k != null) 
            {
               k.aV(tctx);
            }
         }
      }
   }
}
