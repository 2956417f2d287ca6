/*
 * Merges a statement with the query in its child table reference, so that the statement's select
 * list, Where, Having, Targets, OrderBy, Limit and Offset are rewritten in terms of that query. wy
 * first runs an EmT visitor over the statement's children. It then reads the statement's parts
 * into a StatementParts holder, calls ExpandStarSelect for the child and for each linked entry,
 * and writes the holder back onto the statement. CheckNormalization, with its helpers, decides
 * whether each query may be merged and throws when it may not. One StatementParts instance is
 * shared by every ExpandStarSelect call, so each call works on parts already rewritten by the one
 * before.
 */
namespace sx230X
{
   using System.Collections;
   using System.Collections.Generic;
   
   using sx374X;
   
   using sx493X;
   using sx494X;
   using sx495X;
   using sx500X;
   using sx504X;
   using sx596X;
   using sx597X;
   using sx598X;
   using sx603X;
   using sx612X;
   using sx620X;
   using sx621X;
   using sx630X;
   using sx683X;
   using sx684X;
   using sx711X;
   
   /// <summary>
   /// This class is responsible for selecting all columns for statements with star projections.
   /// </summary>
   internal sealed class EmE : Epm
   {
      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="processor">Parent SQL Statement processor.</param>
      /// <param name="errors">Error list.</param>
      public EmE (
            Epm processor,
            IList<System.Exception> errors
      )
         : base(processor, errors)
      {
      }

