namespace dno150L {
    internal class cuY {
	    /// <summary>
	    /// Copies this node's values onto target and recurses down the N chain. When target has no
	    /// N but this one does, a new node of the same concrete type (cuc, cNc or plain cuY) is
	    /// created first, so the copy continues to the end of the chain.
	    /// </summary>
	    public void p( cuY target ) {
			if ( target.N == null && this.N != null ) {
				if ( this.N is cuc ) { 
					target.N = new cuc();
				}
				else if ( this.N is cNc ) {
					target.N = new cNc();
				}
				else {
					target.N = new cuY();
				}
			}
			if ( target.N != null && this.N != null ) {
				this.N.p( target.N );
			}
			target.L = this.L;
			target.C = this.C;
			target.n = this.n;
			target.e = this.e;
			target.U = this.U;
			target.y = this.y;
			target.Q = this.Q;
			target.d = this.d;
			target.G = this.G;
			target.clm = this.clm;
			target.R = this.R;
			target.O = this.O;
		}
		public cuY N = null;
		public string L = "";
		public string C = "";
		public string n = "";
		public string e = "";
		public string U = "";
		public string y = "";
		public string Q = "";
		public string d = "";
		public string G = "";
		public string clm = "";
		public string R = "";
		public bool O = false;
	}
}
