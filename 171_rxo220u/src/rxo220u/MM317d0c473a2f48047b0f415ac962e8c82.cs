/*
 * Composite JMt nodes that keep an ordered list of children, added with h and read through O. NP
 * passes the visitor to each child in insertion order and not to the node itself. eI ignores the
 * order it receives and rk always returns null. In oQ, each concrete type clones every child
 * through that child's own oQ before calling eW with the original. cnI also carries an integer set
 * at construction.
 */
namespace rxo220u
{
    internal abstract class cnM : JMt
    {
        private JQl<JMt> children = new JQl<JMt>();
        protected cnM() : base(null)
        {
        }
        public void h(JMt child)
        {
            this.children.Add(child);
        }
        public JQl<JMt> O()
        {
            // Returns the stored list itself, so anything added to it joins the children that NP
            // visits and oQ copies.
            JQl<JMt> result = this.children;
            return result;
        }
        public override void eI(Jhp<JMd> order)
        {
        }
        public override Jhp<JMd> rk()
        {
            Jhp<JMd> result = null;
            return result;
        }
        public override void NP(JXd visitor)
        {
            using (cue<JMt> items = this.children.U())
            {
                while (items.MoveNext())
                {
                    JMt child = items.Current;
                    child.NP(visitor);
                }
            }
        }
    }
    internal class cnt : cnM
    {
        public override object oQ()
        {
            cnt copy = new cnt();
            using (cue<JMt> items = this.O().U())
            {
                while (items.MoveNext())
                {
                    JMt child = items.Current;
                    copy.h((JMt)child.oQ());
                }
            }
            copy.eW(this);
            object result = copy;
            return result;
        }
    }
    internal class cnI : cnM
    {
        private int number;
        public cnI(int number)
        {
            this.number = number;
        }
        public override object oQ()
        {
            cnI copy = new cnI(this.number);
            using (cue<JMt> items = this.O().U())
            {
                while (items.MoveNext())
                {
                    JMt child = items.Current;
                    copy.h((JMt)child.oQ());
                }
            }
            copy.eW(this);
            object result = copy;
            return result;
        }
        public int n()
        {
            int result = this.number;
            return result;
        }
    }
}
