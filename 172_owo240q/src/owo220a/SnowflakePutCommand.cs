using System;
using System.Data.Common;
using owo2339;
using owo2343;
using owo4d9;
using owo7a7;
using owo99c;
using yqN;

namespace owo220a
{
    /// <summary>
    /// <para>Snowflake PUT command handler.</para>
    /// </summary>
    internal class SnowflakePutCommand : SnowflakeCommand
    {
        /// <summary>
        /// the number of threads used to upload the source.
        /// </summary>
        private int parallelThreads;
        /// <summary>
        /// stage where the source is to be uploaded to.
        /// </summary>
        private string stage;
        /// <summary>
        /// the source file to be loaded.
        /// </summary>
        private string sourceFile;

        /// <summary>
        /// whether to overwrite an existing file in the stage.
        /// </summary>
        private bool overwrite = false;

        /// <summary>
        /// represents whether or not to GZip the source.
        /// </summary>
        private bool autoCompress = true;
        /// <summary>
        /// the compression of the source.
        /// </summary>
        private string sourceCompression = "AUTO_DETECT";
        /// <summary>
        /// command statement to be executed on snowflake.
        /// </summary>
        private string commandText;


        // Default Constructor
        public SnowflakePutCommand(pU c) : base(c)
        {
        }

        public SnowflakePutCommand(pU c, string e) : base(c)
        {
            parallelThreads = 4;
            commandText = e;

            // Get the remainder of the statement to process any additional keywords.
            XjR f = new XjR(e);
            f.p("PUT");

            sourceFile = f.t().q;


            if (f.I() + 1 >= e.Length)
            {
                throw new VRQ("Unexpected PUT statement.");
            }
            VCE g = new VCE(VCm.t(e, f.I() + 1));

            while (g.EK())
            {
                string p = g.s();

                if (IF.Uq(stage))
                {
                    stage = this.Unquote(p);
                    break;
                }
            }

            ParseOptions(g);
        }

        public override void Jf(XLh c)
        {
        }

        public override object WK()
        {
            SnowflakePutCommand c = new SnowflakePutCommand((pU) null);
            c.stage = stage;
            c.parallelThreads = parallelThreads;
            c.overwrite = overwrite;
            c.commandText = commandText;
            c.sourceFile = sourceFile;
            c.autoCompress = autoCompress;
            c.sourceCompression = sourceCompression;
            SnowflakePutCommand d = c;
            return (object) d;
        }

        public override string GetStage()
        {
            return stage;
        }

        public override string GetCommandText()
        {
            return commandText;
        }

        // Methods
        public string GetSourcePath()
        {
            var filePrefix = "file://";
            return (!IF.q(sourceFile, filePrefix, true)) ? sourceFile : sourceFile.Substring(filePrefix.Length);
        }

        public bool GetOverwrite()
        {
            return overwrite;
        }

        public int GetParallelThreads()
        {
            return parallelThreads;
        }

        public bool GetAutoCompress()
        {
            return autoCompress;
        }

        public string GetSourceCompression()
        {
            return sourceCompression;
        }

        public string BuildPutCommand(string c)
        {
            VCR d = new VCR();
            if (autoCompress)
            {
                c += ".gz";
            }
            d.AT("PUT 'file://").AT(IF.D(c)).AT("' ");

            if (stage[0] != '@')
            {
                d.AT("@");
            }

            d.AT(IF.Ug(stage, false)).AT(" ");

            if (!autoCompress)
            {
                d.AT("AUTO_COMPRESS").AT(" = ").AT("FALSE ");
            }

            if (!IF.Uq(sourceCompression))
            {
                d.AT("SOURCE_COMPRESSION").AT(" = ").AT(sourceCompression).AT(" ");
            }

            if (overwrite)
            {
                d.AT("OVERWRITE").AT(" = ").AT("TRUE ");
            }

            string e = d.ToString();
            return e;
        }

        /// <summary>
        /// Parses the set of additional reserved keywords in the specified
        /// <see cref="VCE"/>.
        /// </summary>
        /// <param name="c">the tokenized parameters.
        /// Preconditions: the first keyword must have been processed already.</param>
        private void ParseOptions(VCE c)
        {
            XEA<string> d = new XEA<string>();


            while (c.EK())
            {
                d.Add(c.v("= ;"));
            }


            for (int e = 0; e < d.WQ(); e += 2)
            {
                string f = d.nu(e);
                string g = e + 1 < d.WQ() ? d.nu(e + 1) : null;

                if (g == null)
                {
                    break;
                }

                try
                {
                    if (IF.Uj(f, "PARALLEL"))
                    {
                        parallelThreads = IF.z(IF.sY(g, ";"), 4);
                    }
                    else if (IF.Uj(f, "AUTO_COMPRESS"))
                    {
                        autoCompress = IF.Us(IF.sY(g, ";"), true);
                    }
                    else if (IF.Uj(f, "SOURCE_COMPRESSION"))
                    {
                        sourceCompression = IF.sY(g, ";");
                    }
                    else if (IF.Uj(f, "OVERWRITE"))
                    {
                        overwrite = IF.Us(IF.sY(g, ";"), false);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

    }
}
