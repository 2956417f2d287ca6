namespace dorvaTor {
    /// <summary>
    /// Holds public mutable fields: y starts at -1, p at 60 and every string at null. The static H,
    /// s and w are writable ints set to 0, 1 and 2 and shared by all instances.
    /// </summary>
    class UUk {



        public int y = -1;
        public string G = null;
        public string n = null;
        public string L = null;
        public string a = null;
        public string Y = null;
        public string c = null;
        public int p = 60;
        public string J = null;
        public string M = null;
        public string K = null;
        public string b = null;
        public string P = null;
        public string F = null;
        public string biy = null;
        public string D = null;



        public static int H = 0;
        public static int s = 1;
        public static int w = 2;
    }
}
