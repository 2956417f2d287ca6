namespace QueryEngine
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal class ResultContext
    {
        private CacheQuery statement;
        private IRowSet primaryCommand;
        private ConnectionBase connection;
        private string name;
        private IRowSet secondaryCommand;

        public ResultContext(ConnectionBase a, string b, CacheQuery c)
        {
            this.connection = a;
            this.name = b;
            this.statement = c;
        }

        public string GetName()
        {
            return this.name;
        }

        public void SetSecondaryCommand(IRowSet a)
        {
            this.secondaryCommand = a;
        }

        public void SetPrimaryCommand(IRowSet a)
        {
            this.primaryCommand = a;
        }

        public ResultList<IRequestParameters> GetResults()
        {
            if (this.secondaryCommand is RowCursor)
            {
                return ((RowCursor) this.secondaryCommand).GetItems();
            }
            return null;
        }

        public ResultList<IRequestParameters> GetLastResults(string a)
        {
            ResultList<IRequestParameters> eug = this.GetResults();
            // Returns the command results only when a is non-empty and results exist; otherwise
            // returns an empty list, never null.
            if (((!MetadataHelper.Hs(a) && (eug != null)) && (eug.h() > 0)) && (((a == null) || a.Equals("")) || StringUtil2.n(a, a)))
            {
                int num = this.connection.GetIntSetting("Verbosity", 1);
                string str = this.connection.GetLogFile();
                // The last result row is traced only at verbosity 5 or higher with a log file set.
                // Metadata errors while tracing are ignored so the results are still returned.
                if ((num >= 5) && !MetadataHelper.Hs(str))
                {
                    try
                    {
                        string str2 = "";
                        IRequestParameters eCX = eug.Ru(eug.h() - 1);
                        string[] textArray = eCX.GetNames();
                        for (int i = 0; i < textArray.Length; i++)
                        {
                            if (str2.Length > 0)
                            {
                                str2 = str2 + " ; ";
                            }
                            str2 = (str2 + textArray[i]) + " : " + eCX.GetTextAt(textArray[i], 0);
                        }
                        this.connection.WriteTrace("[LastResults] " + str2 + "\r\n", 5);
                    }
                    catch (MetadataException)
                    {
                    }
                }
                return eug;
            }
            return new ResultList<IRequestParameters>();
        }

        /// <summary>
        /// Resets both commands; a failure on the first does not stop the second from being reset.
        /// </summary>
        public void CloseCommands()
        {
            if (this.primaryCommand != null)
            {
                try
                {
                    this.primaryCommand.Reset();
                }
                catch (Exception)
                {
                }
            }
            if (this.secondaryCommand != null)
            {
                try
                {
                    this.secondaryCommand.Reset();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
