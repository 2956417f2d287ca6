/*
 * IM and IA react to a stream of tokens through their base types' callbacks (MJ for values, ME
 * when a container opens, Mq for each token, Mi for the rest), using a stack (Q in IM, F in IA) to
 * track open containers. When "]" or "}" closes a tracked container, they write its name and
 * collected value out. IM chooses names from the maps aim and p, while IA flattens nested names
 * and caps them with a depth limit. A caught exception is stored in ((IP)this).P, and most
 * callbacks return early once it is set. QP sets up a buffer with a "?" placeholder and a backtick
 * identifier format.
 */
namespace fi240Q
{
    using System;
    using System.Security;
    using System.Windows.Forms;
    using System.Web;
    using System.Security.Principal;

    /// <summary>
    /// Unqualified C, j and P are IM's own flags, while ((IW)this).C, ((IW)this).j and ((IP)this).P
    /// reach the like-named members of those types. akf holds the names still expected, and K says
    /// whether mapping is active.
    /// </summary>
    internal class IM : IR
    {
        public override void  MH( OGI<string> a ) {
	        base.MH(a);

	        // When t is false, mapping is switched off and the pending-name set is dropped, so
	        // only a later MK call with aiz set turns it back on.
	        if (!this.t){
	            K = false;

	            if(akf != null){
	               akf.Clear();
	               akf = null;
	            }
	         }
	    }

	      public override void  MK( hdF a ) {
            base.MK(a);

            if (aiz){
                // akf is seeded with every key of aim (with empty values) and serves as the set of
                // names not seen yet. Mi removes names from it and clears K once it is empty.
                akf = new hdF(aim.x());

                htx hashMapEnu = aim.n();
                while (hashMapEnu.HE()){
                    akf.L((string) hashMapEnu.Hd(), "");
                }

                K = true;
            }else{
                K = false;
            }
	    }

	    public override void  MJ( string a ) {
            if (((IP)this).P != null){
                return;
            }

            base.MJ(a);

            try{
                // a is kept only while Q has open entries. Mq pairs it with the next name token
                // and nulls it in its finally block, so MJ must run before the Mq call that uses
                // it.
                if (!this.Q.e()){
                    akg = a;
                }
            }
            catch (Exception e2){
                ((IP)this).P = e2;
            }
	    }

        public override void  ME( string a ) {
            if (((IP)this).P != null){
                return;
            }

            base.ME(a);
            a = A(a);

            string x2 = aix.ToString();
            // The else branch runs only when aje is false, j is non-empty, aji or Y is set and
            // Ke.o(j, x2) holds. It pushes the current name onto Q and raises C, so the matching
            // close in Mq stores the value into ajd.
            if ((aje || ((IW)this).j.Q() <= 0 || (!aji && !Y) || !Ke.o(((IW)this).j, x2))){
                // With the first condition true, the method returns unless f.o() or this.P is true
                // and also aji is false, aix.I() differs from f.B().Length, or IP.x holds for the
                // last index of C.
                if (!(f.o() || this.P) || !(!aji || aix.I() != f.B().Length || IP.x(((IW)this).C, ((IW)this).C.O() - 1))){
                    return;
                }
            }else{
                this.Q.v(x2);
                K = true;
                C = true;
            }

            // When z is true, the mapping helpers push the name even if Q's top already matches,
            // first popping a top that aix.A accepts.
            bool z = r && aix.A(f.B());

            try{
                if(aji || Y){
                    string currTableName = aix.ToString();

                    // The override map p is tried first, for the current name, then for aka, then
                    // (when V is set) for aka extended with the last C index.
                    if (j){
                        MapOverrideTable(currTableName, z);

                        if (y){
                            MapOverrideTable(aka.ToString(), false);

                            if (V){
                                aka.C(((IW)this).C.x(((IW)this).C.O() - 1));
                                MapOverrideTable(aka.ToString(), false);
                                aka.h();
                            }
                        }
                        SetParentPath();
                    }

                    if (K)	{
                        MapTable(currTableName, z);
                        SetParentPath();
                    }
                }
            }
            catch (Exception e2){
                ((IP)this).P = e2;
            }
	    }

