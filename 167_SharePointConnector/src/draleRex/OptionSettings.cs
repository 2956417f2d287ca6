/*
 * Copies selected options out of an OptionSet once, at construction, into public fields, so later
 * With calls on that set do not show here. Active, Label and Extra start at true, "" and null
 * whatever the options hold.
 */
namespace draleRex {

    internal sealed class OptionSettings
    {
        public bool FlagA;
        public bool FlagB;
        public string[] ListA;
        public string[] ListB;
        public bool FlagC;
        public bool FlagD;
        public string Text;
        public bool FlagE;
        public bool Active;
        public string Label;
        public string Extra;
        public bool FlagF;

        public OptionSettings(OptionSet options)
        {
            this.FlagA = options.GetBool(RFi.e, false);
            this.FlagB = options.GetBool(RFi.S, false);
            this.ListA = options.GetStrings(RFi.t, new string[0]);
            // The one-argument GetStrings also defaults to a new empty array, and a stored null
            // fails the string[] test, so ListB, like ListA, starts non-null.
            this.ListB = options.GetStrings(RFi.x);
            this.FlagC = options.GetBool(RFi.N, false);
            this.FlagD = options.GetBool(RFi.W, false);
            // GetString with one argument defaults to "", so Text starts non-null too.
            this.Text = options.GetString(RFi.q);
            this.FlagE = options.GetBool(RFi.ba, false);
            this.FlagF = options.GetBool(RFi.X, false);
            this.Active = true;
            this.Label = "";
            this.Extra = null;
        }

        public bool GetFlagA()
        {
            return this.FlagA;
        }

        public string[] GetListB()
        {
            return this.ListB;
        }

        public bool GetFlagD()
        {
            return this.FlagD;
        }

        public string GetText()
        {
            return this.Text;
        }

        public bool GetFlagE()
        {
            return this.FlagE;
        }

    }

}
