/*
 * Builds queries that refuse to run when a column marked other:requiredinselect has no value in
 * the query's criteria. It also skips criteria whose column value is empty, or that use a reserved
 * OData option under the We.cbd kind. It accepts only comparisons with a column on the left and a
 * non-column on the right.
 */
using System;

using System.Xml.XPath;
using System.Web;
using System.Xml.Serialization;
using System.Data;

namespace App.ConnectionMetadata
{
    class RequiredSelectQueryBuilder : xdH
    {
	#region Public methods

	    //Add validation to avoid the return of millions of rows
	    public override string Ch(QueryResult s)
	    {
		
		// Collects the names of every column marked other:requiredinselect, in the order dmq.y()
		// returns them.
		HeaderList<string> requiredon = new HeaderList<string>();
		foreach (ColumnInfo c in this.dmq.y())
		{
		    if (TextUtil.sy(c.sW("other:requiredinselect"), false)) {
			    requiredon.Add(c.e());
		    }
		}
		
		
		
		foreach (String col in requiredon){

		    // The first required column with no criteria, or with an empty value, stops the query
		    // with a MetadataException that names the column and the table.
		    if (s.Kl() == null || TextUtil.Wv(MetadataHelper.dd(s.Kl(), col))) {
			    throw new MetadataException("500","You must specify a value for {0} column to query the {1} table.",new object[2]{col,s.f()});
		    }
		}

		   //Standard behavior 
		    string ret=base.Ch(s);
		    
		    return ret;

	    }

        public RequiredSelectQueryBuilder()
        {
            // dnd is turned off for every instance.
            this.dnd = false;
        }

        static string[] odataFiltersParams = new string[] {
        "$expand",
        "$filter",
        "$format",
        "$orderby",
        "$skip",
        "$top",
        "$skiptoken",
        "$inlinecount",
        "$select"};

        protected internal override String Es(Comparison x, xdH.Je lcd, xdH.Je briroto)
        {

            // Returns "skipcriteria" when the kind is We.cbd and any name from Aq() is in the
            // reserved list, or when AC() is empty. Everything else is left to the base class.
            if (
                (briroto.AV() == MetadataHelper.We.cbd
                && lcd.Aq().cbA(s => (s!= null && TextUtil.c(s,odataFiltersParams,true)))
                ))
            {
                return "skipcriteria";
            }
            else if (TextUtil.Wv(briroto.AC()))
            {
                return "skipcriteria";
            }
            return base.Es(x,lcd,briroto);
        }


        protected internal override bool lW(String op, Comparison filter)
        {

            // Returns false unless the left side is a column and the right side is not.
            if (!(filter.t() is ColumnRef)
                 ||
                (filter.u() is ColumnRef))
            {
                return false;
            }

            return base.lW(op, filter);
        }

        #endregion





    }

}
