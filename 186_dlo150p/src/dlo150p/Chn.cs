/*
 * Implements rsb:includec, which copies a file's bytes into the current output instead of running
 * them. The constructor only records the file expression. jO calls D and @is on the element's B,
 * fetches the writer from F, and resolves the file name. It then streams the file through CxS.g
 * into the writer in 10 KiB chunks.
 */
using System;

namespace dlo150p
{
    //<rsb:includec>
    internal sealed class Chn : Cot
    {
        private Cxe element;
        private CJa fileExpr = null;

        public Chn(Cxe b)
        {
            this.element = b;
            ListEnumerator eEnum = this.element.cpf.L();
            while (eEnum.jW())
            {
                Cxh cxh = (Cxh)eEnum.ji();
                string sName = cxh.r();
                string sValue = cxh.X();
                // Matching is by prefix on the lowercased name, so 'file', 'FileName' or
                // 'documentpath' all set the expression. When several match, the last one wins.
                if (sName.ToLower().StartsWith("file") ||
                    sName.ToLower().StartsWith("document"))
                {
                    this.fileExpr = new CJa(sValue, this.element);
                    continue;
                }
                throw new Cad("rsb:includec",
                               "Unknown attribute " + sName + ".", this.element);
            }
        }

        public void jO(ChJ b)
        {
            b.D();
            b.@is(element.B);   // Begin writing into the compiler-defined sub-script
            Col out0 = b.F();
            // The null-writer check comes before the missing-file check. With no writer, even an
            // element without a file attribute does nothing.
            if (out0 == null)
            {
                return;     //This means we're not supposed to be writing into anything
            }
            if (this.fileExpr == null)
            {
                // This Cad is thrown before the try, so it is not rewrapped with the 'Could not
                // include file' message.
                throw new Cad("rsb:includec", "Missing file attribute.", this.element);
            }
            string sFilename = this.fileExpr.J(b);

            try
            {
                //Ignore if the file name is null or empty
                if (sFilename != null && !sFilename.Equals(""))
                {
                    string sFileroot = element.cpk.cqi;
                    //If the file name contains a tilde, the specified path is relative
                    //to the local machine
                    if (sFilename.IndexOf('~') != -1)
                    {
                        // A tilde anywhere in the name, not only at the start, selects Cff.Q
                        // instead of resolving against the root.
                        sFilename = Cff.Q(b, sFilename);
                    }
                    else
                    {
                        //Otherwise resolve it against the file root
                        if (sFileroot != null)
                        {
                            sFilename = Cff.L(b, sFileroot, sFilename);
                        }
                    }


                    //READ IN THE FILE AND INCLUDE IT:
                    Col reader = null;
                    try
                    {
                        CfB cfk1 = new Cfk(b);
                        reader = (Col)cfk1.dk(sFilename, "r", false);
                        byte[] cArray = new byte[10 * 1024];
                        int iCharsRead = 0;
                        // Each read asks for up to 10240 bytes, so a 25,000-byte file needs at
                        // least three passes. A result of zero or less ends the loop.
                        while ((iCharsRead = reader.VG(cArray, 0, 10 * 1024)) > 0)
                        {
                            out0.jE(CxS.g(cArray, 0, iCharsRead));
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (reader != null)
                            {
                                // A failure while closing is dropped, so it neither replaces an
                                // error from the copy loop nor fails a finished copy.
                                reader.bq();
                            }
                        }
                        catch (System.Exception)
                        {
                            // swallow the error
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any failure while resolving, opening or copying comes out as one Cad. It carries
                // the resolved file name and CxP.p's text for the cause.
                throw new Cad("rsb:includec",
                              "Could not include file " + sFilename + ". " + CxP.p(ex), this.element);
            }
        }
    }
}