	    public override void  Mq( string a ) {

            if (((IP)this).P != null){
                return;
            }

            string tg = A(a);

            try{
                if (!this.Q.e()){
                    if (tg.Equals("]")){
                        this.Q.n();
                        if (this.Q.D()){
                            // C lets the value go to ajd once; after that, closes are written
                            // through f.A with the map value from p when j is set and p has the
                            // key, otherwise from aim.
                            if (C && Ke.o(((IW)this).j, this.Q.s())){
                                ajd = this.Q.x();
                                C = false;
                            }else{
                                if (j && p.ContainsKey(this.Q.s())){
                                    f.A(this.Q.s(), (string) p.y(this.Q.s()), this.Q.x());
                                }else{
                                    f.A(this.Q.s(), (string) aim.y(this.Q.s()), this.Q.x());
                                }
                            }
                            this.Q.u();
                            // ajc is reset only when "]" closes, not when "}" closes.
                            ajc = false;
                        }
					}else if (tg.Equals("}")){
                        this.Q.B();
                        if (this.Q.D()){
                            if (C && Ke.o(((IW)this).j, this.Q.s())){
                                ajd = this.Q.x();
                                C = false;
                            }else{
                                if (j && p.ContainsKey(this.Q.s())){
                                    f.A(this.Q.s(), (string) p.y(this.Q.s()), this.Q.x());
                                }else{
                                    f.A(this.Q.s(), (string) aim.y(this.Q.s()), this.Q.x());
                                }
                            }
                            this.Q.u();
                        }
                    }else if (jF.oI(tg) || !(((IW)this).C.g() == 0 || ((IW)this).C.g() == 1)){
                        if (!this.Q.D()){
                            this.Q.n(tg, akg);
                            G = true;
                        }
                    }
                }
                base.Mq(a);
            }
            catch (Exception e2){
                ((IP)this).P = e2;
            }
            finally{

                // These run even when an exception was caught, so akg and G never carry over to
                // the next token.
                akg = null;
                G = false;

            }
	    }

	    protected internal override void  Mi( string a ) {

            if (G && jF.oI(a)){
                // For an accepted token with e and K set, aiv is written under aka and under R,
                // each with the last C index added, but only when aim knows that name.
                if (e && K){
                    int currTableNameIdx = ((IW)this).C.O() - 1;
                    aka.C(((IW)this).C.x(currTableNameIdx));
                    string currTableName = aka.ToString();
                    aka.h();
                    if (aim.ContainsKey(currTableName)){
                        f.A(currTableName, (string) aim.y(currTableName), aiv);
                    }

                    currTableNameIdx = ((IW)this).C.O() - 1;
                    R.C(((IW)this).C.x(currTableNameIdx));
                    string currTableAlias = R.ToString();
                    R.h();
                    if (aim.ContainsKey(currTableAlias)){
                        f.A(currTableAlias, (string) aim.y(currTableAlias), aiv);
                    }
                }else{

                    // Otherwise base.Mi runs only when p exists and lacks aka's name.
                    if (!(p == null || p.ContainsKey(aka.ToString()))){
                        base.Mi(a);
                    }
                }
            }

            else
            {

            if (K){
                // Each name seen is struck from akf (aix, plus aka and R when l is set). For
                // example, with two pending keys both seen, akf becomes null and K false, so later
                // calls skip this block.
                if (!I && K && akf != null && akf.x() > 0){
                    string currTableName_ = aix.ToString();
                    if (akf.ContainsKey(currTableName_)){
                        akf.Remove(currTableName_);
                    }
                    if (l){
                        string currTableAlias = aka.ToString();
                        if (akf.ContainsKey(currTableAlias)){ akf.Remove(currTableAlias); }
                        string fromTableAlias = R.ToString();
                        if (akf.ContainsKey(fromTableAlias)){ akf.Remove(fromTableAlias); }
                    }
                    if(akf.x() == 0){ akf = null; K = false; }
                }
            }
            base.Mi(a);
            }
	     }
        /// <summary>
        /// Pushes a onto Q when aim maps it. If aim has no mapping, it falls back to the key a +
        /// "/" + IP.O. Clearing akf stops name tracking once a mapped name is pushed, though K
        /// stays set.
        /// </summary>
        private void MapTable( string a, bool b ) {
            if (aim.ContainsKey(a)){
                // A name already heading Q's top (StartsWith) is not pushed again unless b forces
                // it.
                if ((this.Q.e() || !this.Q.s().StartsWith(a)) || b){
                    if (b && !this.Q.e() && aix.A(this.Q.s())){
                        this.Q.u();
                    }
                    this.Q.v(a);
                    akf = null;
                }
            }else if ((b || this.Q.e()) && (Y || IP.x(((IW)this).C, ((IW)this).C.O() - 1)) && aim.ContainsKey(a + "/" + IP.O)){
                a = a + "/" + IP.O;
                if (b && !this.Q.e() && Ke.u(a, this.Q.s())){
                    this.Q.u();
                }
                this.Q.v(a);
                akf = null;
            }

            // With l set, the aliases in aka and R are also pushed when mapped and not already
            // matched by Ke.u against the top.
            if (l){
                string currTableAlias = aka.ToString();
                if (aim.ContainsKey(currTableAlias)){
                    if (this.Q.e() || !Ke.u(this.Q.s(), currTableAlias)){
                        this.Q.v(currTableAlias);
                        akf = null;
                    }
                }

                string fromTableAlias = R.ToString();
                if (aim.ContainsKey(fromTableAlias)){
                    if (this.Q.e() || !Ke.u(this.Q.s(), fromTableAlias)){
                        this.Q.v(fromTableAlias);
                        akf = null;
                    }
                }
            }
        }

