/*
 * Turns the stream parsed by vsO into JSON text, one string per top-level document. NV feeds bytes
 * to the parser, which calls xQ when an element starts, a value callback for each scalar and OY
 * when an element ends. Every open object or array has a frame with its own writer, and values go
 * into current, the innermost frame's writer. A closing container is wrapped in braces or brackets
 * and appended to its parent. When the top-level frame closes, its text becomes the single column
 * of a row passed to callback M.
 */
using System;
using System.Collections.Generic;

namespace dgp230B
{
    // Formats the parsed document stream as JSON text, one row per top-level document.
    internal sealed class vHb : vHI, vsX
    {
        // Parser instance - used on all parts of the query.
        private readonly vsO parser;

        // Open objects and arrays, each with its own writer.
        private readonly WriterStack frames;

        // Row handed to the callback for each complete document.
        private object[] row;

        // Writer of the innermost open object or array.
        private vkk current;

        // Day and month names
        private readonly jbX dateFormatInfo;

        public vHb(vTL vdc, vHD callback)
            : base(vdc, callback)
        {
            // Instance our local state machine
            this.parser = new vsO(this);

            this.frames = new WriterStack();
            // Date format settings of the connection
            this.dateFormatInfo = vdc.dtt;
        }

        // In -- data from jxl
        public override void NV(byte[] data, int s, int length)
        {
            this.parser.m(data, s, length);
        }

        private void AsString(Object val, vkk reader)
        {
            if (null == val)
            {
                reader.PV("null");
            }
            else if (((String)val).Length == 0)
            {
                reader.PV("\"\"");
            }
            else
            {
                // Non-empty text goes through Ga.wT with true, while null and empty strings are
                // written as literals; val must be a string or the cast throws.
                reader.PV(Ga.wT((string)val, true));
            }
        }

        private void AsObjectId(Object val, vkk reader)
        {
            // base.k.q picks the style for every typed value: true gives vHO's extended JSON
            // wrappers, false gives shell calls such as ObjectId("...").
            if (base.k.q)
            {
                vHO.J(reader, (String)val);
            }
            else
            {
                vHO.uI(reader, vHO.b, val, true);
            }
        }

        private void AsNumberLong(Object val, vkk reader)
        {
            if (base.k.q)
            {
                vHO.D(reader, (long)val);
            }
            else
            {
                // The shell form writes the value as it is, while the lenient form needs a boxed
                // long for the cast.
                vHO.uI(reader, vHO.O, val, true);
            }
        }

        private void AsNumberDecimal(Object val, vkk reader)
        {
            if (base.k.q)
            {
                vHO.i(reader, val);
            }
            else
            {
                vHO.uI(reader, vHO.e, val, true);
            }
        }

        private void AsISODate(Object val, vkk reader)
        {
            if (base.k.q)
            {
                vHO.G(reader, val);
            }
            else
            {
                //  ISODate("2012-12-19T06:01:17.171Z")
                try
                {
                    // Shell dates are formatted by vsM.m with the connection's dateFormatInfo; the
                    // lenient form passes the raw value to vHO.G unformatted.
                    string str = vsM.m((long)val, this.dateFormatInfo);
                    vHO.uI(reader, vHO.f, str, true);
                }
                catch (Exception ex)
                {
                    throw new Exception(null, ex);
                }
            }
        }

        private void AsTimestamp(Object val, vkk reader)
        {
            // Breaks up into "t" and "i"
            int[] convert = vHO.y((long)val);

            if (base.k.q)
            {
                vHO.NB(reader, convert[0], convert[1]);
            }
            else
            {
                // The shell timestamp pair is not quoted because isInsideObject is false, giving
                // for example Timestamp(5, 3).
                vHO.uI(reader, vHO.u, convert[0] + ", " + convert[1], false);
            }
        }

        private void AsBinaryValue(Object val, vkk reader)
        {
            // The subtype is read from the parser when the value callback fires, so it belongs to
            // the current binary element.
            int subType = this.parser.a();
            String bytes = (String)val;

            if (base.k.q)
            {
                vHO.NZ(reader, bytes, subType);
            }
            else
            {
                vHO.uI(reader, vHO.a, subType + ", \"" + bytes + "\"", false);
            }
        }

        private void AsNumber(Object val, vkk reader)
        {
            if (null == val)
            {
                reader.PV("null");
            }
            else
            {
                reader.PV(val);
            }
        }

        private void Writer(Object value, int subtype, vkk writer)
        {
            // The type comes from parser.n() at callback time, not from the CLR type of the value;
            // a code with no case writes nothing.
            int type = subtype;

            switch (type)
            {
                case 1:
                    this.AsNumber(value, writer);
                    break;

                case 2:
                    this.AsString(value, writer);
                    break;

                case 5:
                    this.AsBinaryValue(value, writer);
                    break;

                // Native value
                case 6:
                    writer.PV(value);
                    break;

                case 7:
                    this.AsObjectId(value, writer);
                    break;

                // Native values
                case 8:
                    writer.PV(value);
                    break;

                case 9:
                    this.AsISODate(value, writer);
                    break;

                case 10:
                    writer.PV("null");
                    break;

                // Native values
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    writer.PV(value);
                    break;

                case 17:
                    this.AsTimestamp(value, writer);
                    break;

                case 18:
                    this.AsNumberLong(value, writer);
                    break;

                case 19:
                    this.AsNumberDecimal(value, writer);
                    break;

                // MaxKey, MinKey
                case 127:
                case 255:
                    writer.PV(value);
                    break;

                // guid
                case 65535:
                    this.AsString(value, writer);
                    break;
            }
        }

