/*
 * Logging sinks: hM only passes owner and name to AC, and hu forwards each message to a YI target,
 * accepting a level when it is -1 or at most m while a target is attached; gP detaches the target.
 */
namespace dwo240f
{
    internal class hM : AC
    {
        public hM(AL owner, string name) : base(owner, name)
        {

        }
    }

    internal sealed class hu : hM
    {
        private YI target = null;

        internal hu(YI target, int level, string name) : base(null, name)
        {
            this.target = target;
            this.m = level;
        }

        protected override bool gk()
        {
            return target != null;
        }

        protected override void gZ(int level, string message)
        {
            target.y(message);
        }

        protected override qP Df(qP category)
        {
            return category;
        }

        public override bool gh(int level, qP category)
        {
            // For example, with m = 3 a level of 2 or -1 passes and 4 is refused.
            if (level == -1 || level <= m)
            {
                if (this.target != null)
                {
                    return true;
                }
            }
            return false;
        }

        public override void gP()
        {
            this.target = null;
            base.gP();
        }
    }
}
