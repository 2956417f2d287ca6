namespace fi240Q
{
	internal class COe 
	{
        public string o;
        public string C;//dbhost
        public int I;//dbport
        public string K;
        public string R;
        public string x;
        public int t;
        public bool dqx;
        public bool dqy;
        public string L;
        public string U;
        public string dqz;//AuthMech
		public int drc;
		public int n;
		public bool W;
		public string drf;
		public tj drg;
		public string F;
		public string G;
		public bool dri;
		public bool M;
		public int dro;
		public int y;
		public bool q;
        public bool drq;
        public string D;
		public string P;
		public string S;
        public string drs;
        public string e;
        public string B;
        public string drt;
        public string A;
        public string J;
        public string drx;
        /// <summary>
        /// Defaults give a plain connection on localhost port 10000 with AuthMech "PLAIN". Fields
        /// not set here keep the .NET default of null, 0 or false.
        /// </summary>
        public COe()
		{
			o = "BINARY";
			C = "localhost";
			I = 10000;
			K = null;
			R = null;
			x = "cliservice";
			t = 0;
			L = null;
			U = null;
			dqz = "PLAIN";
			dqx = false;
            drq = false;
			dqy = false;

			// An empty string rather than null, so code reading drf before it is set sees "".
			drf = "";
			dri = true;
			M = true;
		}
	}
}