      /// <summary>
      /// This method overrides in visitor.
      /// </summary>
      /// <param name="me">Model element</param>
      /// <param name="etk">Connection for DB access.</param>
      public override void wy(
            EII me,
            KJ etk
      )
      {
         // Anything that is not an ERh returns untouched, so the ERI branch below is reached only
         // by elements that are also ERh.
         if(false == me is ERh)
         {
            return;
         }
         else if(me is ERI)
         {
            // An ERI is not merged itself; t() is processed and then a(), each as a separate
            // statement.
            wy(((ERI)me).t(), etk);
            wy(((ERI)me).a(), etk);
            return;
         }
         ERh ss = (ERh)me; // statement

         // new children visitor
         EmT evt = new EmT(this, this.N, etk);
         // Children are visited before the merge. EmT records most exceptions from the nested
         // statements in N instead of letting them escape.
         ss.BZ(evt);

         // cannot process without child
         ERR sss = ss.lF();
         // There is nothing to merge when there is no child lF(), or when the child's AA() is set.
         if((null == sss)
               || (null != sss.AA()))
         {
            return;
         }

         // accessors
         EmE.StatementParts args = EmE.StatementParts.From((ERF)ss);

         // A child that satisfies Am() is merged first. A CheckNormalization failure here is not
         // caught and leaves wy, while failures on linked entries below are only recorded.
         if(sss.Am())
         {
            CheckNormalization(ss, sss.Q());

            // A child query without its own lF() gets a placeholder ERR named
            // "NO_TABLE_QUERY_TABLE" before the rewrite.
            if(null == sss.Q().lF())
            {
               sss.Q().Sw(new ERR("NO_TABLE_QUERY_TABLE"));
            }

            // make select list star only select of one query specification
            ERR tsa = ExpandStarSelect(args, sss.Q(), sss.E());

            // evesc is built from the original child before sss is reassigned. As a result, every
            // linked Y() term is rewritten against the first query's names, not against the merged
            // result.
            if(sss.AE())
            {
               // embed query specification with parenthesis and do star select
               EmW evesc = new EmW(new ERR(sss.Q(), sss.E()));
               // tsa takes the child's place, and the parts of the child's link are carried over
               // unchanged.
               sss = EQs.g(tsa, sss.L().a(), sss.L().P(), sss.L().h(), sss.L().W(), sss.L().Y()); // apply to first subselect
               for(ERR esc = sss;
                     esc.AE();
                     esc = esc.L().a())
               {
                  // Each link is replaced by a copy whose Y() has passed through the EmW replacer;
                  // its other four parts are kept.
                  Ega eg = esc.L();
                  Eva ee1 = (Eva)EQs.g(eg.Y(), (EvT)null, evesc);
                  Ega eg2 = new Ega(eg.P(), eg.a(), ee1, eg.W(), eg.h());
                  sss = EQs.o(sss, eg, eg2);
               }
            }
            else
            {
               sss = tsa;
            }
         }
         // Walks the links onward from the current sss. epds advances to each link's a(), so the
         // first pass handles the entry after the child.
         ERR epds = sss;
         while(epds.AE())
         {
            // get the query specification
            Ega eg = epds.L();   // next query specification backward
            epds = eg.a();

            // An entry is left as it is when it is not Am(), when its query's lH() holds, or when
            // its query already has a Where (lc()).
            if(false == epds.Am())
            {
               continue;
            }
            else if(epds.Q().lH())
            {
               continue;
            }
            else if(null != epds.Q().lc())
            {
               continue;
            }

            // A rejected entry is recorded in N and the loop moves on, so one unsupported entry
            // does not stop the others.
            try
            {
               CheckNormalization(ss, epds.Q());
            }
            catch(System.Exception e)
            {
               N.Add(e);
               continue;
            }

            // make select list star only select of one query specification
            ERR tsa = ExpandStarSelect(args, epds.Q(), epds.E());

            // An entry that has its own link keeps that link on tsa.
            if(epds.AE())
            {
               // embed query specification with parenthesis and do star select
               tsa = EQs.g(tsa, epds.L().a(), epds.L().P(), epds.L().h(), epds.L().W(), epds.L().Y()); // apply to first subselect
            }
            // The link's Y() is rewritten with an EmW built from the original entry, as in the
            // first-entry case above.
            Eva ev = (Eva)EQs.g(eg.Y(), (EvT)null, new EmW(new ERR(epds.Q(), epds.E())));

            Ega eg2 = new Ega(eg.P(), tsa, ev, eg.W(), eg.h());
            // sss takes the returned value, so the final Sw writes the chain with the rebuilt
            // link.
            sss = EQs.o(sss, eg, eg2);
         }
         // The holder's parts, rewritten by every ExpandStarSelect call, are written back to ss;
         // OrderBy is passed together with ss.TD().
         ss.Sw(sss);
         ss.SR(args.SelectList);
         ((ERF)ss).v(args.Having);
         ss.Sq(args.Where);
         ss.SO(args.Targets);
         ((ERF)ss).k(args.OrderBy, ss.TD());
         ss.Y(args.Limit);
         ss.d(args.Offset);
      }

