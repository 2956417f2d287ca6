/*
 * Parses a mode name and a row limit into three read settings, with defaults of limit 100, recent
 * enabled and none mode off.
 */
namespace ApiScript.Translation
{
    internal class ReadConcernOptions
    {
        private int limit = 100;

        private bool recentEnabled = true;

        private bool noneMode = false;

        private ReadConcernOptions()
        {
        }

        internal static ReadConcernOptions Create(string c, int d)
        {
            var options = new ReadConcernOptions();
            // A zero or negative d keeps the limit at 100.
            if (d > 0)
            {
                options.limit = d;
            }
            if (!StringHelper.JJ(c))
            {
                // None sets only noneMode and leaves recentEnabled true. Recent keeps
                // recentEnabled true, and any other non-blank name turns it off.
                if (StringHelper.ke("None", c))
                {
                    options.noneMode = true;
                }
                else if (StringHelper.ke("Recent", c))
                {
                    options.recentEnabled = true;
                }
                else
                {
                    options.recentEnabled = false;
                }
            }
            return options;
        }

        public int GetLimit()
        {
            return this.limit;
        }

        public bool IsRecentEnabled()
        {
            return recentEnabled;
        }

        public bool IsNoneMode()
        {
            return this.noneMode;
        }
    }
}
