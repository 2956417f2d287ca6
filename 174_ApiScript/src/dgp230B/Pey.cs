/*
 * Walks a parsed condition tree and returns every PLX node it reaches, in depth-first visit order.
 * Five mutually recursive helpers pass work to each other by kind: conditions go to operand
 * expressions or sources, expressions to nodes, nested expressions or sources, sources to select
 * lists, filters and joins, and joins to their source and chained join. Unmatched kinds and null
 * conditions, expressions, sources or nodes add nothing.
 */
using System;

namespace dgp230B
{
    internal sealed class Pey
    {
        /// <summary>
        /// The result list starts empty and the helpers fill it in place, so a PTM that matches no
        /// condition kind yields an empty list.
        /// </summary>
        public static Psk<PTG> y(PTM d)
        {
            Psk<PTG> f = new Psk<PTG>();
            CollectFromCondition(f, d);
            Psk<PTG> g = f;
            return g;
        }
        private static void CollectFromNode(Psk<PTG> result, PTG node)
        {
            // A PLb node holds a list of expressions, and each one is walked. The finally block
            // disposes the enumerator even if a nested walk throws.
            if (node is PLb)
            {
                PTb<PTX> items = ((PLb)node).y().o();
                try
                {
                    while (items.MoveNext())
                    {
                        CollectFromExpression(result, items.Current);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
            else if (node is PcQ || node is PcI)
            {
                CollectFromExpression(result, node.sM());
            }
            else if (node is PLX)
            {
                // Only PLX nodes are collected; every other node kind is either unpacked above or
                // skipped.
                result.Add(node);
            }
        }
        private static void CollectFromJoin(Psk<PTG> result, PcF join)
        {
            // The join's own source is always walked. Its condition, the chained join and the L()
            // expression list are walked only when h() returns a link.
            CollectFromSource(result, join.X());
            PLM next = join.h();
            if (next != null)
            {
                CollectFromCondition(result, next.q());
                // Recursing on next.R() follows a chain of joins until one with no h() link ends
                // it.
                CollectFromJoin(result, next.R());
                PTb<PTX> items = join.L().q().o();
                try
                {
                    while (items.MoveNext())
                    {
                        CollectFromExpression(result, items.Current);
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }
            }
        }
        private static void CollectFromSource(Psk<PTG> result, PcH source)
        {
            if (source is PcR)
            {
                // A PcR combines two sources, walked X() first and then b().
                PcR pair = (PcR)source;
                CollectFromSource(result, pair.X());
                CollectFromSource(result, pair.b());
            }
            else if (source is Pcc)
            {
                Pcc select = (Pcc)source;
                PTb<PTG> nodes = select.Al().o();
                try
                {
                    while (nodes.MoveNext())
                    {
                        CollectFromNode(result, nodes.Current);
                    }
                }
                finally
                {
                    if (nodes != null)
                    {
                        ((IDisposable)nodes).Dispose();
                    }
                }
                // A select contributes its selected nodes first, then its AQ() condition, then
                // every join from b(), which sets the order of the returned nodes.
                CollectFromCondition(result, select.AQ());
                PTb<PcF> joins = select.b().o();
                try
                {
                    while (joins.MoveNext())
                    {
                        CollectFromJoin(result, joins.Current);
                    }
                }
                finally
                {
                    if (joins != null)
                    {
                        ((IDisposable)joins).Dispose();
                    }
                }
            }
        }
        private static void CollectFromExpression(Psk<PTG> result, PTX expression)
        {
            if (expression is PTG)
            {
                CollectFromNode(result, (PTG)expression);
            }
            else if (expression is Pca)
            {
                // A Pca wraps a source, so nodes inside a select nested in an expression are also
                // collected.
                CollectFromSource(result, ((Pca)expression).G());
            }
            else if (expression is Pcb)
            {
                // Both operands of a Pcb are walked, b() before U().
                CollectFromExpression(result, ((Pcb)expression).b());
                CollectFromExpression(result, ((Pcb)expression).U());
            }
            else if (expression is PTM)
            {
                CollectFromCondition(result, (PTM)expression);
            }
            else if (expression is PLI)
            {
                foreach (PTX item in ((PLI)expression).S())
                {
                    CollectFromExpression(result, item);
                }
            }
        }
        private static void CollectFromCondition(Psk<PTG> result, PTM condition)
        {
            if (condition is PTH)
            {
                PTH binary = (PTH)condition;
                CollectFromExpression(result, binary.k());
                CollectFromExpression(result, binary.c());
            }
            else if (condition is PTN)
            {
                PTN unary = (PTN)condition;
                CollectFromExpression(result, unary.k());
            }
            else if (condition is PTT)
            {
                PTT exists = (PTT)condition;
                CollectFromSource(result, exists.m());
            }
            else if (condition is PTc)
            {
                PTc membership = (PTc)condition;
                CollectFromExpression(result, membership.G());
                // m() is optional, but when present it must be a Pca, because the cast below
                // throws otherwise.
                PTX subquery = membership.m();
                if (subquery != null)
                {
                    CollectFromSource(result, ((Pca)subquery).G());
                }
            }
            else if (condition is PTL)
            {
                PTL predicate = (PTL)condition;
                // G() and m() are walked only when G() is set, and m() is skipped when i() matches
                // "PREDICT TRUE" by Ga.uQ. n() is walked in every case.
                if (predicate.G() != null)
                {
                    CollectFromExpression(result, predicate.G());
                    if (!Ga.uQ("PREDICT TRUE", predicate.i()))
                    {
                        CollectFromExpression(result, predicate.m());
                    }
                }
                CollectFromExpression(result, predicate.n());
            }
        }
        public Pey()
        {
        }
    }
}