      /// <summary>
      /// Makes star select list in <paramref name="qr" /> specification.
      /// </summary>
      /// <param name="args">Arg ref.</param>
      /// <param name="qr">Query specification.</param>
      /// <param name="nm">Derived table name.</param>
      /// <returns>Star select query specification.</returns>
      private ERR ExpandStarSelect(
            EmE.StatementParts args,
            ERh qr,
            string nm
      )
      {
         // When EKI.t accepts qr's select list, the incoming Where is folded into Having through
         // EQs.t and Where is cleared.
         if(EKI.t(qr.lK()))
         {
            args.Having = (Eva)EQs.t(args.Having, args.Where);
            args.Where = (Eva)null;
         }
         // c is read once; the loop only replaces elements with u, so the count does not change.
         int c = args.SelectList.a();

         EmW evesc = new EmW(new ERR(qr, nm));

         // table alias qualify the expressions
         for(int j = 0;
               j < c;
               j++)
         {
            EvW es1 = args.SelectList.o(j);

            // Star entries (EpB) are left alone. References qualified with a name that Ba.nB does
            // not match to nm are kept as they are.
            if(es1 is EpB)
            {
               continue;
            }
            else if((null != es1.Tq())
                  && !Ba.nB(es1.Tq().E(), nm))
            {
               continue;
            }

            EvW es = (EvW)EQs.g(es1, (EvT)null, evesc);

            args.SelectList.u(j, es); // replace element
         }

         // evrowid maps terms taken from qr itself, while evesc maps terms from the outer
         // statement; both are built on qr under the name nm.
         Emc evrowid = new Emc(new ERR(qr, nm));

         // The outer Where is mapped through evesc and then combined with qr's own Where, which is
         // mapped through evrowid. Having is combined with qr's Having, which is not mapped.
         args.Where = (Eva)EQs.g(args.Where, (EvT)null, evesc);
         args.Where = (Eva)EQs.t(args.Where, EQs.g(qr.lc(), (EvT)null, evrowid));

         args.Having = (Eva)EQs.g(args.Having, (EvT)null, evesc);
         args.Having = (Eva)EQs.t(args.Having, ((ERF)qr).i());

         for(int j = 0;
               j < args.Targets.a();
               j++)
         {
            ERT t1 = args.Targets.o(j);
            EvT s1 = t1.X();

            // Only EgT targets are rewritten. A changed target with Tx() set is rebuilt through
            // EZx using its own m(), and its ERT is recreated keeping Q(), C() and j().
            if(false == s1 is EgT)
            {
               continue;
            }
            EvW es = (EvW)EQs.g(s1, (EvT)null, evesc);
            if(es != s1)
            {
               if(es.Tx())
               {
                  es = (EvW)new EZx().h(es).P(es.m(), false).X();
               }
               ERT t2 = new ERT(es, t1.Q(), t1.C(), t1.j());

               args.Targets.u(j, t2);
            }
         }
         // qr's own Targets are appended after the outer ones. Each is mapped through evrowid and
         // wrapped in a new ERT only when the mapping changed it.
         for(int j = 0;
               j < qr.TS().a();
               j++)
         {
            ERT t2 = qr.TS().o(j);
            EvT es = EQs.g(t2.X(), (EvT)null, evrowid);

            if(es != t2.X())
            {
               t2 = new ERT(es, t2.Q(), t2.C(), t2.j());
            }
            args.Targets.Add(t2);
         }

         // fixes in order by
         for(int j = 0;
               j < args.OrderBy.a();
               j++)
         {
            EvT es1 = args.OrderBy.o(j);
            EvT es = EQs.g(es1, (EvT)null, evesc);

            // Unchanged entries stay as they are. Changed entries are stored directly, unless they
            // are EvW with Tx() set, which are rebuilt with their m() like the targets above.
            if(es == es1)
            {
               continue;
            }
            if((false == es is EvW)
                  || !((EvW)es).Tx())
            {
               args.OrderBy.u(j, es);
            }
            else
            {
               args.OrderBy.u(j, new EZx().h(es).P(((EvW)es).m(), false).X());
            }
         }

         // qr's ordering entries are appended after the outer ones.
         foreach(EvT es1 in qr.TI())
         {
            args.OrderBy.Add(EQs.g(es1, (EvT)null, evrowid));
         }

         // qr's Limit and Offset replace the outer values only when set; for example, an outer
         // Limit survives when qr has no Limit.
         if(null != qr.i())
         {
            args.Limit = qr.i();
         }
         if(null != qr.C())
         {
            args.Offset = qr.C();
         }

         ERR evnqs;

         // With TT() entries, qr.lF() is returned as is. Otherwise a new ERR is built from its
         // parts, passing nm and a null Ega in the fourth and fifth places.
         if(qr.TT().a() > 0)
         {
            evnqs = qr.lF();
         }
         else
         {
            evnqs = new ERR(qr.lF().m(), qr.lF().r(), qr.lF().s(), nm,
                  (Ega)null,
                  qr.lF().o(), qr.lF().Q(), qr.lF().P(), qr.lF().Ax(), qr.lF().AA());
         }
         return evnqs;
      }

