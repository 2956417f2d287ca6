/*
 * Normalizes parsed statements and their expressions. W runs an IaS visitor over a tree and turns
 * any collected exceptions into one FCL through CreateNormalizationError, which C() then returns.
 * The static helpers work on expression lists. F rebuilds function references whose name is unique
 * in a list, and p resolves column references against an element list while recursing through
 * functions, updates and conditions. NormalizeCondition is p's counterpart for condition nodes,
 * and v decides which exceptions make the combined error fatal.
 */
using System;
using System.Collections.Generic;
namespace EvdeFen.Raldebex
{
    internal sealed class Izz
    {
        private FCL error;
        public static bool f;
        /// <summary>
        /// Runs the visitor over the tree, which is returned as is. Errors are only collected, and
        /// C() reports them afterwards; a run with no errors clears any earlier error.
        /// </summary>
        public Iee W(IeL request, Iee idj, IPQ metadataMode)
        {
            IkV<Exception> errors = new IkV<Exception>();
            // The same list is handed to the visitor and inspected after v(idj) returns; anything
            // added to it decides whether error is set.
            IaS mainVisitor = new IaS(request, metadataMode, errors);
            mainVisitor.v(idj);
            Iee result = idj;
            this.error = null;
            bool v = errors.fK() > 0;
            if (v)
            {
                this.error = Izz.CreateNormalizationError(errors);
            }
            Iee result2 = result;
            return result2;
        }
        public Exception C()
        {
            Exception result = this.error;
            return result;
        }
        /// <summary>
        /// Rewrites the list in place. The first pass collects every IGP, so counts are taken from
        /// the entries as they were before any replacement.
        /// </summary>
        public static void F(IdF <Idj> idjs)
        {
            IkV<IGP> idjGeneralFunctions = new IkV<IGP>();
            for (int i = 0; i < idjs.sV(); i++)
            {
                Idj idj = idjs.F(i);
                bool v = idj is IGP;
                if (v)
                {
                    idjGeneralFunctions.Add((IGP)idj);
                }
            }
            for (int i = 0; i < idjs.sV(); i++)
            {
                Idj idj = idjs.F(i);
                bool v = !(idj is IGP);
                if (!v)
                {
                    IGP functionRef = (IGP)idj;
                    v = functionRef.sf();
                    if (!v)
                    {
                        // b counts the collected functions whose F() passes FtU.Pg against this
                        // one's, and the entry itself is among the candidates. Example: with two
                        // entries named SUM and one named ABS, each SUM gets b = 2 and is left
                        // alone, while ABS gets b = 1 when no other entry matches it and is
                        // rebuilt.
                        int b = 0;
                        for (int j = 0; j < idjGeneralFunctions.fK(); j++)
                        {
                            IGP idjGeneralFunction = idjGeneralFunctions.fh(j);
                            v = !FtU.Pg(idjGeneralFunction.F(), functionRef.F());
                            if (!v)
                            {
                                b++;
                            }
                        }
                        v = 1 != b;
                        if (!v)
                        {
                            // When H() passes FtU.Pg against "UDF" the new reference takes E() as
                            // its second argument, otherwise F(); p() and d() are carried over.
                            // Entries with sf() true were skipped above.
                            bool flag2 = functionRef.H() != null && FtU.Pg("UDF", functionRef.H());
                            string identifier = flag2 ? functionRef.E() : functionRef.F();
                            IGP generalFunctionRef = new IGP(functionRef.F(), identifier, functionRef.p(), functionRef.d());
                            idjs.F(i, generalFunctionRef);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns src itself for kinds other than IGP, IGz, IQb, IGI, Idm and IRk, and for several
        /// of those too; a new node is built only where a branch below says so. elementList is
        /// searched only in the IGI case and is passed down unchanged on recursion.
        /// </summary>
        public static Idj p(Idj src, IdF <Idj> elementList)
        {
            Idj dest = src;
            bool v = src is IGP;
            if (!v)
            {
                bool v2 = src is IGz;
                if (!v2)
                {
                    bool v3 = src is IQb;
                    if (!v3)
                    {
                        bool v4 = src is IGI;
                        if (!v4)
                        {
                            bool v5 = src is Idm;
                            if (!v5)
                            {
                                bool v6 = src is IRk;
                                if (!v6)
                                {
                                    Idj a = src;
                                    Idj result = a;
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            bool hasChanged;
            v = src is IGP;
            if (v)
            {
                IGP functionRef = (IGP)src;
                IdF <IdL> parameters = new IdF <IdL>();
                hasChanged = false;
                // Idj parameters go back through p, IdC parameters go through NormalizeCondition,
                // and any other parameter is kept as is. hasChanged is set by reference
                // comparison, so a recursive call that returns its argument does not count as a
                // change.
                IdS <IdL> enumerator = functionRef.p().sR();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IdL idjParameter = enumerator.get_Current();
                        bool v7 = idjParameter is Idj;
                        if (v7)
                        {
                            Idj target = Izz.p((Idj)idjParameter, elementList);
                            parameters.Add(target);
                            bool v8 = (object)target != (object)idjParameter;
                            if (v8)
                            {
                                hasChanged = true;
                            }
                        }
                        else
                        {
                            bool v9 = idjParameter is IdC;
                            if (v9)
                            {
                                IdC target = Izz.NormalizeCondition((IdC)idjParameter, elementList);
                                parameters.Add(target);
                                bool v10 = (object)target != (object)idjParameter;
                                if (v10)
                                {
                                    hasChanged = true;
                                }
                            }
                            else
                            {
                                parameters.Add(idjParameter);
                            }
                        }
                    }
                }
                finally
                {
                    bool v11 = enumerator != null;
                    if (v11)
                    {
                        enumerator.Dispose();
                    }
                }
                v = hasChanged;
                // The function is rebuilt only when some parameter came back as a different
                // object; otherwise the original reference is returned, which the reference
                // comparison above relies on when this call is nested.
                if (v)
                {
                    dest = new IGP(functionRef.F(), functionRef.E(), parameters, functionRef.d());
                    Idj a = dest;
                    Idj result = a;
                    return result;
                }
                Idj idj = functionRef;
                Idj result2 = idj;
                return result2;
            }
            else
            {
                // Unlike the IGP case, an IGz is always rebuilt with a new IRP, even when neither
                // side of its assignment changed.
                v = src is IGz;
                if (v)
                {
                    IGz update = (IGz)src;
                    IRP assignment = (IRP)update.sB();
                    IdL a = assignment.p();
                    IdL idjDefine = assignment.H();
                    bool v12 = a is Idj;
                    if (v12)
                    {
                        a = Izz.p((Idj)a, elementList);
                    }
                    v12 = idjDefine is Idj;
                    if (v12)
                    {
                        idjDefine = Izz.p((Idj)idjDefine, elementList);
                    }
                    dest = new IGz(update.E(), new IRP(assignment.j(), a, idjDefine));
                    Idj idj2 = dest;
                    Idj result3 = idj2;
                    return result3;
                }
                // IQb is tested before IGI, so an IQb is returned unchanged even if it is also an
                // IGI.
                v = src is IQb;
                if (v)
                {
                    IQb iqb = (IQb)src;
                    Idj idj3 = iqb;
                    Idj result4 = idj3;
                    return result4;
                }
                v = src is IGI;
                if (v)
                {
                    IGI column = (IGI)src;
                    // A column with sf() true is rebuilt from sV() and F() alone, without
                    // searching elementList.
                    v = column.sf();
                    if (v)
                    {
                        dest = new IGI(column.sV(), column.F());
                        Idj idj4 = dest;
                        Idj result5 = idj4;
                        return result5;
                    }
                    // The first element for which SPC.YP returns true is taken; later matches are
                    // ignored.
                    SPC comparator = new SPC();
                    Idj correspondingElement = null;
                    IdS <Idj> enumerator2 = elementList.sR();
                    try
                    {
                        while (enumerator2.MoveNext())
                        {
                            Idj column2 = enumerator2.get_Current();
                            v = comparator.YP(column, column2);
                            if (v)
                            {
                                correspondingElement = column2;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        v = enumerator2 != null;
                        if (v)
                        {
                            enumerator2.Dispose();
                        }
                    }
                    v = correspondingElement is IGI;
                    if (v)
                    {
                        // With a non-null sV() the column keeps it and takes only F() from the
                        // match; with a null sV() both sV() and F() come from the match.
                        v = column.sV() != null;
                        if (v)
                        {
                            dest = new IGI(column.sV(), correspondingElement.F());
                            Idj idj5 = dest;
                            Idj result6 = idj5;
                            return result6;
                        }
                        dest = new IGI(correspondingElement.sV(), correspondingElement.F());
                        Idj idj6 = dest;
                        Idj result7 = idj6;
                        return result7;
                    }
                    else
                    {
                        // A matched IGP with sf() true is copied with false passed after its
                        // parameters. Any other matched element replaces the column directly, and
                        // with no match src is returned.
                        v = correspondingElement is IGP && correspondingElement.sf();
                        if (v)
                        {
                            dest = new IGP(correspondingElement.F(), correspondingElement.E(), ((IGP)correspondingElement).p(), false, ((IGP)correspondingElement).d());
                            Idj idj7 = dest;
                            Idj result8 = idj7;
                            return result8;
                        }
                        v = correspondingElement != null;
                        if (v)
                        {
                            Idj idj8 = correspondingElement;
                            Idj result9 = idj8;
                            return result9;
                        }
                        Idj idj9 = dest;
                        Idj result10 = idj9;
                        return result10;
                    }
                }
                v = src is Idm;
                if (v)
                {
                    Idm value = (Idm)src;
                    Idj idj10 = value;
                    Idj result11 = idj10;
                    return result11;
                }
                v = src is IRk;
                if (v)
                {
                    Idj idj11 = dest;
                    Idj result12 = idj11;
                    return result12;
                }
                Idj idj12 = dest;
                Idj result13 = idj12;
                return result13;
            }
        }
        /// <summary>
        /// Counterpart of p for conditions. Idh and IdY are always rebuilt, Idk is rebuilt only
        /// when its operand is an IdC, and Idt, IdX and any other condition are returned as is.
        /// </summary>
        private static IdC NormalizeCondition(IdC src, IdF <Idj> elementList)
        {
            IdC dest = src;
            bool v = src is Idh;
            if (v)
            {
                Idh predicate = (Idh)src;
                // Only IdC operands are recursed here; an Idj operand of an Idh is kept without
                // passing through p.
                IdL a = predicate.F();
                IdL idjBool = predicate.E();
                bool v2 = a is IdC;
                if (v2)
                {
                    a = Izz.NormalizeCondition((IdC)a, elementList);
                }
                v2 = idjBool is IdC;
                if (v2)
                {
                    idjBool = Izz.NormalizeCondition((IdC)idjBool, elementList);
                }
                dest = new Idh(a, predicate.S(), idjBool);
            }
            else
            {
                v = src is Idt;
                if (v)
                {
                    Idt exist = (Idt)src;
                }
                else
                {
                    v = src is Idk;
                    if (v)
                    {
                        Idk notexist = (Idk)src;
                        IdL a = notexist.W();
                        v = a is IdC;
                        if (v)
                        {
                            IdC target = Izz.NormalizeCondition((IdC)a, elementList);
                            dest = new Idk(target);
                        }
                    }
                    else
                    {
                        v = src is IdX;
                        if (v)
                        {
                            IdX relop = (IdX)src;
                        }
                        else
                        {
                            v = src is IdY;
                            if (v)
                            {
                                IdY postfix = (IdY)src;
                                // IdY operands that are Idj go through p, so columns inside a
                                // postfix condition are resolved against elementList as well.
                                IdL a = postfix.X();
                                IdL idjBool = postfix.p();
                                bool v3 = a is Idj;
                                if (v3)
                                {
                                    a = Izz.p((Idj)a, elementList);
                                }
                                v3 = idjBool is Idj;
                                if (v3)
                                {
                                    idjBool = Izz.p((Idj)idjBool, elementList);
                                }
                                dest = new IdY(a, postfix.v(), postfix.j(), idjBool);
                            }
                        }
                    }
                }
            }
            IdC result = dest;
            return result;
        }
        /// <summary>
        /// Joins every exception's text from FtU.xE into one VSa, inserting FtU.dxf before each
        /// entry once X() is above zero. The result is marked fatal when any exception, or its
        /// InnerException, satisfies v.
        /// </summary>
        private static FCL CreateNormalizationError(IList<Exception> errors)
        {
            VSa vector = new VSa();
            bool fatal = false;
            IEnumerator<Exception> enumerator = errors.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    Exception exception = enumerator.Current;
                    bool v = vector.X() > 0;
                    if (v)
                    {
                        vector.KV(FtU.dxf);
                    }
                    vector.KV(FtU.xE(exception));
                    bool v2 = Izz.v(exception);
                    if (v2)
                    {
                        fatal = true;
                    }
                    else
                    {
                        v2 = Izz.v(exception.InnerException);
                        if (v2)
                        {
                            fatal = true;
                        }
                    }
                }
            }
            finally
            {
                bool v3 = enumerator == null;
                if (!v3)
                {
                    enumerator.Dispose();
                }
            }
            bool v4 = fatal;
            FCL result;
            if (v4)
            {
                // Example: errors made of an FCL whose p() passes FtU.Pg against "Table Ambiguous
                // Exception" and a plain exception yield the fatal title; only non-fatal entries
                // yield the common one. The joined text is the second argument either way.
                result = IzQ.y("Fatal error on normalization", vector.ToString(), new object[0]);
            }
            else
            {
                result = IzQ.y("Common error on normalization", vector.ToString(), new object[0]);
            }
            FCL result2 = result;
            return result2;
        }
        /// <summary>
        /// Only FCL exceptions can count; a plain exception, or a null InnerException passed from
        /// CreateNormalizationError, gives false. An FCL counts when p() passes FtU.Pg against
        /// either ambiguity message, or when it does not pass against "Normalization No Support
        /// Exception".
        /// </summary>
        public static bool v(Exception exception)
        {
            bool v = exception is FCL && FtU.Pg("Column Ambiguous Exception", ((FCL)exception).p());
            bool result;
            if (v)
            {
                result = true;
                return result;
            }
            v = exception is FCL && FtU.Pg("Table Ambiguous Exception", ((FCL)exception).p());
            if (v)
            {
                result = true;
                return result;
            }
            v = exception is FCL && !FtU.Pg("Normalization No Support Exception", ((FCL)exception).p());
            if (v)
            {
                result = true;
                return result;
            }
            result = false;
            return result;
        }
    }
}
