/*
 * Extends rQ so that, when lq gets an empty resource list, c builds the path list in W itself as
 * tokens arrive. Until the first path is fixed (K still true), lB buffers path/value pairs in G.
 * The first "{" directly inside an array writes those pairs out through BuildPendingPaths and ends
 * the buffering. t reads a stored value back by path.
 */
using System;
using MelmeTro;

namespace dwo220T
{
    class rPS : rQ
    {
        /// <summary>
        /// Set only by lq when the list is empty. The path-building branches in c and the buffering
        /// in lB run only while it is true.
        /// </summary>
        internal bool R = false;
        /// <summary>
        /// Cleared by the root "json" name when akx == rj.r, or by a "{" inside an array. Nothing
        /// shown sets it back, so lB buffers into G only once per instance.
        /// </summary>
        internal bool K = true;

        //PoP<path, value>
        internal PoP<string, string> G = new PoP<string, string>();

        public rPS(MelmeTro.RSBContext context) : base(context)
        {
        }

        public override void lq(gCx<string> jsonResources)
        {
            base.lq(jsonResources);
            // W is emptied before R is set, so only paths found during this run end up in it.
            if (jsonResources.Pj() == 0)
            {
                ((rg)this).W.Clear();//Del InMemory output if no jsonResources in system
                R = true;
            }
        }

        public override void c(string sValue)
        {
            // A caught exception is kept in aks and every later call returns at once, so the first
            // failure stops all further work in this handler.
            try
            {
                if (aks != null)
                    return;

                if (R)
                {
                    if (akx == rj.r && sValue.Equals("json"))
                    {
                        q.C("/json");
                        if (!((rg)this).W.Contains("/json"))
                        {                            
                            ((rg)this).W.Add("/json");
                        }
                        K = false;
                    }
                    else if (K && sValue.Equals("json"))
                    {
                        // While K is still true, other "json" names still call q.C, but they
                        // neither add to W nor clear K.
                        q.C("/json");
                    }
                    else if (sValue.Equals("{"))
                    {
                        int index = all.T() - 2;

                        //if "{" comes after "[", then select path without GUID
                        if (all.Y(index).Equals("["))
                        {
                            // Only the first such "{" flushes G, and q.L() runs before the
                            // buffered pairs are written.
                            if (K)
                            {//if this the first "{" going to create this path
                                q.L();
                                BuildPendingPaths();  
                            }

                            if (W != 0 || !q.G())
                            {
                                String currentPath = ((rg)this).I.ToString();
                                // Duplicates are skipped, so each path appears at most once in W.
                                if (!((rg)this).W.Contains(currentPath))
                                    ((rg)this).W.Add(currentPath);
                            }
                            K = false;
                        }
                    }
                }
                base.c(sValue);
            }
            catch (Exception e)
            {
                aks = e;
            }
        }

        protected internal override void lB(string aValue)
        {
            // base.lB runs afterwards in every case, so buffering in G adds to the normal handling
            // rather than replacing it.
            if (R && K && ald != null) 
            {
                String CurrentPath = ((rg)this).I.ToString();

                //only add GUID for path mentioned in "_RESOURCES"
                if (this.u && this.b.ContainsKey(CurrentPath))
                {
                    G.Rf(CurrentPath, ald);
                }                
                else if (aku && q.G()) 
                {

                    //put current path to the G                    
                    G.Rf(CurrentPath, ald);
                }                
            }
            base.lB(aValue);
        }

        //if all the resources from this jason array are used
        private void BuildPendingPaths()
        {
            //if new "[" comes in array, and the last path has not been built
            Puz i = G.G();
            // Keys also listed in b (when u is set) go to q.r together with b's entry for that
            // key; all other keys go to q.M. Clearing G afterwards keeps a later flush from
            // writing them again.
            while (i.fu())
            {
                String path = (String)i.iZ();
                if (this.u && this.b.ContainsKey(path))
                {
                    q.r(path, (String)this.b.y(path), G.H(path));
                }
                else
                {
                    q.M(path, G.H(path));
                }

            }
            G.Clear();
        }

        //return GUID
        public string t(string path)
        {
            // q.r() gives the path's position in q.F(). Null is returned when the path is unknown,
            // when the collection is empty, or when the position is not below its count. An
            // element that is itself a Pun yields its first entry.
            if (q.r().ContainsKey(path))
            {
                Pun stack = q.F();
                if (stack.F() > 0)
                {
                    int index = (int)q.r().y(path);
                    if (index < stack.F())
                    {
                        if (stack.md(index) is Pun) {
                            return (string)((Pun)stack.md(index)).md(0);
                        }
                        return (string)stack.md(index);
                        
                    }
                }
            }
            return null;
        }
    }
}