        /// <summary>
        /// Passes the entry two places from the end of C to Q: to o() for aji, to m() for Y.
        /// </summary>
        private void  SetParentPath() {
            if (!this.Q.e()) {
                if (aji){
                    this.Q.o(D(((IW)this).C.O() - 2, null));
                }else if (Y){
                    this.Q.m(D(((IW)this).C.O() - 2, null));
                }
            }
        }
        /// <summary>
        /// Works like the first branch of MapTable but on p. It compares with Ke.u instead of
        /// StartsWith and leaves akf alone.
        /// </summary>
        private void  MapOverrideTable( string a, bool b ) {
            if (p.ContainsKey(a)){
                if (this.Q.e() || !Ke.u(this.Q.s(), a)){
                    if (b && !this.Q.e() && aix.A(this.Q.s())){
                        this.Q.u();
                    }
                    this.Q.v(a);
                }
            }
        }
    }
    internal class IA : IW
    {
        public override FMP<string,string> MJ() {
            FMP<string,string> fmp = f.x();
            return fmp;
        }
        public override void  MK( hdF a ) {
           // Every call throws, so this type never receives an element map.
           throw new tW("JsonStreamFlatten", "ElementMap is not available here.  Please use JsonStream, JsonStreamIndexed or JsonStreamAggregates");
	    }
	    public override void  Ma( bool a ) {
            base.Ma(a);
            akh.u(a);
	    }
	    public override void  MJ( string a ) {
            base.MJ(a);
            try{
                // Unlike IM, no P check here. The value goes into Y only while F has entries; Mq
                // reads Y.ToString() and resets it with Y.v(0).
                if (!F.e()){
                    Y.GM(a);
                }
            }
            catch (Exception e2){
                ((IP)this).P = e2;
            }
	    }

	public override void  ME( string a ) {
        if (((IP)this).P != null){
            return;
        }
        base.ME(a);
        a = A(a);
        // The method goes on only when f.o() is true, and not when R and aji hold at exactly depth
        // f.B().Length.
        if (f.o()){
            if (R && aji && aix.I() == f.B().Length){
                return;
            }
        }else{
            return;
        }
        try{
            string currElemName;
            if (!F.e()){
                if (akh.I() > 0){
                    if (aji || base.Y){
                        int j2;
                        // The loop body is empty; it walks back from the second-to-last entry of C
                        // past entries for which IP.x holds.
                        for (j2 = C.O() - 2; IP.x(C, j2); j2--);

                        if (IsWithinDepth(C.x(j2))){
                            if (C.n(j2).Equals("[")){
                                akh.C(C.x(j2));
                            }else{
                                akh.y();
                            }
                            // New entries are pushed only while F holds fewer than two.
                            if (F.j() < 2){
                                if (base.Y && !l){
                                    currElemName = akh.ToString();
                                    F.v(currElemName);
                                    if (e){
                                        r.T(currElemName, "object");
                                    }
                                }else if (aji && HasDepthLimit()){
                                    currElemName = akh.ToString();
                                    F.v(currElemName);
                                    if (e){
                                        r.T(currElemName, "array");
                                    }
                                }
                            }
                        }else{
                            akh.T();
                        }
                    }else{
                        akh.w(a);
                    }
                }
            }else{
                // With F empty, a container is opened only deeper than f.B().Length, labelled
                // "object" for base.Y and "array" for aji.
                if (base.Y && !l){
                    if (aix.I() > f.B().Length){
                        string currTableName = aix.ToString();
                        F.v(currTableName);
                        if (e){
                            r.T(currTableName, "object");
                        }
                    }
                }else if (aji){
                    if (aix.I() > f.B().Length){
                        string currTableName = aix.ToString();
                        F.v(currTableName);
                        if (e){
                            r.T(currTableName, "array");
                        }
                        // Under a depth limit, akh is extended from the parent entry, or started
                        // from the table name when empty.
                        if (HasDepthLimit()){
                            if (akh.I() > 0){
                                akh.w(D(C.O() - 2, null));
                            }else{
                                akh.n(currTableName);
                            }
                        }
                    }
                }
            }

            if (!F.e()){
                if (aji){
                    F.o(D(C.O() - 2, null));
                }else if (base.Y){
                    F.m(D(C.O() - 2, null));
                }
            }
        }
        catch (Exception e2){
            ((IP)this).P = e2;
        }
	    }

