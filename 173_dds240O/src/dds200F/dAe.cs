/*
 * Describes one table and writes the fields found under /json/Table of the reply into the input
 * row, one column per element path. ab passes a DescribeTable body holding only TableName to jb.A.
 * It rejects a non-JSON reply and parses the rest with this instance. N records values into row,
 * while F and d keep crq in step. The row is completed with VQ either when F meets the Table
 * element at /json/Table or, if values are still pending, once parsing ends.
 */
using System;

namespace dds200F
{
    class dAe : dAU , pt , jo , jq
    {
        private jpd crq = new jpd();
        private string tablePath = "/json/Table";

        private string tableElement = "Table";

        private bool crr = false;

        internal System.Exception crs = null;

        private joK row;

        public string aP()
        {
            string result = "";
            return result;
        }

        public void ab(joK input)
        {
            this.row = input;
            String tableName = n(this.row, "tablename");
            this.T(input);
            jpd body = new jpd();
            body.SF("{\r\n");
            body.SF("  \"TableName\": " + nb.xp(tableName) + "\r\n");
            body.SF("}");
            // This second T call receives a text built with cri.dd(), an empty string and base.F.
            // It comes after the one-argument T and before g.
            this.T(input, "Describing a table at " + cri.dd(), "", base.F);
            g(body, "DescribeTable", input);

            jr request = new jr(cri);
            request.T(nb.pY(body.ToString(), "utf-8"));
            String response = null;
            try
            {
                response = (new jb()).A(request);
            }
            finally
            {
                request.g();
            }
            bool isJson = nb.bb(request.d(), "json", true);
            if (!isJson)
            {
                throw Aj.o("500", "Invalid JSON markup. Expected json, but instead found [{0}].", request.d());
            }
            else
            {
                jd parser = new jd(this);
                parser.v(this);
                parser.e(false);
                parser.o(response);
            }
            // Pending values are finished here only when the parse stored no error. An error
            // stored during parsing is rethrown as nq with nb.pL's text.
            if (crs == null && crr)
            {
                try
                {
                    this.row.VQ();
                }
                catch (xq ex)
                {
                    crs = ex;
                }
            }
            else if (crs != null)
            {
                throw new nq(nb.pL(crs));
            }
        }

        public void d(String name)
        {
            if (!name.Equals(""))
            {
                int length = this.crq.B() - (name.Length + 1);
                this.crq.J(length);
            }
        }

        public void F(String name)
        {
            if (!name.Equals(""))
            {
                this.crq.SF("/" + name);
            }
            if (jHZ.D(this.crq, 0).Equals(this.tablePath) && name.Equals(this.tableElement) && this.crr)
            {
                try
                {
                    this.row.VQ();
                }
                catch (xq ex)
                {
                    this.crs = ex;
                }
                this.crr = false;
            }
        }

        public void N(String value)
        {
            if (this.crs == null)
            {
                try
                {
                    // A value reaches row only when crq.D(tablePath) is above -1 and crq.B()
                    // exceeds the prefix length.
                    if (this.crq.D(this.tablePath) > -1 && this.crq.B() > this.tablePath.Length)
                    {
                        String text = value;
                        String columnName = this.ColumnName();
                        this.row.wd(columnName + "#", nb.pd(text, true));
                        this.crr = true;
                    }
                }
                catch (System.Exception ex)
                {
                    // Catching every exception lets parsing continue. The first exception stays in
                    // crs and makes later N calls do nothing.
                    this.crs = ex;
                }
            }
        }

        public void F(int number, String text)
        { }

        public void o(String text)
        { }

        public void P(String text)
        { }

        public void S()
        { }

        public void C()
        { }

        /// <summary>
        /// Takes the path text after "/json/Table/" from jHZ.D. When that text contains '/', the
        /// pieces from jHZ.K are rejoined with '_', so "ProvisionedThroughput/ReadCapacityUnits"
        /// becomes "ProvisionedThroughput_ReadCapacityUnits". Without the extra length, the result
        /// stays "".
        /// </summary>
        private String ColumnName()
        {
            String name = "";
            if (crq.B() > tablePath.Length)
            {
                name = jHZ.D(crq, tablePath.Length + 1);
                if (name.IndexOf('/') != -1)
                {
                    String[] parts = jHZ.K(name, "/");
                    name = parts[0];
                    for (int partIndex = 1; partIndex < parts.Length; partIndex++)
                    {
                        name = name + "_" + parts[partIndex];
                    }

                }
            }
            return name;
        }
    }
}
