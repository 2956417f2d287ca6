/*
 * Writes a vsD tree into a vsH stream. The stream is either a new one, which gx opens with L and
 * finishes with S, or one passed to the constructor, which gx writes into without opening or
 * finishing it. Yr returns the stream's J() result. X walks the tree recursively, writing each
 * node by its low-byte type code, after first checking for the two binary forms recognised by
 * vMv.c and vMv.t.
 */
using System;

namespace dgp230B
{
    internal sealed class vHs : vHe
    {
        private vsH document;

        public vHs()
            : this(null)
        {
        }

        public vHs(vsH document)
        {
            this.document = document;
        }

        public void gx(vsD p)
        {
            if (null == this.document)
            {
                this.document = new vsH(null);
                this.document.L();
                vHs.X(p, this.document);
                this.document.S();
            }
            else
            {
                vHs.X(p, this.document);
            }
        }

        public object Yr()
        {
            return this.document.J();
        }

        private static void X(vsD field, vsH stream)
        {
            // Binary extension types are written with their subtype.
            if (vMv.c(field))
            {
                // In this form child 1 holds the subtype as text and child 0 holds the data;
                // int.Parse throws FormatException if the subtype text is not a number.
                int num = int.Parse((String)field.v(1).dpn);
                stream.k(field.dpm, 5, num);
                stream.W(field.v(0).dpn);
                stream.v();

            }
            else if (vMv.t(field))
            {
                // The second form nests the same pair one level deeper, under child 0.
                int num = int.Parse((String)field.v(0).v(1).dpn);
                stream.k(field.dpm, 5, num);
                stream.W(field.v(0).v(0).dpn);
                stream.v();

            }
            else
            {
                int type = field.dpo & 255;
                switch (type)
                {
                    case 6:
                        break;

                    // Array, object
                    case 3:
                    case 4:
                        // Unnamed containers, such as the root, are not opened as elements, so
                        // their children are written straight into the enclosing level.
                        if (null != field.dpm)
                        {
                            stream.c(field.dpm, field.dpo);
                        }

                        int i = 0;
                        while (i < field.v())
                        {
                            vsD sub = field.v(i);
                            vHs.X(sub, stream);
                            i++;
                        }

                        if (null != field.dpm)
                        {
                            stream.v();
                        }

                        break;

                    case 1:
                    case 2:
                    case 8:
                    case 9:
                    case 16:
                    case 18:
                        stream.c(field.dpm, field.dpo);
                        // The value is sent as text; "" + null gives an empty string, so a null
                        // dpn is written as empty rather than left out.
                        stream.W("" + field.dpn);
                        stream.v();
                        break;

                    case 5:
                        stream.c(field.dpm, field.dpo);
                        stream.W("" + field.dpn);
                        stream.v();
                        break;

                    case 7:
                        stream.c(field.dpm, field.dpo);
                        stream.W("" + field.dpn);
                        stream.v();
                        break;

                    case 10:
                        // Type 10 is an element with no value.
                        stream.c(field.dpm, field.dpo);
                        stream.v();
                        break;

                    case 11:
                        stream.c(field.dpm, field.dpo);
                        stream.W((string)field.dpn);
                        stream.v();
                        break;

                    // Like types 6, 17, 127 and 255, types 12 to 15 produce no output, so such
                    // nodes are left out of the stream.
                    case 12:
                        break;

                    case 13:
                        break;

                    case 14:
                        break;

                    case 15:
                        break;

                    case 17:
                        break;

                    case 255:
                        break;

                    case 127:
                        break;
                }
            }
        }
    }
}
