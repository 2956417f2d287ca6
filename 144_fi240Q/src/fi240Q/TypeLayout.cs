/*
 * Maps a type object to the ordered list of hsK buffer descriptors that make up its layout, by
 * testing its runtime class in a fixed sequence. Most fixed-width types get two entries, hsK.o()
 * followed by a value descriptor. Variable-width types get hsK.o(), hsK.k() and hsK.T(). Other
 * branches give one to three entries, or an empty list for hsB. These entry counts match what the
 * vectors' LoadBuffers methods demand: two for FixedWidthVector and RepeatedVector, and three for
 * VariableWidthVector and LargeVariableWidthVector. In each of those layouts, hsK.o() sits in the
 * slot where the vector loads its validity buffer.
 */
using System;

namespace fi240Q
{
    /// <summary>
    /// Describes the buffers that make up the layout of an Arrow type.
    /// </summary>
    internal class TypeLayout
    {
        /// <summary>
        /// Assigned only in the constructor; GetBufferCount reports its size.
        /// </summary>
        private OGI<hsK> bufferLayouts;

        /// <summary>
        /// Each branch tests a runtime class with is, and the first match wins. For a type that
        /// matches more than one tested class, the order of the tests therefore decides the layout.
        /// A class that no test matches throws NotImplementedException with the type's name.
        /// </summary>
        public static TypeLayout GetTypeLayout(het a)
        {
            TypeLayout j;
            // hsB skips every other test and gets an empty layout, so GetBufferCount returns 0 for
            // it.
            bool h = !(a is hsB);
            if (h)
            {
                // These locals hold the cast value for whichever branch matches; the others stay
                // null or 0.
                hee c = null;
                heW d = null;
                hej e = null;
                hsF f = null;
                hes g = null;
                OGI<hsK> i = null;
                hsC k = null;
                int l = 0;
                heR m = null;

                bool b = a is hee;
                if (b)
                {
                    c = (hee)a;
                    // hee takes the argument for hsK.g from its own k() instead of a fixed number,
                    // so this method does not decide its width.
                    j = NewFixedWidthLayout(hsK.g(c.k()));
                }
                else
                {
                    b = a is heW;
                    int n;
                    if (b)
                    {
                        d = (heW)a;
                        int precisionBits = 0;
                        // KW() chooses the argument for hsK.g: code 1, for example, gives
                        // hsK.g(32). Codes outside 0 to 2 throw before any layout is built.
                        n = d.KW();
                        switch (n)
                        {
                            case 0:
                                precisionBits = 16;
                                break;
                            case 1:
                                precisionBits = 32;
                                break;
                            case 2:
                                precisionBits = 64;
                                break;
                            default:
                                throw new NotImplementedException("Unsupported Precision: " + n);
                        }
                        // Reached only with precisionBits set to 16, 32 or 64, since the default
                        // case throws first.
                        j = NewFixedWidthLayout(hsK.g(precisionBits));
                    }
                    else
                    {
                        // hed and hsI share the three-entry variable-width layout, the count that
                        // VariableWidthVector.LoadBuffers checks for.
                        b = a is hed;
                        if (!b)
                        {
                            b = a is hsI;
                        }
                        if (b)
                        {
                            j = NewVariableWidthLayout();
                        }
                        else
                        {
                            b = a is heG;
                            if (b)
                            {
                                // heG uses hsK.u() as its value descriptor instead of an hsK.g
                                // width.
                                j = NewFixedWidthLayout(hsK.u());
                            }
                            else
                            {
                                b = a is heP;
                                if (b)
                                {
                                    // heP gets hsK.g(128), the same argument that interval code 2
                                    // gets further down.
                                    j = NewFixedWidthLayout(hsK.g(128));
                                }
                                else
                                {
                                    b = a is hej;
                                    if (b)
                                    {
                                        e = (hej)a;
                                        // Kq() chooses hsK.g(32) for unit 0 and hsK.g(64) for unit
                                        // 1, the same split DateVector makes between valueBuffer.e
                                        // and valueBuffer.n. Other units throw.
                                        int unit = e.Kq();
                                        n = unit;
                                        switch (n)
                                        {
                                            case 0:
                                                j = NewFixedWidthLayout(hsK.g(32));
                                                break;
                                            case 1:
                                                j = NewFixedWidthLayout(hsK.g(64));
                                                break;
                                            default:
                                                throw new NotImplementedException("Unknown date unit " + unit);
                                        }
                                    }
                                    else
                                    {
                                        b = a is hsF;
                                        if (b)
                                        {
                                            f = (hsF)a;
                                            // hsF passes its own h() to hsK.g, so its width is not
                                            // fixed here.
                                            j = NewFixedWidthLayout(hsK.g(f.h()));
                                        }
                                        else
                                        {
                                            // A match on either hsh or heQ is enough; both get the
                                            // same two-entry hsK.g(64) layout.
                                            b = a is hsh;
                                            if (!b)
                                            {
                                                b = a is heQ;
                                            }
                                            if (b)
                                            {
                                                j = NewFixedWidthLayout(hsK.g(64));
                                            }
                                            else
                                            {
                                                b = a is hes;
                                                if (b)
                                                {
                                                    g = (hes)a;
                                                    // I() selects hsK.g(32), hsK.g(64) or hsK.g(128) for
                                                    // codes 0, 1 and 2. In its default branch,
                                                    // IntervalVector reads one valueBuffer.e slot per
                                                    // element for unit 0 and two for unit 1. For unit 2
                                                    // it reads slots 4i and 4i + 1, plus valueBuffer.n
                                                    // at (4i + 2) / 2.
                                                    switch (g.I())
                                                    {
                                                        case 0:
                                                            j = NewFixedWidthLayout(hsK.g(32));
                                                            break;
                                                        case 1:
                                                            j = NewFixedWidthLayout(hsK.g(64));
                                                            break;
                                                        case 2:
                                                            j = NewFixedWidthLayout(hsK.g(128));
                                                            break;
                                                        default:
                                                            throw new NotImplementedException("Unknown interval unit " + g.I());
                                                    }
                                                }
                                                else
                                                {
                                                    // hex, heZ and heY get hsK.o() and hsK.k() with no
                                                    // third entry. That makes two buffers, the count
                                                    // RepeatedVector.LoadBuffers expects for validity
                                                    // and offsets.
                                                    b = a is hex;
                                                    if (!b)
                                                    {
                                                        b = a is heZ;
                                                    }
                                                    if (!b)
                                                    {
                                                        b = a is heY;
                                                    }
                                                    if (b)
                                                    {
                                                        i = new OGI<hsK>();
                                                        i.Add(hsK.o());
                                                        i.Add(hsK.k());
                                                        j = new TypeLayout(i);
                                                    }
                                                    else
                                                    {
                                                        // hsO and heM get hsK.o() alone, a single-buffer
                                                        // layout.
                                                        b = a is hsO;
                                                        if (!b)
                                                        {
                                                            b = a is heM;
                                                        }
                                                        if (b)
                                                        {
                                                            i = new OGI<hsK>();
                                                            i.Add(hsK.o());
                                                            j = new TypeLayout(i);
                                                        }
                                                        else
                                                        {
                                                            b = a is hsC;
                                                            if (b)
                                                            {
                                                                k = (hsC)a;
                                                                i = new OGI<hsK>();
                                                                // Mode 0 from F() gives the single entry hsK.D().
                                                                // Mode 1 looks further at a.t.B(), and any other
                                                                // mode throws.
                                                                switch (k.F())
                                                                {
                                                                    case 0:
                                                                        i.Add(hsK.D());
                                                                        break;
                                                                    case 1:
                                                                        // In mode 1 the list depends on a.t.B(): 4 gives D
                                                                        // then k, 3 gives o, D, k, and 2 gives D alone. Any
                                                                        // other value leaves the list empty, so the layout
                                                                        // has zero buffers instead of throwing.
                                                                        l = a.t.B();
                                                                        if (l == 4)
                                                                        {
                                                                            i.Add(hsK.D());
                                                                            i.Add(hsK.k());
                                                                        }
                                                                        else
                                                                        {
                                                                            b = (l == 3);
                                                                            if (b)
                                                                            {
                                                                                i.Add(hsK.o());
                                                                                i.Add(hsK.D());
                                                                                i.Add(hsK.k());
                                                                            }
                                                                            else
                                                                            {
                                                                                b = (l == 2);
                                                                                if (b)
                                                                                {
                                                                                    i.Add(hsK.D());
                                                                                }
                                                                            }
                                                                        }

                                                                        break;
                                                                    default:
                                                                        throw new NotImplementedException("Unsupported Union Mode: " + k.F());
                                                                }

                                                                // Both union modes end here, wrapping whatever
                                                                // entries were added.
                                                                j = new TypeLayout(i);
                                                            }
                                                            else
                                                            {
                                                                b = a is heR;
                                                                if (b)
                                                                {
                                                                    m = (heR)a;
                                                                    // The width is the byte count F() times 8, so an F()
                                                                    // of 16 gives new hsK(1, 128). FixedSizeBinaryVector
                                                                    // reads the same F() as its per-element byte width.
                                                                    j = NewFixedWidthLayout(new hsK(1, m.F() * 8));
                                                                }
                                                                else
                                                                {
                                                                    // heL and heN reuse the variable-width layout, like
                                                                    // hed and hsI.
                                                                    b = a is heL;
                                                                    if (!b)
                                                                    {
                                                                        b = a is heN;
                                                                    }

                                                                    if (b)
                                                                    {
                                                                        j = NewVariableWidthLayout();
                                                                    }
                                                                    else
                                                                    {
                                                                        // Reached only when no tested class matches; the
                                                                        // message carries the runtime type name.
                                                                        throw new NotImplementedException("Unsupported type: " + a.GetType().Name);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                j = new TypeLayout(new OGI<hsK>());
            }

            return j;
        }

        /// <summary>
        /// Private, so layouts come only from GetTypeLayout and its two helpers; the list reference
        /// is stored as given.
        /// </summary>
        private TypeLayout(OGI<hsK> a)
        {
            bufferLayouts = a;
        }

        /// <summary>
        /// The number of descriptors: 2 for any NewFixedWidthLayout result, 3 for
        /// NewVariableWidthLayout, and 0 for hsB.
        /// </summary>
        public int GetBufferCount()
        {
            int num = bufferLayouts.fU();
            return num;
        }

        /// <summary>
        /// Builds a new list on each call, in the order hsK.o(), hsK.k(), hsK.T(). This is the slot
        /// order (validity, offsets, data) that VariableWidthVector.LoadBuffers reads.
        /// </summary>
        private static TypeLayout NewVariableWidthLayout()
        {
            OGI<hsK> oGI = new OGI<hsK>();
            oGI.Add(hsK.o());
            oGI.Add(hsK.k());
            oGI.Add(hsK.T());
            TypeLayout layout = new TypeLayout(oGI);
            return layout;
        }

        /// <summary>
        /// hsK.o() always comes first and the given value descriptor second, the two slots that
        /// FixedWidthVector.LoadBuffers reads as validity and values.
        /// </summary>
        private static TypeLayout NewFixedWidthLayout(hsK A_0)
        {
            OGI<hsK> oGI = new OGI<hsK>();
            oGI.Add(hsK.o());
            oGI.Add(A_0);
            TypeLayout layout = new TypeLayout(oGI);
            return layout;
        }
    }
}
