/*
 * Holds three procedure or function classes and an abstract HTTP client base. BSS reads a row
 * value for a column, keyed either through AE.w or by the lower-cased column name. BSr turns
 * table, statecode and statuscode inputs into a state change: it may first run input.Wt with
 * itself as the third argument, and it keeps the Values text that QG sees for the statecode and
 * statuscode rows. It then resolves the codes through BnH and passes the procedure's tZ() result,
 * with the parameters gathered in this.o, to mh. BrB keeps request settings in fields, and each
 * verb method records a verb in I, optionally the URL in N, then calls rE and returns what Vh
 * gives.
 */
using System;
using EvdeFen.TDSServices;
using melmetro;
using System.IO;

namespace ralriRen
{
    /// <summary>
    /// The row lookup depends only on useAlias: C ignores arguments and values, NE always returns
    /// true and Nj reports useAlias.
    /// </summary>
    sealed class BSS : Pn
    {
        /// <summary>
        /// Fixed at construction; it picks the row key in C and is what Nj returns.
        /// </summary>
        private bool useAlias;
        public BSS ( string name, string returnType, int minArgs, int maxArgs, bool useAlias ) : base( name, returnType, minArgs, maxArgs )
        {
            this.useAlias = useAlias;
            return;
        }
        /// <summary>
        /// For a column whose A is "Amount" and useAlias false, the row is read under "amount";
        /// with useAlias true the key is whatever AE.w(column) returns instead.
        /// </summary>
        public override string C ( BTA row, Si column, string[] arguments, string[] values )
        {
            string result;
            if ( this.useAlias )
            {
                string key = AE.w( column );
                result = row.tY( key );
            }
            else
            {
                result = row.tY( column.A.ToLower( ) );
            }
            return result;
        }
        public override bool NE( )
        {
            var result = true;
            return result;
        }
        public override bool Nj( )
        {
            var result = this.useAlias;
            return result;
        }
    }
    //SetStateProcedure类
    class BSr : BnH, wT, An
    {
        /// <summary>
        /// Values text for the statecode and statuscode rows, filled by QG; both stay empty strings
        /// if QG has not run before Qh resolves the codes, and each later matching row replaces the
        /// earlier text.
        /// </summary>
        private string stateValues = "";
        private string statusValues = "";