      /// <summary>
      /// Validates normalization and throws exception if applicable.
      /// </summary>
      /// <param name="q1">query specification owner.</param>
      /// <param name="q2">star select query specification.</param>
      private static void CheckNormalization(
            ERh q1,
            ERh q2
      )
      {
         bool f1 = q2 is ERF;
         bool matf = (null == q1.lc())
               || (q1.lc() is EvN);
         // c1ok holds when q2 has no TT() entries or when q1's child has no further link.
         bool nope2 = 0 == q2.TT().a();
         bool noset = false == q1.lF().AE();
         bool c1ok = nope2
               || noset;
         // forsel holds when EKI.t rejects q1's select list and q1 has no OrderBy entries; matft
         // applies the same test to q2.
         bool forsel = false == EKI.t(q1.lK())
               && 0 == q1.TI().a();
         bool matft = false == EKI.t(q2.lK())
               && 0 == q2.TI().a();
         bool nofc = false == HasAggregateOperand(q2.lK());
         // When q2.j() holds, q2 must not have lH() and its select list must have exactly one
         // element.
         bool cq2ok = (false == q2.j())
               || (q2.j()
                     && false == q2.lH()
                     && 1 == q2.lK().a());

         bool qok = false;
         bool c2ok = true;

         // cx3 flags the case where q1 and q2 both carry C() or i().
         bool cx3 = ((null != q1.C()) || (null != q1.i()))
               && ((null != q2.C()) || (null != q2.i()));
         bool ecol = q2.a();
         // agg holds when q2 has an lF(), or when q1's child is unlinked, forsel holds and q1's
         // Where is null or an EvN.
         bool agg = (null != q2.lF())
               || ((noset) && (forsel && (matf)));

         if(q2 is ERF)
         {
            c2ok = ((ERF)q2).X().a() <= 1;
         }
         // If forsel is true and matft is false, qok depends on noset and matf. If forsel is
         // false, qok follows matft alone, so with both false qok stays false.
         if((forsel) && (matft))
         {
            qok = true;
         }
         else if(forsel)
         {
            if((noset) && (matf))
            {
               qok = true;
            }
         }
         else if(matft)
         {
            qok = true;
         }
         
         // ev3 fails only when both q1 and q2 have a non-empty Targets list.
         bool ev3 = (null == q1.TS())
               || (0 == q1.TS().a())
               || (null == q2.TS())
               || (0 == q2.TS().a());
         
         // Every flag must hold for the merge, and q2 must not be an ERI.
         bool evread = (false == q2 is ERI)
               && HasNoConflicts(q1, q2, forsel)
               && f1
               && c1ok
               && qok
               && false == cx3
               && c2ok
               && false == ecol
               && cq2ok
               && agg
               && nofc
               && ev3;
         if(false == evread)
         {
            string obl = "Normalization No Support Exception";
            string crf = "Normalization is not supported for the SQL statement '{0}'.";
            // The thrown exception carries q1's ToString() as the statement text.
            throw EKU.a(obl, crf, new object[] { q1.ToString() });
         }
      }
      
      private static bool HasNoConflicts(
            ERh q1,
            ERh q2,
            bool forsel
      )
      {
         // cok marks a conflict: an ERv in q2's select list, or a select list that refers to its
         // own aliases while q1 has OrderBy entries.
         bool cok = false;

         EIZ<EvW> sl = ((ERF)q2).lK();

         foreach(EvW es in sl)
         {
            if(es is ERv)
            {
               cok = true;
               break;
            }
         }
         cok |= (HasAliasReference(((ERF)q2).lK())
               && q1.TI().a() > 0);
         
         // csf holds when q2 has ERh.i() or C() set while q1 has lH() or forsel is false.
         bool csf = ((null != ((ERh)q2).i())
               || (null != ((ERF)q2).C()))
               && ((q1.lH())
                     || (false == forsel));
         // attlc holds when q1 has no TT() entries, or when q2 has neither a Where nor ERh.i().
         bool attlc = (1 > q1.TT().a())
               || ((null == ((ERF)q2).lc())
                     && (null == ((ERh)q2).i()));

         return (attlc)
               && (false == csf)
               && (false == cok);
      }

