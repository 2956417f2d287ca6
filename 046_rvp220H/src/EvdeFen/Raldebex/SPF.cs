/*
 * Runs each node through a shared list of IaF registrations before the normal traversal. SPO
 * registrations collapse a node outright: the first whose d accepts it supplies the replacement
 * from p, and this pass stops there for that node. Other registrations rewrite the node when fQ
 * accepts it, and each later registration sees the rewritten node.
 */
using System.Collections.Generic;
namespace EvdeFen.Raldebex
{
    internal sealed class SPF : FXP
    {
        private readonly IList<IaF> registrations;
        public SPF(IList<IaF> registrations)
        {
            this.registrations = registrations;
        }
        /// <summary>
        /// In this overload only IGP nodes are offered, and only to SPO registrations; non-SPO
        /// entries are skipped, and anything else goes straight to base.Rf.
        /// </summary>
        protected override IdL Rf(IdL idjIdQualifiedName)
        {
            bool v = idjIdQualifiedName is IGP;
            if (v)
            {
                IEnumerator<IaF> enumerator = this.registrations.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IaF registration = enumerator.Current;
                        v = registration is SPO;
                        if (v)
                        {
                            SPO collapsibleExpression = (SPO)registration;
                            // A fresh SPw is made per registration and carries the current ead, so
                            // no context object is shared between registrations.
                            SPw optimizerContext = new SPw();
                            optimizerContext.v = this.ead;
                            v = collapsibleExpression.d((Idj)idjIdQualifiedName, optimizerContext);
                            if (v)
                            {
                                IdL a = collapsibleExpression.p((Idj)idjIdQualifiedName, optimizerContext);
                                IdL result = a;
                                return result;
                            }
                        }
                    }
                }
                finally
                {
                    bool v2 = enumerator != null;
                    if (v2)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            IdL a2 = base.Rf(idjIdQualifiedName);
            IdL result2 = a2;
            return result2;
        }
        protected override Idj Rf(Idj idj)
        {
            IEnumerator<IaF> enumerator = this.registrations.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IaF registration = enumerator.Current;
                    bool v = registration is SPO;
                    if (v)
                    {
                        SPO collapsibleExpression = (SPO)registration;
                        SPw optimizerContext = new SPw();
                        optimizerContext.v = this.ead;
                        v = collapsibleExpression.d(idj, optimizerContext);
                        if (v)
                        {
                            // The collapsed node is returned without base.Rf, so its children are
                            // not traversed by this pass; the returned IdL is cast to Idj.
                            Idj a = (Idj)collapsibleExpression.p(idj, optimizerContext);
                            Idj result = a;
                            return result;
                        }
                    }
                    else
                    {
                        // A non-SPO rewrite does not end the loop: idj is replaced, the remaining
                        // registrations are tried on it, and base.Rf runs afterwards.
                        v = registration.fQ(idj);
                        if (v)
                        {
                            idj = (Idj)registration.fw(idj);
                        }
                    }
                }
            }
            finally
            {
                bool v2 = enumerator != null;
                if (v2)
                {
                    enumerator.Dispose();
                }
            }
            Idj a2 = base.Rf(idj);
            Idj result2 = a2;
            return result2;
        }
    }
}
