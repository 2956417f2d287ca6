/*
 * Turns a tree of rows tables plus the control-record values held in an inU into one
 * control-record row and a run of data-record rows, then completes either the
 * IDOC_INBOUND_ASYNCHRONOUS call or the IDOC_INBOUND_SINGLE call. The transfer mode chooses
 * between them. V loads the segment definitions into dvl, and rows tables are added under dvn
 * through e(iLi). SQ then checks the input and sends. FillControlRecord writes the control record
 * before AppendSegment walks the tree in pre-order and numbers each segment. ResetState runs from
 * the constructor, SK and Za, and returns the settings that ZQ exposes to their defaults (Encoding
 * excepted) along with the control record.
 */
using System;
using System.Text;
using System.IO;

namespace rys250J
{
    internal class inS : inA
    {
        /// <summary>
        /// Index into dvl read by e() and P(). ResetState sets it to -1, which i(int) rejects, so
        /// P() returns an empty string until the index is valid.
        /// </summary>
        protected internal int dvm;
        /// <summary>
        /// A value of 0 sends through SendAsynchronous and 1 through SendSingle. r(int) accepts
        /// only these two values, and ResetState returns the mode to 0.
        /// </summary>
        private int transferMode;
        /// <summary>
        /// Control-record values read by FillControlRecord and, for MANDT and DOCNUM, by
        /// AppendSegment. SendSingle stores the returned PE_IDOC_NUMBER value here through k.d, and
        /// i() hands out this same instance.
        /// </summary>
        protected internal inU k = new inU();
        /// <summary>
        /// Source of dvl: V replaces dvl with whatever dvk.P returns for the type and extension it
        /// is given.
        /// </summary>
        protected internal iLr dvk = new iLr();
        protected internal int dvq;
        protected internal TextWriter B = null;
        protected internal bool dvr;
        protected internal bool dvs;
        protected internal int t;
        /// <summary>
        /// Segment definitions that d(string) searches by comparing each entry's q() with a name.
        /// i(int) bounds indexes against dvl.q().
        /// </summary>
        protected internal iLQ dvl = new iLQ();
        private iLh auxiliaryState = new iLh();
        /// <summary>
        /// Top of the rows-table tree. The constructor passes "root" to it, e(iLi) adds tables
        /// through es, and h() and h(int) read it through eL and en.
        /// </summary>
        protected internal iLi dvn = new iLi();
        /// <summary>
        /// UseSegmentType setting, default true. While it is set, F(iLi) prefers a table's P() over
        /// its q() for the SEGNAM value.
        /// </summary>
        protected internal bool dvt;
        /// <summary>
        /// Encoding setting. The constructor passes "ASCII" to it, and ZQ reads it with e() and
        /// writes it with O.
        /// </summary>
        protected internal iAt dvo = new iAt();
        protected internal iAj T = new iAj();
        protected internal iAW D = new iAW();
        /// <summary>
        /// SegmentTrimEnd setting, default true. In this class it is read and written only through
        /// ZQ.
        /// </summary>
        protected internal bool n;
        /// <summary>
        /// FixNonUnicodeChar setting, default false. AppendSegment passes it to each table's eV
        /// before the table's data is gathered.
        /// </summary>
        protected internal bool Q;
        /// <summary>
        /// PreserveStartWS setting, default false. In this class it is read and written only
        /// through ZQ.
        /// </summary>
        protected internal bool dvu;
        /// <summary>
        /// When non-null, ResetState calls oQ and then ox on it, and then drops the reference.
        /// </summary>
        protected internal iim dvv = null;

        public inS(object host, object options)
            : base(host, options)
        {
            // dvo and the "root" passed to dvn are set only here and not by ResetState, so an
            // Encoding chosen through ZQ survives later resets.
            dvo.O("ASCII");
            dvn.c("root");
            ResetState();
        }

