/*
 * Connection test built on FNy that also acts as a vP. RunTest passes itself to f.KO with FmF and
 * n, and vn adds the FiE of each Fxi passed to it to T. The test fails when T holds no rows, or
 * when a row lacks the href name under the "prefix" input.
 */
using System;

using evdefen.util;

using evdefen.tds;

using evdefen.tdsutil;

namespace cx160D
{
    class ODataServiceTest : FNy, 
        cr, 
        vP
    {
        public void vs(Fia f)
        {
            L(f);
            RunTest(f);
        }

        public void RunTest(Fia f)
        {
            f.KO(
                new FmF(),
                n,
                this
            );
            // An empty T throws before CheckTables runs.
            if (T.d() == 0)
            {
                throw Fml.d("Test Connection", "Unrecognized response from the server.", new object[0]);
            }
            CheckTables(f);
        }

        /// <summary>
        /// The href check repeats once per name matching prefix + ":*". A row with no matching
        /// names is never checked and passes.
        /// </summary>
        public void CheckTables(Fia f)
        {
            for (int i = 0; i < T.d(); i++)
            {
                FiE en = (FiE)T.N(i);
                FoJ names = en.RR(f.se("prefix") + ":*");
                for (int j = 0; j < names.d(); j++)
                {
                    if (!names.Contains(f.se("prefix") + ":href"))
                    {
                        throw Fml.d("Test Connection", "The server did not return any tables.", new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Descriptor with one wildcard input and a success output.
        /// </summary>
        public string iY()
        {
            FDx s = new FDx();

            s.jO("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
            s.jO("<input name='*'               desc='All inputs are available.' />");
            s.jO("<output name='success'        desc='Whether the test was successful or not.' />");
            s.jO("</rsb:info>");

            return s.ToString();
        }

        public void vn(Fxq rowprops)
        {
            FiE row = ((Fxi)rowprops).d();
            T.Add(row);
        }
    }
}
