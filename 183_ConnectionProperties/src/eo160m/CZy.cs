/**
 *
 * <summary>
 * <code>Meta</code> is a directory class that keeps track of the keyword handlers.
 * </summary>
 */
using System;

namespace eo160m
{
	/// <summary>
	/// Maps a parsed node to its keyword handler by name, stores the new handler in the node's cnv
	/// and tells a CSd parent about the new child.
	/// </summary>
	sealed class CZy {
		public static CWX I(EUv n) 
      {
         CWX mk = null;
         string k = n.q();
         // A node that already has a handler is left alone and null is returned, so CZC can call
         // this on a parent that may already be set up.
         if(n.cnv != null) 
         {
            ;
         }
         else if(n.I().StartsWith("rsb:")) 
         {
            if(ECB.U(k, "info")) 
            {
               mk = new CFv(n);
            }
            else if(ECB.U(k, "set")) 
            {
               mk = new Eyy(n);
            }
            else if(ECB.U(k, "setc")) 
            {
               mk = new EyC(n);
            }
            else if(ECB.U(k, "setm")) 
            {
               mk = new EyE(n);
            }
            else if(ECB.U(k, "call")) 
            {
               mk = new CSB(n);
            }
            else if(ECB.U(k, "check")) 
            {
               mk = new CSn(n);
            }
            else if(ECB.U(k, "enum")) 
            {
               mk = new CXl(n);
            }
            else if(ECB.U(k, "first")) 
            {
               mk = new CFy(n);
            }
            else if(ECB.U(k, "last")) 
            {
               mk = new CZC(n);
            }
            else if(ECB.U(k, "unset")) 
            {
               mk = new Eym(n);
            }
            else if(ECB.U(k, "restrict")) 
            {
               mk = new CZS(n);
            }
            else if(ECB.U(k, "include")) 
            {
               mk = new CFB(n);
            }
            else if(ECB.U(k, "includec")) 
            {
               mk = new CFd(n);
            }
            else if(ECB.U(k, "map")) 
            {
               mk = new CZm(n);
            }
            else if(ECB.U(k, "cache")) 
            {
               mk = new CSA(n);
            }
            else if(ECB.U(k, "select") || ECB.U(k, "switch")) 
            {
               mk = new CZZ(n);
            }
            else if(ECB.U(k, "case")) 
            {
               mk = new CSQ(n);
            }
            else if(ECB.U(k, "render")) 
            {
               mk = new CZH(n);
            }
            else if(ECB.U(k, "else"))
            {
               mk = new CXv(n);
            }
            else if(ECB.U(k, "equal") || ECB.U(k, "equals")) 
            {
               mk = new CFJ(n);
            }
            else if(ECB.U(k, "exist") || ECB.U(k, "exists") || ECB.U(k, "notnull")) 
            {
               mk = new CFm(n);
            }
            else if(ECB.U(k, "notexist") || ECB.U(k, "notexists") || ECB.U(k, "null")) 
            {
               mk = new CFp(n);
            }
            else if(ECB.U(k, "notequal") || ECB.U(k, "notequals")) 
            {
               mk = new CFA(n);
            }
            else if(ECB.U(k, "if")) 
            {
               mk = new CSv(n);
            }
            else if(ECB.U(k, "throw")) 
            {
               mk = new Eyo(n);
            }
            else if(ECB.U(k, "finally")) 
            {
               mk = new CXZ(n);
            }
            else if(ECB.U(k, "try")) 
            {
               mk = new EyJ(n);
            }
            else if(ECB.U(k, "print")) 
            {
               mk = new CZT(n);
            }
            else if(ECB.U(k, "catch")) 
            {
               mk = new CSK(n);
            }
            else if(ECB.U(k, "break")) 
            {
               mk = new CSE(n);
            }
            else if(ECB.U(k, "push")) 
            {
               // push gets a CSB with D(true), the same handler type as call, when any attribute
               // name starts with op in any letter case; otherwise it gets a CZr. For example, an
               // attribute named Op or operation selects CSB.
               bool vp = false;
               EyZ ai = n.u.Y();
               while(ai.GC()) 
               {
                  EUK a = (EUK)ai.GL();
                  string aid = a.g();
                  if(aid.ToLower().StartsWith("op")) 
                  {
                     vp = true;
                     break;
                  }
               }
               if(vp) 
               {
                  CSB c = new CSB(n);
                  c.D(true);
                  mk = c;
               }
               else 
               {
                  mk = new CZr(n);
               }
            }
            else if(ECB.U(k, "match")) 
            {
               mk = new CZA(n);
            }
            else if(ECB.U(k, "continue")) 
            {
               mk = new CSr(n);
            }
            else if(ECB.U(k, "default")) 
            {
               mk = new CXC(n);
            }
            else if(ECB.U(k, "script")) 
            {
               mk = new CZX(n);
            }
            else if(ECB.U(k, "validate") || ECB.U(k, "assert")) 
            {
               mk = new EyA(n);
            }
            else if(CFG.S().ContainsKey(k)) 
            {
               mk = new CWF(n);
            }
            else 
            {
               throw new CSy("rsb:parse", "Could not recognize the keyword '" + k + "'. Please verify the keyword name.", n);
            }
            // After the handler is stored, a parent whose handler is a CSd is given the node
            // through MT; a parent with no handler is passed over.
            n.cnv = mk;
            if(n.l() != null && n.l().cnv is CSd) {
               ((CSd)n.l().cnv).MT(n);
            }
         }
         else 
         {
            throw new CSy("rsb:parse", "Could not recognize the keyword '" + n.I() + "'. Please verify the keyword name.", n);
         }
         return mk;
      }
	}
}
