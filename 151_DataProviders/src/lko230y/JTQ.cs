/*
 * Uploads data to Amazon S3. Dx queues one JZR PUT job per chunk from the base class on the Fhn
 * pool. DD queues one JZF job that deletes either the object or every object under a prefix.
 * Unlike the Azure variant there are no block ids and no commit step. The listener methods forward
 * job events to esu, sending JTl jobs and JTT jobs to different members.
 */
using System;

namespace lko230y
{
    internal sealed class JTQ : JTc, Jl
    {
        private JZY settings;

        public override void Dx()
        {
            Fhn fhn = (Fhn)X;
            FUD<OU> chunks = l();

            // Each job holds its own chunk's bytes and shares the one settings object.
            for (int i = 0; i < chunks.YV(); i++)
                fhn.U(new JZR(chunks.Lx(i), settings, e));
        }

        public override void DD()
        {
            Fhn fhn = (Fhn)X;
            fhn.U(new JZF(settings, e));
        }

        public void EN(Fnn b)
        {
        }

        public void EY(Fnn b)
        {
        }

        public void Ep(Fnn b)
        {
        }

        public void Ep(Fnn b, JT d)
        {
            if (esu != null)
            {
                if (d is JTl)
                {
                    esu.DZ();
                }
                else if (d is JTT)
                {
                    esu.gE();
                }
            }
        }

        public void Eb(Fnn b, JT d)
        {
            if (esu != null)
            {
                if (d is JTl)
                    esu.gf();
                else if (d is JTT)
                    esu.gs();
            }
        }

        public void Z(Fnn b, JT d, Exception f)
        {
            if (esu != null)
            {
                if (d is JTl)
                    esu.Ds(f);
                else if (d is JTT)
                    esu.Di(f);
            }
        }

        protected internal JTQ(JZY b, wJ d) : base(d)
        {
            // Pool size comes from "MaxThreads", with 5 as the aE.Fn fallback.
            int f = aE.Fn(d.OM("MaxThreads"), 5);
            X = new Fhn(this, f);
            settings = b;
        }
    }
}