        /// <summary>
        /// Order matters: s, Bnn.M and q run before any input is read, the optional Wt call (which
        /// receives this) comes before the resolution step that reads stateValues and statusValues,
        /// and the state is resolved before the status because the status step takes resolvedState.
        /// </summary>
        public void Qh( BuM input )
        {
            this.s( input );
            var procedure = Bnn.M( this.clz );
            this.q( procedure );
            var stateCode = "";
            var statusCode = "";
            var table = input.bQ( "table" );
            stateCode = input.bQ( "statecode" );
            statusCode = input.bQ( "statuscode" );
            // Both codes are required; if BYn.kj holds for either one, a SetStateException is
            // thrown before any lookup runs or any parameter is set.
            if ( BYn.kj( stateCode ) || BYn.kj( statusCode ) )
            {
                throw Bni.i( "SetStateException", "Both the StateCode and StatusCode are required to update the object's state.", new object[ 0 ] );
            }
            // The lookup runs when this.e is set or when either code fails BYn.ka; the table name
            // is stored in o under query:table before the Wt call.
            if ( this.e || !BYn.ka( stateCode ) || !BYn.ka( statusCode ) )
            {
                this.o.NV( "query:table", table );
                ( ( Bul )input ).Wt( new wV( ), this.o, this );
            }
            // Starts as the given stateCode and is what the status step later receives as its last
            // argument.
            var resolvedState = stateCode;
            // With this.e set, the sent and resolved values can differ: a stateCode passing BYn.ka
            // stays as resolvedState while the sent stateCode is rewritten by BnH.f, otherwise
            // resolvedState comes from BnH.n and the sent stateCode stays as given. Without
            // this.e, only a stateCode failing BYn.ka is resolved, and that result is used for
            // both.
            if ( this.e )
            {
                if ( BYn.ka( stateCode ) )
                {
                    resolvedState = stateCode;
                    stateCode = BnH.f( "state", stateCode, this.stateValues );
                }
                else
                {
                    resolvedState = BnH.n( "StateCode", "state", stateCode, this.stateValues, null );
                }
            }
            else if ( !BYn.ka( stateCode ) )
            {
                stateCode = BnH.n( "StateCode", "state", stateCode, this.stateValues, null );
                resolvedState = stateCode;
            }
            // A statusCode passing BYn.ka is sent unchanged; otherwise BnH.n resolves it against
            // statusValues with resolvedState as its last argument.
            if ( !BYn.ka( statusCode ) )
            {
                statusCode = BnH.n( "StatusCode", "status", statusCode, this.statusValues, resolvedState );
            }
            // All three parameters are placed on o before mh runs; entityset comes from
            // this.d(table), not from the raw table name.
            this.o.NV( "statecode", stateCode );
            this.o.NV( "statuscode", statusCode );
            this.o.NV( "entityset", this.d( table ) );
            ( ( Bul )input ).mh( procedure.tZ( ), this.o );
            return;
        }
        /// <summary>
        /// Compares internalcolumnname lower-cased, so StateCode and STATECODE both match; rows for
        /// any other column change neither field.
        /// </summary>
        public void QG ( BTA row )
        {
            if ( row.tY( "internalcolumnname" ).ToLower( ).Equals( "statecode" ) )
            {
                this.stateValues = row.tY( "Values" );
            }
            else if ( row.tY( "internalcolumnname" ).ToLower( ).Equals( "statuscode" ) )
            {
                this.statusValues = row.tY( "Values" );
            }
            return;
        }
        /// <summary>
        /// Returns a fixed rsb:info text that marks Table and Id as required, lists StateCode and
        /// StatusCode without a required attribute, and names a Success output.
        /// </summary>
        public string NV( )
        {
            var builder = new BEA( );
            builder.tD( "<rsb:info title='SetState'  description='Set state of entity.'>" );
            builder.tD( "<input name='Table'         desc='The name of the table.' required='true' />" );
            builder.tD( "<input name='Id'            desc='Name of the item being passed in.' required='true' />" );
            builder.tD( "<input name='StateCode'     desc='StateCode.' />" );
            builder.tD( "<input name='StatusCode'    desc='StatusCode.'/>" );
            builder.tD( "<output name='Success'      desc='This field is true if the object was created, false otherwise.'/>" );
            builder.tD( "</rsb:info>" );
            var result = builder.ToString( );
            return result;
        }
    }
    //自定义的关闭存活的http连接
    class BSZ : wT
    {
        public string NV( )
        {
            var result = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
            return result;
        }
        /// <summary>
        /// Passes the connectionid input straight to Bri.M; nothing is returned here.
        /// </summary>
        public void Qh( BuM input )
        {
            Bri.M( input.bQ( "connectionid") );
            return;
        }
    }
}

namespace ralriRen
{
    /// <summary>
    /// HTTP Clent Connector base class.
    /// </summary>
    internal abstract class BrB : Brg
    {
        /// <summary>
        /// Replaced by the url overloads of the verb methods and by Vu; Vj returns it.
        /// </summary>
        protected internal string N = null;
        protected internal BEB v = new BEB();
        protected internal string[] cmj = null;
        protected internal string[] a = null;
        protected internal string[] g = null;
        protected internal string cmk = null;
        protected internal string cml = null;
        protected internal string l = "";
        protected internal string x = "";
        protected internal string J = "";
        protected internal string u = "";
        protected internal string B = null;
        protected internal string y = "false";
        protected internal int n = -1;
        protected internal string T = null;
        protected internal string q = null;
        protected internal string C = null;
        protected internal string W = null;
        protected internal string k = "auto";
        protected internal string H = null;
        protected internal int e = -1;
        protected internal string V = null;
        protected internal string f = null;
        protected internal string P = null;
        protected internal BEB r = new BEB();
        protected internal int i = 60;
        protected internal string E = null;
        /// <summary>
        /// Set through rQ or rN and returned as-is by rG; rp returns it in preference to a query
        /// built from cmr whenever it is non-empty.
        /// </summary>
        protected internal string o = null;
        protected internal string s = null;
        /// <summary>
        /// The verb written by each request method just before rE runs, for example "get", "post"
        /// or "upload".
        /// </summary>
        protected internal string I = null;
        protected internal string m = null;
        protected internal byte[] cmm = null;
        protected internal bool cmn = true;
        protected internal BEB w = new BEB();
        protected internal BEB cmo = new BEB();
        protected internal byte[] cmp = new byte[0];
        protected internal byte[] cmq = new byte[0];
        /// <summary>
        /// Name/value pairs added through Np; rp turns them into a query string through c when o is
        /// empty.
        /// </summary>
        protected internal BEB cmr = new BEB();
        protected internal string D = null;
        protected internal byte[] O = null;

