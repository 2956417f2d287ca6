/*
 * Holds a parsed find command: the tokens before it, up to two argument texts and a flag. The
 * first constructor splits s1 with uIu.i at commas outside braces. It takes the first piece as L()
 * and the second as R(); a missing piece stays "{}" and any extra pieces are dropped.
 */
using dgp200P;

namespace dgp200P
{
    internal sealed class uIh : uIS
    {
        private string json_arg0;
        private string json_arg1;
        private bool jsonaccess;

        public uIh(lST<string> tokens, string s1, bool useq2j) : base(tokens)
        {
            this.json_arg0 = "{}";
            this.json_arg1 = "{}";
            this.jsonaccess = useq2j;
            string[] jsons = uIu.i(s1);
            bool check;
            check = null != jsons;
            if (check)
            {
                // For example, "{a:1},{b:1}" gives "{a:1}" and "{b:1}", while "{a:1}" alone leaves
                // R() as "{}".
                check = 1 < jsons.Length;
                if (check)
                {
                    this.json_arg0 = jsons[0];
                    this.json_arg1 = jsons[1];
                }
                else
                {
                    check = 0 < jsons.Length;
                    if (check)
                    {
                        this.json_arg0 = jsons[0];
                    }
                }
            }
        }

        /// <summary>
        /// This constructor takes both texts as given and leaves jsonaccess false.
        /// </summary>
        public uIh(lST<string> tokens, string j0, string j1) : base(tokens)
        {
            this.json_arg0 = j0;
            this.json_arg1 = j1;
        }

        public string L()
        {
            string json_arg0 = this.json_arg0;
            return json_arg0;
        }

        public string R()
        {
            string json_arg = this.json_arg1;
            return json_arg;
        }

        public bool k()
        {
            bool jsonaccess = this.jsonaccess;
            return jsonaccess;
        }
    }
}
