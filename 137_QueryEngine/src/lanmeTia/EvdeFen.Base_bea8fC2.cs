/*
 * Keeps a tree of child nodes under one owner item and descriptor, and writes that tree to an Mpt
 * target. x first passes this node's depth and its header list to target.Vd. It then walks the
 * subtree so that every descendant Map gets To with its depth before its parent does, and finally
 * calls dc(true) on the target. Visitors passed to rL see the children before this node.
 * Subclasses supply To and may override cT, TX and cg.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
namespace lanmeTia 
{
    /*
    * Base node that holds child nodes and writes their filters level by level
    */
    internal abstract class Map<TItem> : MtZ<TItem> where TItem : MpI<TItem>
    {
        private kFI<Mtb<TItem>> children;
        private kIX source;
        private TItem owner;

        protected Map(TItem item, kIX descriptor, Mtb<TItem> parent) : base(parent)
        {
            children = new kFI<Mtb<TItem>>();
            source = descriptor;
            owner = item;
        }


        //EXTENSION POINTS
        protected abstract void To(int depth, Mpt target);

        //EXTENSION POINTS END

        private kHl Describe()
        {
            kHl result = cg(t());
            return result;
        }

        protected TItem q()
        {
            TItem result = owner;
            return result;
        }

        public kFI<Mtb<TItem>> v()
        {
            kFI<Mtb<TItem>> result = children;
            return result;
        }

        public kIX t()
        {
            kIX result = source;
            return result;
        }

        /// <summary>
        /// Counts ancestors by following Mc() until it returns null. A node whose Mc() is P, where
        /// P.Mc() is null, gets depth 1, and a node with no Mc() gets 0.
        /// </summary>
        protected int f()
        {
            int depth = 0;
            Mtb<TItem> node = Mc();
            while (node != null)
            {
                node = node.Mc();
                ++depth;
            }

            int result = depth;
            return result;
        }


        /// <summary>
        /// Any exception thrown by cT, including one from an override, is caught and dropped, so B
        /// itself never throws.
        /// </summary>
        protected void B()
        {
            try
            {
                cT(children);
            }
            catch (Exception)
            {
            }
        }


        protected virtual void cT(kFI<Mtb<TItem>> items)
        {
            items.Clear();
        }


        /// <summary>
        /// Children are visited in list order before the visitor's Tn sees this node, which gives a
        /// post-order traversal.
        /// </summary>
        protected override void rL<P>(MIl<P, TItem> visitor)
        {
            using (var items = v().U())
            {
                while (items.MoveNext())
                {
                    items.Current.rk<P>(visitor);
                }
            }

            visitor.Tn(this, q());
        }

        public void x(Mpt target)
        {
            m(target);
            Walk(0, target);
            target.dc(true);
        }

        public void m(Mpt target)
        {
            kFI<kHl> headers = TX(target, t());
            target.Vd(f(), headers);
        }

        /// <summary>
        /// The walk is post-order: for a root with child A and grandchild B, the calls run B.To(2),
        /// A.To(1), then root.To(0). Children that are not Map are skipped, so their subtrees get
        /// no To call.
        /// </summary>
        private void Walk(int depth, Mpt target)
        {
            using (var items = v().U())
            {
                while (items.MoveNext())
                {
                    var child = items.Current;
                    if (child is Map<TItem>)
                    {
                        ((Map<TItem>)child).Walk(depth + 1, target);
                    }
                }
            }

            To(depth, target);
        }

        /// <summary>
        /// The list holds at most one header, and it is empty when cg returns null.
        /// </summary>
        protected virtual kFI<kHl> TX(Mpt target, kIX descriptor)
        {
            kFI<kHl> headers = new kFI<kHl>();
            kHl header = Describe();
            if (header != null)
            {
                headers.Add(header);
            }

            kFI<kHl> result = headers;
            return result;
        }

        protected virtual kHl cg(kIX descriptor)
        {
            kHl result = descriptor.dh();
            return result;
        }
    }
}
