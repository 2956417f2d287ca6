/*
 * Rewrites Not operators in the operand lists of expression groups. Visit walks through binary
 * nodes to reach groups and lets a GroupListener visit each one. It then scans the group's
 * operands: each one whose unary chain holds UnaryOp.Not is folded by FoldUnaryChain, restructured
 * by ExpandNot and put back in the list. The static helpers build new Expr objects rather than
 * editing their input.
 */
using System;
using System.Collections.Generic;

namespace App.Failures
{
    internal sealed class NotPushdownVisitor : ExpressionVisitor
    {
        public NotPushdownVisitor(ExpressionVisitor parent, IList<Exception> errors) : base(parent, errors)
        {
        }

        public override void Visit(Node node, IRowProvider rows)
        {
            if (!(node is ChildrenNode)) {
                return;
            }

            // Binary nodes are not rewritten themselves; both sides are visited with the same row
            // provider.
            if (node is BinaryNode) {
                Visit(((BinaryNode) node).O(), rows);
                Visit(((BinaryNode) node).p(), rows);
                return;
            }

            // Any other ChildrenNode is handled as a NodeGroup, and the listener runs before its
            // operands are scanned.
            var expr = (NodeGroup) node;
            var visitor = new GroupListener(this, T, rows);
            expr.GE(visitor);

            var operands = expr.w();
            var replacedAny = false;
            for (var i = 0; i < operands.K(); i++)
            {
                var operand = operands.T(i);
                if (!ContainsNot(operand))
                {
                    continue;
                }

                replacedAny = true;
                var converted = FoldUnaryChain(operand);
                var expanded = ExpandNot(converted);
                // The operand is replaced at index i, so the list keeps its length and order.
                operands.b(i, expanded);
            }

            // M is called only when at least one operand was replaced.
            if (replacedAny)
            {
                expr.M(operands);
            }
        }

        /// <summary>
        /// Returns the input itself when it is null or has no chain in b().
        /// </summary>
        private static Expr FoldUnaryChain(Expr a)
        {
            if (a == null || a.b() == null)
            {
                return a;
            }

            // The start value copies only some of a's fields, chosen by jj, jl or neither, and
            // never a's own chain.
            Expr current;
            if (a.jj())
            {
                current = a.h();
            } else
            if (a.jl())
            {
                current = new Expr(a.O(), a.w());
            } else
            {
                current = new Expr(a.j(), a.q(), a.K(), a.w());
            }

            var currentMono = a.b();
            do
            {
                var monoPart = currentMono.c();
                // The link's operand is copied with its b slot set to null, so it is joined
                // without the rest of the chain; the walk goes on through monoPart.b().
                var monoWithoutItem = new Expr(
                    monoPart.j(),
                    monoPart.q(),
                    monoPart.K(),
                    monoPart.w(),
                    null,
                    monoPart.h(),
                    monoPart.O(),
                    monoPart.I(),
                    monoPart.g(),
                    monoPart.z());

                // A current value that reports jw is wrapped in a new Expr with a null string, so
                // the earlier result is joined as one operand.
                if (current.jw())
                {
                    current = new Expr((string) null, current);
                }

                current = ExprFactory.d(
                    current,
                    monoWithoutItem,
                    currentMono.x(),
                    currentMono.O(),
                    currentMono.s(),
                    currentMono.N());

                currentMono = monoPart.b();
            } while (currentMono != null);

            return current;
        }

        /// <summary>
        /// Looks inside h() first when jj holds, then checks the first link's x() and recurses into
        /// its c().
        /// </summary>
        private static bool ContainsNot(Expr a)
        {
            if (a == null || !a.jw() && !a.jj())
            {
                return false;
            }

            var result = false;
            if (a.jj())
            {
                result = ContainsNot(a.h());
            }

            if (result || !a.jw())
            {
                return result;
            }

            var mono = a.b();
            if (UnaryOp.Not == mono.x())
            {
                return true;
            }

            return ContainsNot(mono.c());
        }

        /// <summary>
        /// Returns the same reference when nothing changes, which lets the jj branch rebuild a only
        /// when h() actually changed.
        /// </summary>
        private static Expr ExpandNot(Expr a)
        {
            if (a == null || !a.jw() && !a.jj())
            {
                return a;
            }

            if (a.jj())
            {
                var itemExpr = a.h();
                var expanded = ExpandNot(itemExpr);
                if (!ReferenceEquals(itemExpr, expanded))
                {
                    a = new Expr(
                        a.j(),
                        a.q(),
                        a.K(),
                        a.w(),
                        a.b(),
                        expanded,
                        a.O(),
                        a.I(),
                        a.g(),
                        a.z());
                }
            }

            if (a.b() != null)
            {
                var mono = a.b();
                // Only a Not on the first link of the chain is rewritten.
                if (UnaryOp.Not == mono.x())
                {
                    var polyBase = mono.c();
                    if (polyBase.jj())
                    {
                        polyBase = ExpandNot(polyBase);
                    }

                    // result keeps a's own value without its chain, in one of four shapes chosen
                    // by jj, jl or jq.
                    Expr result;
                    if (a.jj())
                    {
                        result = new Expr((string) null, a.h());
                    } else
                    if (a.jl())
                    {
                        result = new Expr(a.O(), a.K(), a.w());
                    } else
                    if (a.jq())
                    {
                        result = new Expr(a.I());
                    } else
                    {
                        result = new Expr(a.j(), a.q(), a.K(), a.w(), null, a.h(), a.O(), a.I(), a.g(), a.z());
                    }

                    // The Not link becomes a UnaryOp.None link carrying result, with the same N, s
                    // and O values; it is attached to a copy of polyBase, so the former operand
                    // c() becomes the base.
                    mono = new UnaryExpr(UnaryOp.None, result, mono.N(), mono.s(), mono.O());
                    a = new Expr(
                        polyBase.j(),
                        polyBase.q(),
                        polyBase.K(),
                        polyBase.w(),
                        mono,
                        polyBase.h(),
                        polyBase.O(),
                        polyBase.I(),
                        polyBase.g(),
                        polyBase.z());
                }
            }

            return a;
        }
    }
}
