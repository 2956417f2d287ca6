/*
 * Deletes the table named by the row's tablename value and copies the TableDescription fields of
 * the reply into that same row. ab builds a one-field JSON body and passes it in a jr request to
 * jb.A. It then rejects a reply that fails the JSON check and parses the rest with this instance.
 * F, d and N share the path buffer crm, the pending flag cro and the stored error crp. N writes
 * values only under /json/TableDescription, and VQ finishes the row either in F or at the end of
 * ab.
 */
using System;

namespace dds200F
{
    class dAb : dAU , pt , jo , jq
    {
        /// <summary>
        /// Element path text. F passes "/" plus a name to crm.SF, and d hands crm.J a length
        /// shorter by that name and its slash, so the two stay paired.
        /// </summary>
        private jpd crm = new jpd();

        private string tableDescriptionPath = "/json/TableDescription";

        private string crn = "TableDescription";

        /// <summary>
        /// True once a value has been written to row but not yet finished by VQ. F clears it, so
        /// the same description is not finished twice.
        /// </summary>
        private bool cro = false;

        /// <summary>
        /// First exception from N or VQ. Once it is set, N ignores further values, and an error
        /// stored during parsing is rethrown by ab wrapped in nq.
        /// </summary>
        internal System.Exception crp = null;

        private joK row;

        public string aP()
        {
            string result = "";
            return result;
        }
        public void ab(joK input)
        {
            this.row = input;
            String tableName = n(input, "tablename");

            T(input);
            jpd body = new jpd();
            body.SF("{\r\n");
            body.SF("  \"TableName\": " + nb.xp(tableName) + "\r\n");
            body.SF("}");
            g(body, "DeleteTable", input);

            jr request = new jr(cri);
            String response = null;
            request.T(nb.pY(body.ToString(), "utf-8"));
            try
            {
                response = (new jb()).A(request);
            }
            finally
            {
                // g runs on the request whether or not jb.A throws.
                request.g();
            }
            // When nb.bb rejects request.d() against "json", the reply is never parsed and Aj.o
            // raises code "500" quoting request.d().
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
            if (crp == null && cro)
            {
                try
                {
                    row.VQ();
                }
                catch (xq ex)
                {
                    crp = ex;
                }
            }
            else if (crp != null)
            {
                throw new nq(nb.pL(crp));
            }
        }

        public void d(String name)
        {
            if (!name.Equals(""))
            {
                // Example: if B() reports 32 for "/json/TableDescription/TableName", J receives 32
                // - (9 + 1) = 22. An empty name changes nothing, matching F, which adds nothing
                // for it.
                int length = crm.B() - (name.Length + 1);
                crm.J(length);
            }
        }

        public void F(String name)
        {
            if (!name.Equals(""))
            {
                crm.SF("/" + name);
            }
            if (jHZ.D(crm, 0).Equals(tableDescriptionPath) && name.Equals(crn) && cro)
            {
                try
                {
                    row.VQ();
                }
                catch (xq ex)
                {
                    crp = ex;
                }
                cro = false;
            }
        }

        public void N(string value)
        {
            if (crp == null)
            {
                try
                {
                    if (crm.D(tableDescriptionPath) > -1 && crm.B() > tableDescriptionPath.Length)
                    {
                       String text = value;
                       String columnName = ColumnName();
                       row.wd(columnName + "#", nb.pd(text, true));
                       cro = true;
                    }
                }
                catch(System.Exception ex)
                {
                    crp = ex;
                }
            }
        }

        public void F(int number, String text)
        {}

        public void o(string text)
        { }

        public void P(string text)
        { }

        public void S()
        { }

        public void C()
        { }

        private String ColumnName()
        {
            String name = "";
            if(crm.B() > tableDescriptionPath.Length)
            {
                name = jHZ.D(crm, tableDescriptionPath.Length + 1);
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