      /// <summary>
      /// Determines if the select list holds an aggregate with an operand.
      /// </summary>
      /// <param name="sl">Select list.</param>
      /// <returns>True iif such an aggregate exists.</returns>
      private static bool HasAggregateOperand(
            EIZ<EvW> sl
      )
      {
         // Returns at the first EgE whose o() is non-null; an empty list gives false.
         foreach(EvW es in sl)
         {
            if((es is EgE)
                  && ((EgE)es).o() != null)
            {
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Determines if any select list element refers to an alias of the same select list.
      /// </summary>
      /// <param name="sl">Select list.</param>
      /// <returns>True iif such a reference exists.</returns>
      private static bool HasAliasReference(
            EIZ<EvW> sl
      )
      {
         // put column alias/names in list
         EoZ<string> slist = new EoZ<string>();

         // All names are collected before any element is tested, so a reference can match an alias
         // defined before or after it.
         foreach(EvW es in sl)
         {
            if(es.Tx())
            {
               slist.Add(es.m());
            }
         }
         foreach(EvW es in sl)
         {
            if(ReferencesAlias(slist, es))
            {
	            return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Determines if given expression refers to one of the alias names.
      /// </summary>
      /// <param name="slist">List of alias names.</param>
      /// <param name="ex">expr.</param>
      /// <returns>True iif referenced.</returns>
      private static bool ReferencesAlias(
            EoZ<string> slist,
            EvT ex
      )
      {
         // Descends through EgE operands and through both sides of Evh and Evo; any other type
         // gives false.
         if(ex is EgE)
         {
            EIZ<EvT> exlist = ((EgE)ex).Y();
               // process all non-terminating operands
            foreach(EvT es in exlist)
            {
               if(ReferencesAlias(slist, es))
               {
                  return true;
               }
            }
         }
         else if(ex is Evh)
         {
            if(ReferencesAlias(slist, ((Evh)ex).d()))
            {
               return true;
            }
            else if(ReferencesAlias(slist, ((Evh)ex).P()))
            {
               return true;
            }
         }
         else if(ex is Evo)
         {
            if(ReferencesAlias(slist, ((Evo)ex).n()))
            {
               return true;
            }
            else if(ReferencesAlias(slist, ((Evo)ex).m()))
            {
               return true;
            }
         }
         else if(ex is EgT)
         {
            EgT exid1 = (EgT)ex;	   // column identifier

            // An EgT with Tx() set is not counted as a reference.
            if(exid1.Tx())
            {
               return false;
            }

            foreach(string se2 in slist)
            {
               // For example, with names {"X"}, an EgT whose m() matches "X" under Ba.nB and whose
               // Tx() is false returns true, even when nested inside an Evh.
               if(Ba.nB(se2, exid1.m()))
               {
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Holds the outer statement's parts from From until they are written back at the end of wy.
      /// </summary>
      private sealed class StatementParts
      {
         public EIZ<EvW> SelectList;
         public Eva Where;
         public Eva Having;
         public EIZ<EvT> OrderBy;
         public EIZ<ERT> Targets;
         public EvT Limit;
         public EvT Offset;

         public static EmE.StatementParts From(
               ERF qs
         )
         {
            EmE.StatementParts z3 = new EmE.StatementParts();
            z3.SelectList = qs.lK();
            z3.OrderBy = qs.TI();
            z3.Targets = qs.TS();
            z3.Where = qs.lc();
            z3.Having = qs.i();
            // The cast selects ERh's i() for Limit, which is a different member from the ERF i()
            // read for Having.
            z3.Limit = ((ERh)qs).i();
            z3.Offset = qs.C();
            
            return z3;
         }
      }
   }
}