        public void Og(string value)
        {
            // Value callbacks write into current without a separator; the ", " before a member is
            // written by xQ when its key arrives.
            int type = this.parser.n();
            vkk writer = this.current;

            this.Writer(value, type, writer);
        }

        public void OY(string value)
        {
            // Without a key the top-level document is complete: hand it to the callback.
            if (null == value)
            {
                // In a well-formed stream the top-level frame is the last one left; its members
                // are wrapped here, so a document with a = 1 arrives in row[0] as {"a": 1}.
                WriterFrame done = this.frames.Pop();
                this.row[0] = "{" + done.writer.ToString() + "}";
                // row is created per document in xQ, so each callback call gets its own array; the
                // return value of gM is ignored.
                this.M.gM(this.row);
                done.writer = null;
                return;
            }

            // Ends of scalar elements need no action, since their value is already written; only
            // containers are closed.
            int type = this.parser.n();

            // Nested object: append it to its parent.
            if (type == 3)
            {
                WriterFrame closed = this.frames.Pop();
                WriterFrame parent = this.frames.Peek();
                // The closed frame's writer holds only the members, so the braces are added here,
                // and current returns to the parent so that later siblings follow.
                parent.writer.PV("{").PV(closed.writer.ToString()).PV("}");
                closed.writer = null;
                this.current = parent.writer;
            }
            // Nested array: append it to its parent.
            else if (type == 4)
            {
                WriterFrame closed = this.frames.Pop();
                WriterFrame parent = this.frames.Peek();
                parent.writer.PV("[").PV(closed.writer.ToString()).PV("]");
                closed.writer = null;
                this.current = parent.writer;
            }
        }

        public void xl(int firstCol, string value)
        {
        }

        public void xQ(string key, int value)
        {
            // Start of a top-level document.
            if (null == key)
            {
                // Each document gets a fresh one-element row, so rows already handed to the
                // callback are not overwritten.
                this.row = new object[1];

                WriterFrame frame = new WriterFrame();
                frame.type = value;
                this.frames.Push(frame);
                this.current = frame.writer;

                return;
            }

            // ", " is written whenever current.f() is above 0; each new container starts with the
            // fresh vkk of its WriterFrame.
            if (this.current.f() > 0)
            {
                this.current.PV(", ");
            }

            // Array elements have no names.
            WriterFrame parentFrame = this.frames.Peek();
            // The key goes into the parent's writer before a nested frame is pushed, so "k": comes
            // before the {...} that OY appends.
            if (parentFrame.type != 4)
            {
                this.current.PV("\"").PV(key).PV("\"").PV(": ");
            }

            // A nested object or array gets its own writer.
            if (value == 3 || value == 4)
            {
                WriterFrame frame = new WriterFrame();
                frame.type = value;
                this.frames.Push(frame);
                this.current = frame.writer;
            }
        }

        public void Ol(long value)
        {
            int type = this.parser.n();
            vkk writer = this.current;

            this.Writer(value, type, writer);
        }

        public void OQ(int value)
        {
            int type = this.parser.n();
            vkk writer = this.current;

            this.Writer(value, type, writer);
        }

        public void OV(decimal? value)
        {
            int type = this.parser.n();
            vkk writer = this.current;

            this.Writer(value, type, writer);
        }

        public void OB(double? value)
        {
            int type = this.parser.n();
            vkk writer = this.current;

            this.Writer(value, type, writer);
        }

        public void OZ(bool value)
        {
            int type = this.parser.n();
            vkk writer = this.current;

            this.Writer(value, type, writer);
        }

        private sealed class WriterStack
        {
            private System.Collections.Generic.LinkedList<WriterFrame> frames;

            public WriterStack()
            {
                frames = new System.Collections.Generic.LinkedList<WriterFrame>();
            }

            // Access the last item
            public WriterFrame Peek()
            {
                // LinkedList.Last is null on an empty list, so Peek and Pop on an empty stack
                // throw NullReferenceException; start and end callbacks must balance.
                WriterFrame value = this.frames.Last.Value;
                return value;
            }

            // Remove the last item.
            public WriterFrame Pop()
            {
                WriterFrame value = this.frames.Last.Value;
                this.frames.RemoveLast();
                return value;
            }

            public void Push(WriterFrame item)
            {
                this.frames.AddLast(item);
            }
        }

        /// <summary>
        /// type holds 3 or 4 for nested frames and the parser's value for the top-level frame; xQ
        /// reads it to leave out keys inside arrays.
        /// </summary>
        private sealed class WriterFrame
        {
            public int type;
            public vkk writer = new vkk();
        }
    }
}
