/*
 * Base converter for expression trees: r converts a root and p returns the result. se(IdL)
 * dispatches to the Idj and IdC overloads, se(Idj) dispatches by node kind, and subclasses
 * override the overloads for the kinds they rewrite. Each default returns the node itself when
 * nothing below it changed, so reference inequality, which r reports, means a conversion took
 * place. Field f is set from the first node seen and switched to 2 while function parameters are
 * converted.
 */
namespace EvdeFen.Raldebex
{
    internal abstract partial class SPS
    {
        /// <summary>
        /// The root given to the last r call.
        /// </summary>
        protected internal IdL i;
        /// <summary>
        /// Starts at 0. The first Idj or IdC reaching se(IdL) while it is 0 sets it to 1 or 3, and
        /// se(IGP) holds it at 2 only while converting parameters. r does not reset it, so a reused
        /// instance keeps the style set by its first root.
        /// </summary>
        protected internal SPS.yV f;
        private IdL converted;
        protected internal SPS()
        {
            this.f = (SPS.yV)0;
        }
        /// <summary>
        /// Returns true when the converted root is a different object from the input. Example: a
        /// tree with no node that a subclass rewrites comes back as the same reference, so r
        /// returns false and p returns the input.
        /// </summary>
        protected internal bool r(IdL idjQualifiedName)
        {
            this.i = idjQualifiedName;
            this.converted = this.se(this.i);
            bool result = (object)this.converted != (object)this.i;
            return result;
        }
        /// <summary>
        /// Null until r has run.
        /// </summary>
        protected internal IdL p()
        {
            IdL e = this.converted;
            IdL result = e;
            return result;
        }
        /// <summary>
        /// Nodes that are neither Idj nor IdC, null included, are returned unchanged.
        /// </summary>
        protected internal virtual IdL se(IdL idjIdQualifiedName)
        {
            IdL result = idjIdQualifiedName;
            bool v = idjIdQualifiedName is Idj;
            IdL a;
            if (v)
            {
                v = this.f == (SPS.yV)0;
                if (v)
                {
                    this.f = (SPS.yV)1;
                }
                a = this.se((Idj)idjIdQualifiedName);
            }
            else
            {
                v = idjIdQualifiedName is IdC;
                if (v)
                {
                    v = this.f == (SPS.yV)0;
                    if (v)
                    {
                        this.f = (SPS.yV)3;
                    }
                    a = this.se((IdC)idjIdQualifiedName);
                }
                else
                {
                    a = result;
                }
            }
            result = a;
            IdL result2 = result;
            return result2;
        }
        /// <summary>
        /// Kinds other than IGI, IGP, IGz, Idm and IRk are returned unchanged; the IGI, Idm and IRk
        /// defaults below return their argument.
        /// </summary>
        protected internal virtual Idj se(Idj idj)
        {
            Idj result = idj;
            bool v = idj is IGI;
            Idj a;
            if (v)
            {
                a = this.se((IGI)idj);
            }
            else
            {
                v = idj is IGP;
                if (v)
                {
                    a = this.se((IGP)idj);
                }
                else
                {
                    v = idj is IGz;
                    if (v)
                    {
                        a = this.se((IGz)idj);
                    }
                    else
                    {
                        v = idj is Idm;
                        if (v)
                        {
                            a = this.se((Idm)idj);
                        }
                        else
                        {
                            v = idj is IRk;
                            if (v)
                            {
                                a = this.se((IRk)idj);
                            }
                            else
                            {
                                a = result;
                            }
                        }
                    }
                }
            }
            result = a;
            Idj result2 = result;
            return result2;
        }
        protected internal virtual Idj se(IGI corrColumn)
        {
            Idj result = corrColumn;
            return result;
        }
        protected internal virtual Idj se(IGP functionRef)
        {
            IdF <IdL> parameters = new IdF <IdL>();
            SPS.yV referenceStyle = this.f;
            // While parameters are converted the style is set to 2, then the previous style is
            // restored. The function is rebuilt only when a parameter changed.
            this.f = (SPS.yV)2;
            bool changed = false;
            IdS <IdL> enumerator = functionRef.p().sR();
            try
            {
                while (enumerator.MoveNext())
                {
                    IdL idjParameter = enumerator.get_Current();
                    IdL providedParameter = this.se(idjParameter);
                    if ((object)providedParameter != (object)idjParameter)
                    {
                        changed = true;
                    }
                    parameters.Add(providedParameter);
                }
            }
            finally
            {
                bool v = enumerator != null;
                if (v)
                {
                    enumerator.Dispose();
                }
            }
            this.f = referenceStyle;
            if (!changed)
            {
                return functionRef;
            }
            // The rebuilt copy keeps F(), E(), sf() and d() and takes the converted parameter
            // list.
            Idj a = new IGP(functionRef.F(), functionRef.E(), parameters, functionRef.sf(), functionRef.d());
            Idj result = a;
            return result;
        }
        /// <summary>
        /// Both sides of the assignment are converted; a new IRP and IGz are made only when either
        /// side changed, otherwise update is returned.
        /// </summary>
        protected internal virtual Idj se(IGz update)
        {
            IRP assignment = (IRP)update.sB();
            IRP dest = assignment;
            IdL dataType = assignment.p();
            IdL idjDefine = assignment.H();
            IdL idj = this.se(dataType);
            IdL idjExtensionParameter = this.se(idjDefine);
            bool v = (object)idj == (object)dataType && (object)idjExtensionParameter == (object)idjDefine;
            if (!v)
            {
                dest = new IRP(assignment.j(), idj, idjExtensionParameter);
            }
            v = (object)dest != (object)assignment;
            Idj result;
            if (v)
            {
                result = new IGz(update.E(), dest);
                return result;
            }
            result = update;
            return result;
        }
        protected internal virtual Idj se(IRk valDefault)
        {
            Idj result = valDefault;
            return result;
        }
        protected internal virtual Idj se(Idm value)
        {
            Idj result = value;
            return result;
        }
        /// <summary>
        /// Idh, IdY and Idk operands are converted through se(IdL), which sends condition operands
        /// back here and expression operands to se(Idj); each is rebuilt only when an operand
        /// changed. Other conditions are returned unchanged.
        /// </summary>
        protected internal virtual IdC se(IdC src)
        {
            bool v = src is Idh;
            IdC a;
            if (v)
            {
                Idh predicate = (Idh)src;
                IdL lft = predicate.F();
                IdL idjBool = this.se(lft);
                IdL idjBool2 = predicate.E();
                IdL idjBool3 = this.se(idjBool2);
                v = (object)idjBool == (object)lft && (object)idjBool3 == (object)idjBool2;
                if (!v)
                {
                    src = new Idh(idjBool, predicate.S(), idjBool3);
                    a = src;
                    return a;
                }
            }
            else
            {
                v = src is IdY;
                if (v)
                {
                    IdY postfix = (IdY)src;
                    IdL lft = postfix.X();
                    IdL idjBool = this.se(lft);
                    IdL idjBool2 = postfix.p();
                    IdL idjBool3 = this.se(idjBool2);
                    v = (object)idjBool == (object)lft && (object)idjBool3 == (object)idjBool2;
                    if (!v)
                    {
                        src = new IdY(idjBool, postfix.v(), postfix.j(), idjBool3, postfix.F());
                        a = src;
                        return a;
                    }
                }
                else
                {
                    v = src is Idk;
                    if (v)
                    {
                        Idk notexist = (Idk)src;
                        IdL idjParameter = this.se(notexist.W());
                        v = (object)idjParameter == (object)notexist.W();
                        if (!v)
                        {
                            a = new Idk(idjParameter);
                            return a;
                        }
                    }
                }
            }
            a = src;
            return a;
        }
    }
}
