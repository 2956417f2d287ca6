/*
 * Translates queries for the gateway and installs a RequiredSelectQueryBuilder, both at setup and
 * before each query. Before a filter node is handled, tryIfNeed walks it. When an IN-list or Qfg
 * comparison on a column marked other:requiredinselect is found, the node is passed to t. On the
 * way, the walk switches the current table metadata whenever a column names a different table.
 * Order-by is refused for columns whose metadata lacks other:supportsorderby, and for certain
 * direction cases.
 */
using System;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace App.ConnectionMetadata {
	class ODataQueryTranslator:xdc{

        /// <summary>
        /// Starts as the table of the query given to Rn. tryIfNeed replaces it, and reloads dnm,
        /// when a column refers to another table.
        /// </summary>
        private String currentTableName;

	#region Protected Methods

        protected internal override void TU()
        {
            this.dnp = new RequiredSelectQueryBuilder();
            base.TU();
        }

		protected internal override QQz Rn(QueryResult s)
        {

            this.currentTableName = s.f();

            // A new builder for every query, so nothing from the previous query carries over.
            this.dnp = new RequiredSelectQueryBuilder();

            QQz enumerator = base.Rn(s);
            
            return enumerator;


        }

		protected internal override bool RC(Argument iNode){

            // Calls r and then always reports false.
            r(iNode);

            bool tree = false;

            return tree;
        }

        protected internal override bool RD(Argument iNode)
        {
            // Same as RC: calls r, then always returns false.
            r(iNode);

            bool tree = false;

            return tree;
        }

		protected internal override bool Rb(Argument iNode)
		{
            try
            {
                // Must run before base.Rb so that required-in-select comparisons are already
                // marked. A MetadataException here returns false and skips base.Rb.
                tryIfNeed(iNode);
            }
            catch(MetadataException)
            {
                return false;
            }

          
            bool tree = base.Rb(iNode);

            return tree;

        }


        protected internal override bool RF(ColumnSpec iNode)
        {



            // Order-by is refused while i is false.
            if (this.i == false)
                return false;


            // Refused in two direction cases: v() is 0 with N() false, or v() is cbr with N()
            // true.
            if(iNode.e() && ((((int)iNode.v() == 0) && !iNode.N()) || ((iNode.v() == SortDirection.cbr) && (iNode.N() == true))))
            {
                return false;
            }

     		if (iNode.m() is ColumnRef) {
			    ColumnRef c = (ColumnRef) iNode.m();
			    string u = c.y();
                
		    try 
			{
			    ColumnInfo m = MetadataHelper.e(u,this.dnm);
			    // Refused when the column has no metadata or its other:supportsorderby value does
			    // not evaluate to true.
			    if (m == null || TextUtil.sy(m.sW("other:supportsorderby"),true) == false) 
			    {
				    return false;
			    }
		    }
		    catch (MetadataException) 
		    {
				return false;
		    }
    	
	    }
			

			return base.RF(iNode);
		}
	#endregion Protected Methods



        #region private

    
        /// <summary>
        /// Walks logical nodes on both sides and Qfi nodes through their single operand.
        /// Comparisons are handled when they use operator u with an InListNode on the right, or are
        /// a Qfg, and have a column on the left. In that case the column's table becomes current if
        /// it differs, and the node is passed to t when the column is marked
        /// other:requiredinselect. Any other node type is ignored.
        /// </summary>
        void tryIfNeed(Argument iNode)
        {
            if (iNode is LogicalNode)
            {
                LogicalNode c = (LogicalNode)iNode;

                this.tryIfNeed(c.y());
                this.tryIfNeed(c.v());
                return;
            }
            else if (iNode is Qfi)
            {
                Qfi vv = (Qfi)iNode;
                this.tryIfNeed(vv.I());
                return;
            }
            else if (iNode is Comparison)
            {

                Comparison vnn = (Comparison)iNode;

                bool vnb = (vnn.k() == ComparisonOperator.u && (vnn.u() is InListNode)) || (iNode is Qfg);

                if (vnb && (vnn.t() is ColumnRef))
                {
                    ColumnRef series = (ColumnRef)vnn.t();
                    if ((vnn.t() as ColumnRef).m() != null && TextUtil.sU((vnn.t() as ColumnRef).m(), this.currentTableName) == false)
                    {
                        this.currentTableName = (vnn.t() as ColumnRef).m();
                        this.dnm = MetadataHelper.o(this.bnz, this.currentTableName);

                    }

                    ColumnInfo v = this.dnm.Ap(series.y());
                    if (TextUtil.sy(v.sW("other:requiredinselect"), false) == true)
                    {
                        this.t(iNode, new wfy(wfy.bL.cby, -1));
                    }

                }
                return;
            }

        }


        #endregion


    

	}

}
