/*
 * Base for named expression nodes, each holding a parent, a name, a list of source objects and an
 * optional fixed value. Ax returns the fixed value set by AM when there is one, and otherwise
 * calls the subclass's AG. Column metadata comes from the subclass's Mc and is cached on the first
 * rZ call. Most boolean flags are asked of the parent and are false when there is none. ML and a
 * compare nodes by name and then argument by argument, using the lists from wV.
 */
using System;
using System.Collections.Generic;
using ks37D;
using ks8BA;
using ks1A1.Xat;
using ks80B.Xau;
using ks9F2;
using ks37D.Xjo;
using ks37D.Xci;
using ks2B7;
using ks37D.UserFilter;
using ks37D.XPO;

namespace ks230A
{
    internal abstract class XMu : XMl, XMi, XMv
    {
        private XMi parent;
        private string name;
        private Pzi columnInfo;

        /// <summary>
        /// Objects registered with IB, removed with q and searched by IZ.
        /// </summary>
        private PjN<object> sources = new PjN<object>();
        /// <summary>
        /// Once AM sets it, Ax returns it and AG is no longer called.
        /// </summary>
        private XMP fixedValue = null;

        protected abstract Pzi Mc(int p0, int p1);
        protected abstract XMP AG(XMM p0);
        public abstract void rB(XMy p0, XMy p1);
        public abstract PjN<XMy> wV();
        public abstract bool wJ();
        public abstract string wY();
        public abstract void AS(Xoe p0);
        public abstract XMP Ar(XMM p0);

        protected XMu(string name, XMi parent): base(null)
        {
            this.parent = parent;
            this.name = name;
        }

        /// <summary>
        /// Two null lists match, and exactly one null list does not. Lists of different AT() length
        /// fail, otherwise pairs are compared in order with ML until the first mismatch. Example:
        /// [x] against [x, y] gives lengths 1 and 2, so the result is false without any ML call.
        /// </summary>
        public static bool a(XMi first, XMi second, Xoe context)
        {
            PjN<XMy> firstArguments = first.wV();
            PjN<XMy> secondArguments = second.wV();
            bool matches = !(firstArguments == null ^ secondArguments == null);
            bool result;
            if (!matches)
            {
                result = false;
            }
            else
            {
                matches = firstArguments != null || secondArguments != null;
                if (!matches)
                {
                    result = true;
                }
                else
                {
                    matches = firstArguments.AT() == secondArguments.AT();
                    if (matches)
                    {
                        result = true;
                        for (int index = 0; index < firstArguments.AT(); index++)
                        {
                            XMy left = firstArguments.Jw(index);
                            XMy right = secondArguments.Jw(index);
                            if (!left.ML(right, context))
                            {
                                result = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Default column info: index, name from wM, label from wN, type code -99, and the type
        /// name from wY, or an empty string when wY is null.
        /// </summary>
        protected Pzi X(int index)
        {
            string typeName = wY();
            bool hasTypeName = !(typeName == null);
            if (!hasTypeName)
            {
                typeName = "";
            }
            
            Pzi result = new Pzr(index, "", "", typeName, typeName, this.wM(), this.wN(), -99, 0, 0, 0, 0, false, false, false, true, true, false, false, null, null, null);
            return result;
        }

        public bool wZ()
        {
            bool result = false;
            return result;
        }

        public bool eL()
        {
            bool result = false;
            return result;
        }

        public void AM(XMP value)
        {
            fixedValue = value;
        }

        public XMP wO()
        {
            XMP result = fixedValue;
            return result;
        }

        /// <summary>
        /// Mc runs only on the first call, so the first index and offset decide the cached info.
        /// Every call passes the requested index and parts of the cached info to Pzr.B.
        /// </summary>
        public Pzi rZ(int index, int offset)
        {
            bool cached = !(this.columnInfo == null);
            if (!cached)
            {
                this.columnInfo = Mc(index, offset);
            }
            
            Pzi result = Pzr.B(index, this.columnInfo.s(), this.columnInfo.Te(), this.columnInfo.i(), this.columnInfo.TQ(), this.columnInfo);
            return result;
        }

        public abstract int wK();

        public abstract int wh();

        /// <summary>
        /// Ac and Au do nothing here; XMH stores the values they receive.
        /// </summary>
        public virtual void Ac(int value)
        {
        }

        public virtual void Au(int value)
        {
        }

        public virtual string wN()
        {
            string result = this.wM();
            return result;
        }

        public string wM()
        {
            string result = name;
            return result;
        }

        public XMi wG()
        {
            XMi result = parent;
            return result;
        }

        public abstract XMi[] wp();

        public void IB(object source)
        {
            sources.Add(source);
        }
        public void q(object source)
        {
            sources.Remove(source);
        }
        /// <summary>
        /// Matches by reference, since both operands are typed object; a null source is never
        /// found.
        /// </summary>
        public bool IZ(object source)
        {
            bool found;
            bool hasSource = !(source == null);
            if (!hasSource)
            {
                found = false;
            }
            else
            {
                found = false;
                lXr<object> items = sources.n();
                try
                {
                    while (items.MoveNext())
                    {
                        object item = items.get_Current();
                        if (source == item)
                        {
                            found = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// True when any candidate is one of the registered sources; a null list gives false.
        /// </summary>
        public bool IZ(PjN<object> candidates)
        {
            bool found;
            bool hasCandidates = !(candidates == null);
            if (!hasCandidates)
            {
                found = false;
            }
            else
            {
                found = false;
                lXr<object> items = candidates.n();
                try
                {
                    while (items.MoveNext())
                    {
                        object item = items.get_Current();
                        if (IZ(item))
                        {
                            found = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((System.IDisposable)items).Dispose();
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Names must pass SH.EH before the argument lists are compared with a.
        /// </summary>
        public bool ML(XMi other, Xoe context)
        {
            bool result;
            bool sameName = SH.EH(this.wM(), other.wM());
            if (!sameName)
            {
                result = false;
            }
            else
            {
                result = a(this, other, context);
            }

            return result;
        }

        public XMP Ax(XMM states)
        {
            XMP result;
            bool noFixedValue = fixedValue == null;
            if (!noFixedValue)
            {
                result = fixedValue;
            }
            else
            {
                result = AG(states);
            }

            return result;
        }

        /// <summary>
        /// Each flag below is false at the root and otherwise returns the parent's answer.
        /// </summary>
        public virtual bool wI()
        {
            bool result = wG() != null && wG().wI();
            return result;
        }

        public virtual bool wA()
        {
            bool result = wG() != null && wG().wA();
            return result;
        }

        public virtual bool wT()
        {
            bool result = wG() != null && wG().wT();
            return result;
        }

        public virtual bool ww()
        {
            bool result = wG() != null && wG().ww();
            return result;
        }

        public virtual bool we()
        {
            bool result = wG() != null && wG().we();
            return result;
        }

        public virtual bool wQ()
        {
            bool result = wG() != null && wG().wQ();
            return result;
        }

        public virtual bool wD()
        {
            bool result = wG() != null && wG().wD();
            return result;
        }

        public virtual bool wf()
        {
            bool result = wG() != null && wG().wf();
            return result;
        }

        /// <summary>
        /// AL and wB are no-op hooks for subclasses.
        /// </summary>
        public virtual void AL(Xoj value)
        {
        }

        public virtual void wB()
        {
        }

    }
}