        /// <summary>
        /// Puts the flags, counters and transfer mode back to their defaults and calls d, b, P, eu
        /// (through X) and T on T, D, k, dvn and auxiliaryState. The constructor, SK and Za each
        /// run it.
        /// </summary>
        private void ResetState()
        {
            dvm = -1;
            transferMode = 0;
            dvr = false;
            dvs = false;
            dvt = true;
            n = true;
            this.Q = false;
            dvu = false;
            dvq = 0;
            t = 0;
            T.d();
            D.b();
            k.P();
            X();
            this.auxiliaryState.T();
            // An IOException from oQ or ox is rethrown as iLt 841. The finally block nulls dvv
            // either way, so a failed close is not attempted again on the next reset.
            if ( dvv != null )
            {
                try
                {
                    dvv.oQ();
                    dvv.ox();
                }
                catch ( IOException e )
                {
                    throw new iLt( 841,
                        "Error when closing output stream: " + e.Message );
                }
                finally
                {
                    dvv = null;
                }
            }
        }

        public virtual void ZC( byte[] data )
        {

        }

        /// <summary>
        /// Same as Za(true), so this also resets the instance before the base call runs.
        /// </summary>
        public override int SK()
        {
            int result;
            result = Za( true );
            return result;
        }

        /// <summary>
        /// ResetState runs before the base Za. As a result, every setting changed through ZQ other
        /// than Encoding returns to its default on each call, and so do the control-record values
        /// in k.
        /// </summary>
        public override int Za( bool option )
        {
            ResetState();
            return base.Za( option );
        }

        /// <summary>
        /// Returns the live control record, not a copy. Values set on it are the ones
        /// FillControlRecord sends, and after SendSingle it holds the returned document number.
        /// </summary>
        public inU i()
        {
            return k;
        }

        /// <summary>
        /// For example, r(1) makes SQ use SendSingle. r(2) throws iLt 843 and leaves the current
        /// mode unchanged.
        /// </summary>
        public int r( int mode )
        {
            if ( mode != 0 && mode != 1 )
            {
                throw new iLt( 843, "Invalid transfer mode." );
            }
            transferMode = mode;
            return 0;
        }

