/*
 * Rewrites each RIGHT JOIN in a select's FROM sources as a LEFT JOIN with the two sides swapped.
 * GE recurses into both parts of an LGM. For a plain select, GE first hands the select an LQL
 * built around this rewriter, then processes each source that HasRightJoin reports. FlattenJoins
 * turns that source's link chain into nested single joins, and RewriteRightJoins swaps the sides
 * of every right join. The result replaces the source in the list, which is written back with D
 * only if something changed.
 */
using System;
using System.Collections.Generic;

namespace rho230R
{
    /// <summary>
    ///   <para>
    ///     将 FROM 部分里的右连接改写为交换两侧后的左连接。
    ///   </para>
    /// </summary>
    internal sealed class RightJoinRewriter : LUU
    {
        #region 构造器

        public RightJoinRewriter(LUU parent, IList<Exception> errors) : base(parent, errors)
        {
        }

        #endregion

        #region 公共成员

        /// <exclude/>
        public override void GE(LOA statement, EA context)
        {
            if (statement is LGK)
            {
                if (statement is LGM)
                {
                    GE(((LGM)statement).c(), context);
                    GE(((LGM)statement).V(), context);
                }
                else
                {
                    LGy select = (LGy)statement;
                    LQL visitor = new LQL(this, x, context);
                    select.Uq(visitor);
                    LOj<LGB> sources = select.o();
                    // Sources without a right join are left untouched, and if no source has one,
                    // the list is not written back.
                    bool changed = false;
                    for (int index = 0; index < sources.x(); index++)
                    {
                        LGB source = sources.L(index);
                        if (!HasRightJoin(source))
                        {
                            continue;
                        }
                        changed = true;
                        LGB flattened = FlattenJoins(source);
                        LGB rewritten = RewriteRightJoins(flattened);
                        sources.H(index, rewritten);
                    }
                    if (changed)
                    {
                        select.D(sources);
                    }
                }
            }
        }

        #endregion

        #region 私有成员

        // 把链式连接展开为嵌套连接
        private static LGB FlattenJoins(LGB source)
        {
            // A source with no link has nothing to flatten and is returned as is.
            if (source == null || source.V() == null)
            {
                return source;
            }
            LGB result;
            // The head is copied without its link: a KK source contributes its inner item, a KN
            // source is rebuilt from w() and u(), and any other source from N(), K(), r() and u().
            if (source.KK())
            {
                result = source.A();
            }
            else if (source.KN())
            {
                result = new LGB(source.w(), source.u());
            }
            else
            {
                result = new LGB(source.N(), source.K(), source.r(), source.u());
            }
            // 遍历整个链表
            LHr link = source.V();
            do
            {
                // 手动构造链节点
                LGB target = link.B();
                // Each joined item is copied with a null link, so only the join built by LNN.V
                // attaches it.
                LGB detached = new LGB(target.N(), target.K(), target.r(), target.u(), (LHr)null, target.A(), target.w(), target.D(), target.H(), target.Z());
                // 如果需要添加括号
                if (result.KG())
                {
                    // A result reporting KG() is wrapped in an unnamed LGB before the next join is
                    // added. For a chain A, B, C, the join with C is therefore built on the
                    // wrapped A–B join.
                    result = new LGB((string)null, result);
                }
                result = LNN.V(result, detached, link.f(), link.e(), link.A(), link.P());
                // The loop follows the original target's link, because the copy's link was
                // cleared.
                link = target.V();
            } while (link != null);
            return result;
        }

        /// <summary>
        /// Looks inside a KK wrapper first, then at the first link's join type, and otherwise
        /// recurses into the joined item, whose own link covers the rest of the chain. A null
        /// source, or one that is neither KG nor KK, gives false.
        /// </summary>
        private static bool HasRightJoin(LGB source)
        {
            bool found = false;
            if (source != null && (source.KG() || source.KK()))
            {
                if (source.KK())
                {
                    found = HasRightJoin(source.A());
                }
                if (!found && source.KG())
                {
                    LHr link = source.V();
                    if (LiE.Right == link.f())
                    {
                        found = true;
                    }
                    else
                    {
                        found = HasRightJoin(link.B());
                    }
                }
            }
            return found;
        }

        private static LGB RewriteRightJoins(LGB source)
        {
            if (source != null && (source.KG() || source.KK()))
            {
                // 先扫描下层
                if (source.KK())
                {
                    LGB inner = source.A();
                    LGB rewrittenInner = RewriteRightJoins(inner);
                    // The reference check keeps the original node when nothing below it changed.
                    if ((object)inner != (object)rewrittenInner)
                    {
                        source = new LGB(source.N(), source.K(), source.r(), source.u(), source.V(), rewrittenInner, source.w(), source.D(), source.H(), source.Z());
                    }
                }
                // 再扫描上面的节点
                if (source.V() != null)
                {
                    // 把右连接改写为交换两侧后的左连接
                    LHr link = source.V();
                    // Example: A RIGHT JOIN B becomes B LEFT JOIN A. The link's P(), A() and e()
                    // parts carry over; only the join type and the sides change.
                    if (LiE.Right == link.f())
                    {
                        LGB joined = link.B();
                        // The joined side is rewritten first because it becomes the new head.
                        if (joined.KK())
                        {
                            // 先查询下层
                            joined = RewriteRightJoins(joined);
                        }
                        LGB newHead = joined;
                        LGB inner;
                        LGB swapped;
                        // The old head is rebuilt without its link according to its kind; a KK
                        // source wraps its already rewritten inner item again.
                        if (source.KK())
                        {
                            inner = source.A();
                            joined = new LGB((string)null, inner);
                        }
                        else if (source.KN())
                        {
                            joined = new LGB(source.w(), source.r(), source.u());
                        }
                        else if (source.Kr())
                        {
                            joined = new LGB(source.D());
                        }
                        else
                        {
                            joined = new LGB(source.N(), source.K(), source.r(), source.u(), (LHr)null, source.A(), source.w(), source.D(), source.H(), source.Z());
                        }
                        link = new LHr(LiE.Left, joined, link.P(), link.A(), link.e());
                        // newHead keeps every part except its link, which is replaced by the new
                        // LEFT link to the old head.
                        swapped = new LGB(newHead.N(), newHead.K(), newHead.r(), newHead.u(), link, newHead.A(), newHead.w(), newHead.D(), newHead.H(), newHead.Z());
                        source = swapped;
                    }
                    else if (link.B().KK())
                    {
                        // For a join that is not a right join, only a KK joined side is descended
                        // into. The link and source are rebuilt only when that side changed.
                        LGB joinedSide = link.B();
                        LGB rewrittenSide = RewriteRightJoins(joinedSide);
                        if ((object)joinedSide != (object)rewrittenSide)
                        {
                            link = new LHr(link.f(), rewrittenSide, link.P(), link.A(), link.e());
                            source = new LGB(source.N(), source.K(), source.r(), source.u(), link, source.A(), source.w(), source.D(), source.H(), source.Z());
                        }
                    }
                }
                return source;
            }
            return source;
        }

        #endregion
    }
}