	    public override void  Mq( string a ) {
            try{
                string tg = A(a);
                bool b = jF.oI(tg);

                if (!F.e()){
                    if (tg.Equals("]")){
                        F.n();
                        if (F.D()){
                            MR(F.s(), F.x());
                                F.u();
                            ajc = false;
                        }
                    }else if (tg.Equals("}")){
                        F.B();
                        if (F.D()){
                            MR(F.s(), F.x());
                            F.u();
                        }
                    }else if (b || !(C.g() == 0 || C.g() == 1)){
                        // While F holds fewer than two entries, the value aiv is written at once
                        // under akh's name. For an accepted token, the name includes the last C
                        // index, but only within the depth limit.
                        if (F.j() < 2 && akh.I() > 0){
                            if (b){
                                int j2 = C.x(C.O() - 1);
                                if (IsWithinDepth(j2)){
                                    akh.C(j2);
                                    MR(akh.ToString(), aiv);
                                    akh.h();
                                }
                            }else{
                                MR(akh.ToString(), aiv);
                            }
                        }
                        if (!F.D()){
                            F.n(tg, Y.ToString());
                        }
                    }
                }else{
					// With F empty at exactly depth f.B().Length, an accepted token writes aiv
					// under aix's name plus the last C index.
					if (b && aix.I() == f.B().Length){
						int j2 = C.x(C.O() - 1);
						if (IsWithinDepth(j2)){
							aix.C(j2);
							MR(aix.ToString(), aiv);
							aix.h();
						}
					}
				}

				// akh.h() is called for every token that jF.oI rejects.
				if (!b){
					akh.h();
				}
                base.Mq(a);

            }
            catch (Exception e2){
                ((IP)this).P = e2;
            }
			finally{
				Y.v(0);
			}
	    }

	    protected internal override void  Mi( string a ) {

            string currTableName_ = aix.ToString();
    		// The value goes to ajd under the same j/Ke.o test ME uses. It is written directly
    		// only when f.o() holds and no container is open. Base Mi is not called.
    		if (!(aje || j.Q() <= 0 || !Ke.o(j, currTableName_))){
    			ajd = aiv;
    		}

    		if((f.o() && F.e())){
    			f.r(currTableName_, aiv);
    		}
	    }
	    /// <summary>
	    /// All writes from Mq go through here, so a subclass can redirect them.
	    /// </summary>
	    protected internal virtual void  MR( string a, string b ) {
            f.r(a, b);
	    }
	    private bool HasDepthLimit() {
            bool b = (i != 0);
            return b;
        }
        /// <summary>
        /// If i is negative, every index passes. If i is 3, indices 0–2 pass and 3 fails. An i of 0
        /// makes HasDepthLimit false.
        /// </summary>
        private bool IsWithinDepth(int j) {
            bool b = (i < 0 || j < i);
            return b;
       }
    }
    internal class QP : WZ
    {
        public override OYU qf() {
            OYU tMStringBuffer = base.qf();

            tMStringBuffer.o("?");      // _parameterPlaceholder
            tMStringBuffer.C(false);
            tMStringBuffer.L(false);
            // In "`{0}`", {0} stands for the name, so an identifier comes out wrapped in
            // backticks.
            tMStringBuffer.j("`{0}`");  // _identifierQuoteFormat

            OYU tMStringBuffer1 = tMStringBuffer;
            return tMStringBuffer1;
        }

	}
}