        /// <summary>
        /// Defaults to 1.1, and only Vr changes it, always to either 1.0 or 1.1.
        /// </summary>
        protected internal string R = "1.1";
        protected internal string z = "URL";
        protected internal string aN = null;
        protected internal bool Q = true;
        protected internal string aa = "utf-8";
        protected internal string ag = null;
        protected internal string al = "";
        protected internal string ax = "";
        protected internal string aJ = null;
        protected internal Hl j = null;
        protected internal string au = null;
        protected internal int cms = 1;
        protected internal string aB = null;
        protected internal string ay = null;
        protected internal bool U = false;

        /// <summary>
        /// Writes name=value for every key of parameters, each value cast to string and passed
        /// through BYn.kC, with an &amp; in front of a pair whenever query.g() is above zero. For
        /// keys a and b with values 1 and 2, the result is a= followed by BYn.kC("1"), then &amp;b=
        /// followed by BYn.kC("2").
        /// </summary>
        protected internal string c(BEB parameters)
        {
            var query = new BEA( );
            var keys = parameters.g( );
            while ( keys.tQ( ) )
            {
                var key = ( string )keys.tN( );
                if ( query.g( ) > 0 )
                {
                    query.tD( "&" );
                }
                query.tD( key );
                query.tD( "=" );
                query.tD( BYn.kC( ( string )parameters.U( key ) ) );
            }
            var result = query.ToString( );
            return result;
        }
        public void Np(string name, string value)
        {
            this.cmr.q( name, value );
            return;
        }
        public void Vm(Hl handler)
        {
            this.j = handler;
            return;
        }
        public void NC(string name, string value)
        {
            this.v.q( name, value );
            return;
        }
        /// <summary>
        /// The request methods share one pattern: set I (and N in the url overloads), call rE, then
        /// return Vh's string. The verb follows the code, not the name: Vm() and VN(url) set get,
        /// VN() and VQ(url) post, VQ() and VY(url) put, VY() and Vb(url) delete, Vb() and Vt(url)
        /// head, and VV(url) upload.
        /// </summary>
        public string Vm( )
        {
            this.I = "get";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VN( string url )
        {
            // The url overloads replace N, so later calls without a url reuse this value.
            this.N = url;
            this.I = "get";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VN( )
        {
            this.I = "post";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VQ( string url )
        {
            this.N = url;
            this.I = "post";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VQ( )
        {
            this.I = "put";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VY( string url )
        {
            this.N = url;
            this.I = "put";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VY( )
        {
            this.I = "delete";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string Vb( string url )
        {
            this.N = url;
            this.I = "delete";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string Vb( )
        {
            this.I = "head";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string Vt( string url )
        {
            this.N = url;
            this.I = "head";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        public string VV( string url )
        {
            this.N = url;
            this.I = "upload";
            this.rE( );
            var response = this.Vh( );
            return response;
        }
        /// <summary>
        /// Replaces v, r and cmr with new empty BEB objects and sets cmj, a and o to null; N, I, R
        /// and the other settings keep their values for the next request.
        /// </summary>
        public void Vt( )
        {
            this.v = new BEB( );
            this.cmj = null;
            this.a = null;
            this.r = new BEB( );
            this.o = null;
            this.cmr = new BEB( );
            return;
        }
        public BEB Vp( )
        {
            var result = this.w;
            return result;
        }
        public BEB VD( )
        {
            var result = this.cmo;
            return result;
        }
        public string VC( )
        {
            var result = this.al;
            return result;
        }
        public string VF( )
        {
            var result = this.ax;
            return result;
        }
        public string VE( )
        {
            var result = this.R;
            return result;
        }
        /// <summary>
        /// Accepts null (stored as 1.1), "1" or "1.0" (stored as 1.0) and "1.1"; any other text,
        /// such as "2", throws BYA and leaves R unchanged.
        /// </summary>
        public void Vr( string version )
        {
            if ( version == null )
            {
                this.R = "1.1";
            }
            else if ( ( version.Equals( "1.0" ) ) || ( version.Equals( "1" ) ) )
            {
                this.R = "1.0";
            }
            else if ( version.Equals( "1.1" ) )
            {
                this.R = "1.1";
            }
            else
            {
                throw new BYA( "Unknown HTTP Protocol version: " + version );
            }
        }
        public string Vj( )
        {
            var result = this.N;
            return result;
        }
        public void Vu( string value )
        {
            this.N = value;
            return;
        }
        public void VO( BEB value )
        {
            this.v = value;
            return;
        }
        public BEB VK( )
        {
            var result = this.v;
            return result;
        }
        public string VX( )
        {
            var result = this.cmk;
            return result;
        }
        public void Vh( string value )
        {
            this.cmk = value;
            return;
        }
        public string VS( )
        {
            var result = this.cml;
            return result;
        }
        public void Va( string value )
        {
            this.cml = value;
            return;
        }
        public string VZ( )
        {
            var result = this.l;
            return result;
        }
        public void VG( string value )
        {
            this.l = value;
            return;
        }
        public string rl( )
        {
            var result = this.B;
            return result;
        }
        public void Vp( string value )
        {
            this.B = value;
            return;
        }
        public void VD( int value )
        {
            this.n = value;
            return;
        }
        public int rW( )
        {
            var result = this.n;
            return result;
        }
        public void VC( string value )
        {
            this.T = value;
            return;
        }
        public string rI( )
        {
            var result = this.T;
            return result;
        }
        public void VF( string value )
        {
            this.q = value;
            return;
        }
        public string rm( )
        {
            var result = this.q;
            return result;
        }
        public void VE( string value )
        {
            this.C = value;
            return;
        }
        public string rN( )
        {
            var result = this.C;
            return result;
        }
        public void Vj( string value )
        {
            this.W = value;
            return;
        }
        public string rQ( )
        {
            var result = this.W;
            return result;
        }
        public void VK( string value )
        {
            this.k = value;
            return;
        }
        public string rY( )
        {
            var result = this.k;
            return result;
        }
        public void VX( string value )
        {
            this.H = value;
            return;
        }
        public string rb( )
        {
            var result = this.H;
            return result;
        }
        public void VS( int value )
        {
            this.e = value;
            return;
        }
        public int rt( )
        {
            var result = this.e;
            return result;
        }
        public void VZ( string value )
        {
            this.V = value;
            return;
        }
        public string rV( )
        {
            var result = this.V;
            return result;
        }
        public void rl( string value )
        {
            this.f = value;
            return;
        }
        public string rr( )
        {
            var result = this.f;
            return result;
        }
        public string ru( )
        {
            var result = this.P;
            return result;
        }
        public void rW( string value )
        {
            this.P = value;
            return;
        }
        public BEB rO( )
        {
            var result = this.r;
            return result;
        }
        public void rI( BEB value )
        {
            this.r = value;
            return;
        }
        /// <summary>
        /// Adds to whichever BEB r currently holds; after rI or Vt replaces r, earlier pairs are no
        /// longer in it.
        /// </summary>
        public void NF( string name, string value )
        {
            this.r.q( name, value );
            return;
        }
        public int rh( )
        {
            var result = this.i;
            return result;
        }
        public void rm( int value )
        {
            this.i = value;
            return;
        }
        public string ra( )
        {
            var result = this.E;
            return result;
        }
        public string rG( )
        {
            var result = this.o;
            return result;
        }
        public void rN( string value )
        {
            this.rQ( value );
            return;
        }
        /// <summary>
        /// o wins when it is non-null and not empty, and also when cmr.q() is zero or less; only an
        /// empty or null o together with cmr.q() above zero leads to a query built by c. With o
        /// null and Np having added name=x, the result is c's output for that one pair.
        /// </summary>
        public string rp( )
        {
            string result;
            if ( ( this.o != null && !this.o.Equals( "" ) ) || ( this.cmr.q( ) <= 0 ) )
            {
                result = this.o;
            }
            else
            {
                result = this.c( this.cmr );
            }
            return result;
        }
        public void rQ( string value )
        {
            if ( !BYn.kj( value ) )
            {
                if ( value.StartsWith( "file://" ) )
                {
                    this.o = BYn.n( BEM.f( value, "file://".Length ) );
                }
                else
                {
                    this.o = value;
                }
            }
            return;
        }
        public void rY( string value )
        {
            this.s = value;
            return;
        }
        public string rD( )
        {
            var result = this.s;
            return result;
        }
        public bool rC( )
        {
            var result = this.cmn;
            return result;
        }
        public void rb( bool value )
        {
            this.cmn = value;
            return;
        }
        public string rF( )
        {
            var result = this.ag;
            return result;
        }
        public void rt( string value )
        {
            this.ag = value;
            return;
        }
        protected internal abstract void rE( );
        public abstract void ND( string p0, string p1 );
        public abstract string VV( );
        public abstract string Vu( );
        public abstract int Vr( );
        public abstract string VO( );
        public abstract string Vh( );
        public abstract byte[] Va( );
        public abstract Stream VG( );
        protected internal BuM b;
    }
}