        /// <summary>
        /// True only for 0 &lt;= nTableIndex &lt; dvl.q(). FindTableByName relies on this to turn
        /// the -1 from d into null.
        /// </summary>
        protected internal bool i( int nTableIndex )
        {
            if ( nTableIndex < 0 || nTableIndex >= dvl.q() )
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// No range check happens here, so callers check dvm first, as P() does with i(dvm).
        /// </summary>
        protected internal iLi e()
        {
            iLi oColumnsTable = dvl.F( dvm );
            return oColumnsTable;
        }

        protected internal int h()
        {
            int count = dvn.eL();
            return count;
        }

        protected internal void e( iLi oNewRowsTable )
        {
            dvn.es( oNewRowsTable );
        }

        protected internal void X()
        {
            dvn.eu();
        }

        /// <summary>
        /// Returns null for any index outside 0 to h()-1 instead of passing it to en.
        /// </summary>
        protected internal iLi h( int nIndex )
        {
            if ( nIndex < 0 || nIndex >= h() )
            {
                return null;
            }
            else
            {
                return dvn.en( nIndex );
            }
        }

        /// <summary>
        /// Searches the subtree of each top-level table in dvn, in index order, with FindRowsTable.
        /// Returns the first match, or null when no table anywhere in the tree matches.
        /// </summary>
        protected internal iLi X( string zName )
        {
            iLi oNewRowsTable = null;

            for ( int i = 0; i < dvn.eL(); i++ )
            {
                iLi rowsTable = dvn.en( i );
                oNewRowsTable = FindRowsTable( zName, rowsTable );
                if ( oNewRowsTable != null )
                    return oNewRowsTable;
            }

            return null;
        }

        /// <summary>
        /// Depth-first and pre-order: a table's own F() is compared with zName (a match is l == 0)
        /// before its children, and children are visited in index order. When names repeat, the
        /// match found first in this order wins.
        /// </summary>
        private iLi FindRowsTable( String zName, iLi table )
        {
            if ( this.l( zName, table.F() ) == 0 )
            {
                return table;
            }

            for ( int i = 0; i < table.eL(); i++ )
            {
                iLi rowsTable = table.en( i );
                iLi oNewRowsTable = FindRowsTable( zName, rowsTable );
                if ( oNewRowsTable != null )
                    return oNewRowsTable;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty string instead of calling e() when dvm is out of range, for example
        /// after ResetState has set it to -1.
        /// </summary>
        public string P()
        {
            string result;
            if ( i( dvm ) )
            {
                iLi oColumnsTable = this.e();
                result = oColumnsTable.P();
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Passes the type, the extension, "3" and four spaces under the PI_ names between
        /// N("IDOCTYPE_READ_COMPLETE")/G() and N(), then replaces dvl with the result of dvk.P. d,
        /// i(int) and P(string) therefore see only the definitions for the most recent type given
        /// here.
        /// </summary>
        public void V( string zIDocType, string zIDocCimtyp )
        {
            N( "IDOCTYPE_READ_COMPLETE" );
            G();
            P( "PI_IDOCTYP", zIDocType );
            P( "PI_CIMTYP", zIDocCimtyp );
            P( "PI_VERSION", "3" );
            P( "PI_RELEASE", "    " );
            N();
            dvl = dvk.P( zIDocType, zIDocCimtyp, this );
        }

        /// <summary>
        /// The empty-tree check runs first, so an empty dvn is reported as iLt 847 even when the
        /// mode check below would also fail.
        /// </summary>
        public virtual void SQ()
        {
            if ( h() == 0 )
            {
                throw new iLt( 847, "Data record is empty." );
            }
            // While q() is true, only mode 1 is allowed, and mode 0 throws before any row is
            // filled.
            if ( q() && transferMode == 0 )
            {
                throw new iLt( 847,
                "TransferMode must be set to Sync when using SOAP." );
            }
            if ( transferMode == 0 )
            {
                SendAsynchronous();
            }
            else
            {
                SendSingle();
            }
        }

        /// <summary>
        /// Fills the IDOC_CONTROL_REC_40 parameter and the IDOC_DATA_REC_40 rows between
        /// N("IDOC_INBOUND_ASYNCHRONOUS") and N(). It passes 1 to G where SendSingle passes 0, and
        /// reads nothing back afterwards.
        /// </summary>
        private void SendAsynchronous()
        {
            G( 1 );
            N( "IDOC_INBOUND_ASYNCHRONOUS" );
            G();
            // Stops at the first parameter index whose y() compares equal to the name under l. If
            // the last index tried still differs, the check after the loop throws.
            for ( int d = 0; d < ( (inL) this ).X(); d++ )
            {
                base.i( d );
                if ( l( y(), "IDOC_CONTROL_REC_40" ) == 0 )
                {
                    break;
                }
            }
            if ( l( y(), "IDOC_CONTROL_REC_40" ) != 0 )
            {
                throw new iLt( 847,
                "Table parameter IDOC_CONTROL_REC_40 not found." );
            }
            // Runs while IDOC_CONTROL_REC_40 is the selected parameter, which is why it comes
            // before the loop that selects the data-record table.
            FillControlRecord();
            int nCount = h();
            if ( nCount > 0 )
            {
                for ( int d = 0; d < ( (inL) this ).X(); d++ )
                {
                    base.i( d );
                    if ( l( y(), "IDOC_DATA_REC_40" ) == 0 )
                    {
                        break;
                    }
                }
                if ( l( y(), "IDOC_DATA_REC_40" ) != 0 )
                {
                    throw new iLt( 847,
                    "Table parameter IDOC_DATA_REC_40 not found." );
                }
                // Each top-level table starts a subtree with parent segment number 0 and hierarchy
                // level 1, and AppendSegment descends into its children.
                for ( int d = 0; d < h(); d++ )
                {
                    iLi oNewRowsTable = h( d );
                    AppendSegment( oNewRowsTable, 0, 1 );
                }
            }
            N();
        }

        /// <summary>
        /// Same flow as SendAsynchronous, but with the IDOC_INBOUND_SINGLE names and PI_DO_COMMIT
        /// set to "X". After N() it reads the returned parameters from L.
        /// </summary>
        private void SendSingle()
        {
            G( 0 );
            N( "IDOC_INBOUND_SINGLE" );
            G();
            P( "PI_DO_COMMIT", "X" );
            for ( int d = 0; d < ( (inL) this ).X(); d++ )
            {
                base.i( d );
                if ( l( y(), "PI_IDOC_CONTROL_REC_40" ) == 0 )
                {
                    break;
                }
            }
            if ( l( y(), "PI_IDOC_CONTROL_REC_40" ) != 0 )
            {
                throw new iLt( 847,
                "Structure parameter PI_IDOC_CONTROL_REC_40 not found." );
            }
            FillControlRecord();
            int nCount = h();
            if ( nCount > 0 )
            {
                for ( int d = 0; d < ( (inL) this ).X(); d++ )
                {
                    base.i( d );
                    if ( l( y(), "PT_IDOC_DATA_RECORDS_40" ) == 0 )
                    {
                        break;
                    }
                }
                if ( l( y(), "PT_IDOC_DATA_RECORDS_40" ) != 0 )
                {
                    throw new iLt( 847,
                    "Table parameter PT_IDOC_DATA_RECORDS_40 not found." );
                }
                for ( int d = 0; d < nCount; d++ )
                {
                    iLi oNewRowsTable = h( d );
                    AppendSegment( oNewRowsTable, 0, 1 );
                }
            }
            N();

            // Scans every entry of L. PE_IDOC_NUMBER is copied into k's document number, and
            // PE_ERROR_PRIOR_TO_APPLICATION equal to "X" marks failure. The number is stored even
            // when the send failed, because af runs only after the whole scan.
            Boolean failed = false;
            for ( int d = 0; d < L.T(); d++ )
            {
                iAe param = (iAe) L.d( d );
                if ( l( param.s(), "PE_IDOC_NUMBER" ) == 0 )
                {
                    k.d( param.k() );
                    continue;
                }
                if ( l( param.s(), "PE_ERROR_PRIOR_TO_APPLICATION" ) ==
                    0 &&
                    l( param.k(), "X" ) == 0 )
                {
                    failed = true;
                }
            }
            if ( failed )
            {
                af( 847, "Sync send IDoc failed." );
            }
        }

        /// <summary>
        /// Tries up to four FindTableByName lookups on o.e() and returns the first hit, or null if
        /// none matches. Names for which z gives less than 3 are refused. The lookups are:
        /// segmentName as given; after o.KN(o.c() - 3) when o.c() &gt; 3; a name built from o.P(0,
        /// 1), then "1" when o.Kd(1) is '2' or "2" otherwise, then the text left by o.T(2); and
        /// that built name after o.P(0, o.c() - 3) when its o.c() &gt; 3.
        /// </summary>
        protected internal iLi P( string segmentName )
        {
            if ( z( segmentName ) < 3 )
            {
                return null;
            }
            iLi oNewRowsTable = null;

            iAt o = new iAt();
            iAt oNewStringBuffer = new iAt();
            o.O( segmentName );
            oNewRowsTable = FindTableByName( o.e() );
            if ( oNewRowsTable != null )
            {
                return oNewRowsTable;
            }
            if ( o.c() > 3 )
            {
                o.KN( o.c() - 3 );
                oNewRowsTable = FindTableByName( o.e() );
                if ( oNewRowsTable != null )
                {
                    return oNewRowsTable;
                }
                o.O( segmentName );
            }
            bool secondIsTwo = o.Kd( 1 ) == '2';
            o.P( 0, 1 );
            oNewStringBuffer.O( o.e() );
            oNewStringBuffer.b( secondIsTwo ? "1" : "2" );
            o.O( segmentName );
            o.T( 2 );
            oNewStringBuffer.b( o.e() );
            o.O( oNewStringBuffer.e() );
            oNewRowsTable = FindTableByName( o.e() );
            if ( oNewRowsTable != null )
            {
                return oNewRowsTable;
            }
            if ( o.c() > 3 )
            {
                o.P( 0, o.c() - 3 );
                oNewRowsTable = FindTableByName( o.e() );
                if ( oNewRowsTable != null )
                {
                    return oNewRowsTable;
                }
                o.P( 0, o.c() - 1 );
            }
            return oNewRowsTable;
        }

        /// <summary>
        /// Linear search of dvl that compares each definition's q() with name. Returns the first
        /// matching index, or -1 when none matches or dvl is empty.
        /// </summary>
        protected internal int d( string name )
        {
            for ( int i = 0; i < dvl.q(); i++ )
            {
                iLi o = dvl.F( i );
                if ( l( o.q(), name ) == 0 )
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The -1 that d returns for an unknown name fails i(int), so the result is null rather
        /// than an out-of-range dvl.F call.
        /// </summary>
        private iLi FindTableByName( string name )
        {
            int index = this.d( name );
            if ( i( index ) )
            {
                return dvl.F( index );
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes one data-record row for this table, then recurses into its children, so each
        /// parent row precedes its descendants.
        /// </summary>
        private void AppendSegment( iLi oNewRowsTable, int parentSegmentNumber, int hierarchyLevel )
        {
            iAt oNewStringBuffer = new iAt();
            // The row index comes from TI() before F and U run with nCurrRow + 1 and nCurrRow. For
            // TI() = 0, a root is given SEGNUM from 1, PSGNUM from 0 and HLEVEL 1, and its
            // children are passed parent number 1 and level 2.
            int nCurrRow = TI();
            F( nCurrRow + 1 );
            U( nCurrRow );
            // eV receives the FixNonUnicodeChar setting before eL is called with the buffer. The
            // buffer's text is then replaced by iAr.P of itself, and that value is what SDATA
            // receives.
            oNewRowsTable.eV( this.Q );
            oNewRowsTable.eL( oNewStringBuffer );
            oNewStringBuffer.O( iAr.P( oNewStringBuffer.e() ) );

            for ( int d = 0; d < TT().T(); d++ )
            {
                iAt oNewStringBuffer2 = new iAt();
                iLS element =
                    ( (iLS) ( TT().d( d ) ) );
                oNewStringBuffer2.O( element.V() );

                // The first r that accepts an element name decides the element's value. Elements
                // matched by none of the seven names are left untouched.
                if ( oNewStringBuffer2.r( "SEGNAM" ) )
                {
                    SetFieldValue( d, F( oNewRowsTable ) );
                }
                else if ( oNewStringBuffer2.r( "MANDT" ) )
                {
                    SetFieldValue( d, k.IP() );
                }
                else if ( oNewStringBuffer2.r( "DOCNUM" ) )
                {
                    SetFieldValue( d, k.r() );
                }
                else if ( oNewStringBuffer2.r( "SEGNUM" ) )
                {
                    iAt oNewStringBuffer3 = new iAt();
                    oNewStringBuffer3.i( nCurrRow + 1 );
                    SetFieldValue( d, oNewStringBuffer3.e() );
                }
                else if ( oNewStringBuffer2.r( "PSGNUM" ) )
                {
                    iAt oNewStringBuffer3 = new iAt();
                    oNewStringBuffer3.i( parentSegmentNumber );
                    SetFieldValue( d, oNewStringBuffer3.e() );
                }
                else if ( oNewStringBuffer2.r( "HLEVEL" ) )
                {
                    iAt oNewStringBuffer3 = new iAt();
                    oNewStringBuffer3.i( hierarchyLevel );
                    SetFieldValue( d, oNewStringBuffer3.e() );
                }
                else if ( oNewStringBuffer2.r( "SDATA" ) )
                {
                    SetFieldValue( d, oNewStringBuffer.e() );
                }
            }

            // Children are passed this row's nCurrRow + 1 as their parent number and a level one
            // deeper than this one.
            for ( int i = 0; i < oNewRowsTable.eL(); i++ )
            {
                iLi childTable = oNewRowsTable.en( i );
                AppendSegment( childTable, nCurrRow + 1, hierarchyLevel + 1 );
            }
        }

        /// <summary>
        /// Writes control-record row 0, calling F(1) and U(0) first. Each element of TT() whose
        /// name r accepts gets the matching getter of k, and names matched by no branch are left as
        /// they are.
        /// </summary>
        private void FillControlRecord()
        {
            F( 1 );
            U( 0 );
            for ( int d = 0; d < TT().T(); d++ )
            {
                iAt oNewStringBuffer = new iAt();
                iLS element =
                    ( (iLS) ( TT().d( d ) ) );
                oNewStringBuffer.O( element.V() );
                if ( oNewStringBuffer.r( "TABNAM" ) )
                {
                    SetFieldValue( d, k.JM() );
                }
                else if ( oNewStringBuffer.r( "MANDT" ) )
                {
                    SetFieldValue( d, k.IP() );
                }
                else if ( oNewStringBuffer.r( "DOCNUM" ) )
                {
                    SetFieldValue( d, k.r() );
                }
                else if ( oNewStringBuffer.r( "DOCREL" ) )
                {
                    SetFieldValue( d, k.q() );
                }
                else if ( oNewStringBuffer.r( "STATUS" ) )
                {
                    SetFieldValue( d, k.JA() );
                }
                else if ( oNewStringBuffer.r( "DIRECT" ) )
                {
                    SetFieldValue( d, k.M() );
                }
                else if ( oNewStringBuffer.r( "OUTMOD" ) )
                {
                    SetFieldValue( d, k.IG() );
                }
                else if ( oNewStringBuffer.r( "EXPRSS" ) )
                {
                    SetFieldValue( d, k.N() );
                }
                else if ( oNewStringBuffer.r( "TEST" ) )
                {
                    SetFieldValue( d, k.Jr() );
                }
                else if ( oNewStringBuffer.r( "IDOCTYP" ) )
                {
                    SetFieldValue( d, k.l() );
                }
                else if ( oNewStringBuffer.r( "CIMTYP" ) )
                {
                    // k.F() returns inU's extension type field, not a table name.
                    SetFieldValue( d, k.F() );
                }
                else if ( oNewStringBuffer.r( "MESTYP" ) )
                {
                    SetFieldValue( d, k.IA() );
                }
                else if ( oNewStringBuffer.r( "MESCOD" ) )
                {
                    SetFieldValue( d, k.IX() );
                }
                else if ( oNewStringBuffer.r( "MESFCT" ) )
                {
                    SetFieldValue( d, k.IF() );
                }
                else if ( oNewStringBuffer.r( "STD" ) )
                {
                    // The chain stops at the first r that accepts a name, so STD is tested before
                    // STDVRS and STDMES.
                    SetFieldValue( d, k.JG() );
                }
                else if ( oNewStringBuffer.r( "STDVRS" ) )
                {
                    SetFieldValue( d, k.Jw() );
                }
                else if ( oNewStringBuffer.r( "STDMES" ) )
                {
                    SetFieldValue( d, k.Ju() );
                }
                else if ( oNewStringBuffer.r( "SNDPOR" ) )
                {
                    SetFieldValue( d, k.JD() );
                }
                else if ( oNewStringBuffer.r( "SNDPRT" ) )
                {
                    SetFieldValue( d, k.Jt() );
                }
                else if ( oNewStringBuffer.r( "SNDPRN" ) )
                {
                    SetFieldValue( d, k.JS() );
                }
                else if ( oNewStringBuffer.r( "SNDPFC" ) )
                {
                    SetFieldValue( d, k.JF() );
                }
                else if ( oNewStringBuffer.r( "SNDSAD" ) )
                {
                    SetFieldValue( d, k.JH() );
                }
                else if ( oNewStringBuffer.r( "SNDLAD" ) )
                {
                    SetFieldValue( d, k.JX() );
                }
                else if ( oNewStringBuffer.r( "RCVPOR" ) )
                {
                    SetFieldValue( d, k.Iq() );
                }
                else if ( oNewStringBuffer.r( "RCVPRT" ) )
                {
                    SetFieldValue( d, k.Il() );
                }
                else if ( oNewStringBuffer.r( "RCVPRN" ) )
                {
                    SetFieldValue( d, k.Ir() );
                }
                else if ( oNewStringBuffer.r( "RCVPFC" ) )
                {
                    SetFieldValue( d, k.IN() );
                }
                else if ( oNewStringBuffer.r( "RCVSAD" ) )
                {
                    SetFieldValue( d, k.JC() );
                }
                else if ( oNewStringBuffer.r( "RCVLAD" ) )
                {
                    SetFieldValue( d, k.IM() );
                }
                else if ( oNewStringBuffer.r( "CREDAT" ) )
                {
                    SetFieldValue( d, k.A() );
                }
                else if ( oNewStringBuffer.r( "CRETIM" ) )
                {
                    SetFieldValue( d, k.G() );
                }
                else if ( oNewStringBuffer.r( "REFINT" ) )
                {
                    SetFieldValue( d, k.JJ() );
                }
                else if ( oNewStringBuffer.r( "REFGRP" ) )
                {
                    SetFieldValue( d, k.JI() );
                }
                else if ( oNewStringBuffer.r( "REFMES" ) )
                {
                    SetFieldValue( d, k.JE() );
                }
                else if ( oNewStringBuffer.r( "ARCKEY" ) )
                {
                    SetFieldValue( d, k.X() );
                }
                else if ( oNewStringBuffer.r( "SERIAL" ) )
                {
                    SetFieldValue( d, k.JP() );
                }
            }
        }

        /// <summary>
        /// Always calls h on the element at nIndex. The second call, i, happens only when base.h()
        /// is true.
        /// </summary>
        private void SetFieldValue( int nIndex, String zValue )
        {
            iLS oDataElement = (iLS)(TT().d( nIndex ));
            oDataElement.h( zValue );
            if ( base.h() )
            {
                oDataElement.i( zValue );
            }
        }

        /// <summary>
        /// With dvt true and z(oTable.P()) &gt; 0, the P() value is used. Otherwise the q() value
        /// is used; for example, with dvt false, q() is chosen even when P() has text.
        /// </summary>
        protected internal string F( iLi oTable )
        {
            if ( dvt &&
                z( oTable.P() ) > 0 )
            {
                return oTable.P();
            }
            else
            {
                return oTable.q();
            }
        }

        /// <summary>
        /// When oNewMatcher.N() is true, the current value is returned as text, with bools as
        /// "True" or "False". Otherwise the value is stored from X() or q() and an empty string is
        /// returned. SegmentType can only be read, and any other name goes to base.ZQ.
        /// </summary>
        protected internal override string ZQ( iLV oNewMatcher )
        {
            if ( oNewMatcher.l( "Encoding" ) )
            {
                if ( oNewMatcher.N() )
                {
                    return dvo.e();
                }
                dvo.O( oNewMatcher.X() );
            }
            else if ( oNewMatcher.l( "SegmentType" ) )
            {
                if ( oNewMatcher.N())
                {
                    return P();
                }
            }
            else if ( oNewMatcher.l( "UseSegmentType" ) )
            {
                if ( oNewMatcher.N() )
                {
                    return dvt + "";
                }
                dvt = oNewMatcher.q();
            }
            else if ( oNewMatcher.l( "SegmentTrimEnd" ) )
            {
                if ( oNewMatcher.N() )
                {
                    return n + "";
                }
                n = oNewMatcher.q();
            }
            else if ( oNewMatcher.l( "FixNonUnicodeChar" ) )
            {
                if ( oNewMatcher.N() )
                {
                    return this.Q + "";
                }
                this.Q = oNewMatcher.q();
            }
            else if ( oNewMatcher.l( "PreserveStartWS" ) )
            {
                if ( oNewMatcher.N() )
                {
                    return dvu + "";
                }
                dvu = oNewMatcher.q();
            }
            else
            {
                return base.ZQ( oNewMatcher );
            }
            return "";
        }
    }
}
