using System;

namespace dgp230B
{
    internal sealed class vHy : vHI, vsX
    {
        // Parser
        //
        private readonly vsO parser;

        // Schema of the higher level rowset.
        //
        private readonly vvT schema;

        // Mapping of the fields in the result to the schema.
        private readonly vNy mappings;

        // Mapping of the field currently being read.
        private vNy current;

        // Current value, associated with the last label reported by the stream.
        private Object currentValue;

        // Values of the row being built.
        private Object[] row;

        // Mappings of the open objects and arrays.
        private readonly vHy.pM dataStream;

        // Set while a nested object or array of a mapped column is being written as text.
        private bool insertFlag = false;

        private readonly vkk nestedValue = new vkk();

        private readonly vHO converter;

        public vHy(vTL connectionProperties, vHD callback, vNy schema, vsc parserAdapter)
            : base(connectionProperties, callback)
        {
            this.dataStream = new vHy.pM();

            this.schema = schema.X();
            this.parser = new vsO(this, parserAdapter);
            this.mappings = schema;

            this.converter = new vHO(base.k.q, base.k.G, base.k.dtt);
        }

        // In -- data from jxl
        //
        public override void NV(byte[] data, int s, int length)
        {
            this.parser.m(data, s, length);
        }

        public void xl(int column, string value)
        {
        }

        public void Og(string value)
        {
            this.currentValue = value;

            // ObjectId values in shell form.
            if (this.parser.n() == 7 && base.k.dth == vTQ.Shell)
            {
                this.currentValue = vHO.Hu(vHO.b, value, true);
            }

            // Value inside a nested object
            if (this.insertFlag == true)
            {
                this.converter.m(this.nestedValue, this.parser.n(), this.parser.a(), value, true);
            }
        }

        public void OY(string value)
        {
            // We're writing pieces of an object?
            if (this.insertFlag)
            {
                if (this.parser.n() == 3)
                {
                    this.nestedValue.PV("}");
                }
                else if (this.parser.n() == 4)
                {
                    this.nestedValue.PV("]");
                }
            }

            // Store the value of a mapped column.
            if (this.current != null && this.current.P)
            {
                // Did we just finish writing a nested value?
                if (this.insertFlag && (this.parser.n() == 3 || this.parser.n() == 4))
                {
                    this.row[this.current.y] = this.nestedValue.ToString();

                    this.insertFlag = false;
                    this.nestedValue.D(0);
                }
                else
                {
                    this.row[this.current.y] = this.currentValue;
                }
            }

            if (null != value)
            {
                // Object End / Array End notification
                int type = this.parser.n();

                if (type == 3 || type == 4)
                {
                    this.current = this.dataStream.Pop();

                    if (null != this.current)
                    {
                        this.current = this.current.F;
                    }
                }
                else
                {
                    if (null != this.current)
                    {
                        this.current = this.current.F;
                    }
                }

                // Back at the top: take the mapping of the open container.
                if (null == this.current)
                {
                    this.current = this.dataStream.Peek();
                }
            }
            else
            {
                // The row is complete.
                if (null != this.M)
                {
                    this.M.gM(this.row);
                }
            }
        }

        public void xQ(string key, int type)
        {
            // Start of a new row
            if (null == key)
            {
                this.row = new Object[this.schema.c()];
                this.current = this.mappings;
                this.dataStream.Push(this.current);
            }
            else
            {
                if (null != this.current)
                {
                    this.current = this.current.L(key);
                }

                if (type == 3 || type == 4)
                {
                    this.dataStream.Push(this.current);

                    // A mapped column holding an object or array is written as text.
                    if (null != this.current && this.current.P)
                    {
                        this.insertFlag = true;
                        if (type == 3)
                        {
                            this.nestedValue.PV("{");
                        }
                        else
                        {
                            this.nestedValue.PV("[");
                        }
                        return;
                    }
                }

                if (this.insertFlag)
                {
                    // We're writing a nested object back to the client.
                    if (!this.parser.b())
                    {
                        this.nestedValue.PV(", ");
                    }

                    if (this.parser.S())
                    {
                        this.nestedValue.PV("\"").PV(key).PV("\"").PV(": ");
                    }

                    if (type == 3)
                    {
                        this.nestedValue.PV("{");
                    }
                    else if (type == 4)
                    {
                        this.nestedValue.PV("[");
                    }
                }
            }
        }

        public void Ol(long b)
        {
            this.currentValue = b;

            if (this.insertFlag)
            {
                this.converter.m(this.nestedValue, this.parser.n(), this.parser.a(), this.currentValue, true);
            }
        }

        public void OQ(int b)
        {
            this.currentValue = b;

            // Nested object value?
            if (this.insertFlag)
            {
                this.converter.m(this.nestedValue, this.parser.n(), this.parser.a(), this.currentValue, true);
            }
        }

        public void OV(decimal? b)
        {
            this.currentValue = b;

            // Nested object value?
            if (this.insertFlag)
            {
                this.converter.m(this.nestedValue, this.parser.n(), this.parser.a(), this.currentValue, true);
            }
        }

        public void OB(double? b)
        {
            this.currentValue = b;

            // Nested object value?
            if (this.insertFlag)
            {
                this.converter.m(this.nestedValue, this.parser.n(), this.parser.a(), this.currentValue, true);
            }
        }

        public void OZ(bool b)
        {
            this.currentValue = b;

            // Nested object value?
            if (this.insertFlag)
            {
                this.converter.m(this.nestedValue, this.parser.n(), this.parser.a(), this.currentValue, true);
            }
        }

        private sealed class pM
        {
            private vvQ<vNy> tracking;

            public pM()
            {
                this.tracking = new vvQ<vNy>();
            }

            public vNy Peek()
            {
                vNy value = this.tracking.D();
                return value;
            }

            public vNy Pop()
            {
                vNy value = this.tracking.k();
                return value;
            }

            public void Push(vNy item)
            {
                this.tracking.k(item);
            }
        }
    }
}
