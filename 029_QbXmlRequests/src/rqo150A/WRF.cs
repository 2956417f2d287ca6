/*
 * Updates one existing record: LO requires an id, fills the request in X according to the object
 * type in dby, passes it to the command's BY call under a name built from dbx, then finishes with
 * a method picked by the same object type. LA adds values to j, which LO empties first, and Am
 * returns the operation's description text.
 */
using System;
namespace rqo150A
{
    /// <summary>
    /// Update an entity in the source system
    /// </summary>
    internal class WRF: WWj, lWR, lhk
    {
        /// <summary>
        /// Perform the actual API/object call
        /// </summary>
        /// <param name="cmd">AnEntityCommand object which contains information about the input and output of the call</param>
        public void LO(lty cmd)
        {
           
            // Stops the call when lGD.BI flags the id input, before any request setup runs.
            if (lGD.BI(cmd.YC("id")))
            {
                throw new lGW("The Id must be specified to perform an update.");
            }
            this.T(cmd);
            WWm.G(cmd, this.X);
            string createType = "";
            // Known types append dbx, so a KnownList whose dbx is Item gives qbUpdateItem; List,
            // Transaction and OtherCollection share plain qbUpdate.
            if (this.dby.Equals("KnownList") || this.dby.Equals("KnownTransaction"))
            {
                createType = "qbUpdate" + dbx;
                this.X.HS("id", cmd.YC("id"));
            }
            else if (this.dby.Equals("List") || this.dby.Equals("Transaction") || this.dby.Equals("OtherCollection"))
            {
                if (this.dby.Equals("OtherCollection"))
                {
                    this.x(cmd.YC("id"));
                }
                createType = "qbUpdate";
                this.D(cmd, (lWR)this);
            }
            else if (this.dby.Equals("LineItem"))
            {
                createType = "qbUpdate" + this.dbx;
                this.x(cmd.YC("id"));
                this.h(cmd, "UPDATE");
            }
            // createType is still empty only when dby matched no branch above, so any other object
            // type ends here.
            if (lGD.BI(createType))
            {
                throw new lGW("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");
            }
            this.N = this.K.Yt();
            // A '*' anywhere in pseudocolumns passes N and K to WWm.D.
            if (!lGD.BI(cmd.YC("pseudocolumns")) && cmd.YC("pseudocolumns").IndexOf('*') != -1)
            {
                WWm.D(this.N, this.K);
            }
            this.D((lWR)this);
            lkN ls = (lkN)cmd.Yz("language.service");
            lUl ss = ls.YY("_connection");
            string mainQuote = ss.SA(WWm.L);
            // Custom fields take the connection's quoted form of WWm.L, while contact info uses
            // the literal XML.
            this.y(this.X, cmd, "customfields", "CustomField", "customfield_name", "customfield_value", mainQuote);
            this.y(this.X, cmd, "additionalcontactinfo", "ContactInfo", "contactinfo_name", "contactinfo_value", "XML");
            // Empties j just before BY so nothing from an earlier LO call remains in it.
            this.j.Clear();
            ((lti)cmd).BY(WWj.b.o(createType), this.X, (lWR)this);          
            // A non-empty dbz becomes lower case with a qb: prefix, so Customer turns into
            // qb:customer.
            if (!lGD.BI(this.dbz))
            {
                this.dbz = "qb:" + this.dbz.ToLower();
            }
            if (this.dby.Equals("List") || this.dby.Equals("Transaction") || this.dby.Equals("KnownList") || this.dby.Equals("KnownTransaction"))
            {
                if (this.m.r() < 1)
                {
                    this.M();
                }
                else
                {
                    this.I();
                }
            }
            else if (this.dby.Equals("LineItem"))
            {
                this.U(this.dbz, true);
            }
            else if (this.dby.Equals("OtherCollection"))
            {
                this.E(this.dbz);
            }         
        }
        /// <summary>
        /// Return description of operation as a string in the RSB format.
        /// </summary>
        public string Am()
        {
            // Entityname, id and objecttype are the inputs marked required in the text built here.
            lNb sb = new lNb();
            sb.SN("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            sb.SN("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
            sb.SN("<input name='id'              desc='The Id of the object if performing a get operation.' required='true' />");
            sb.SN("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
            sb.SN("<input name='linekey'         desc='The line item key if the object type requires it.' />");
            sb.SN("<input name='conn'            desc='The connection property.' />");
            sb.SN("<input name='tablename'       desc='Optional input in case the table name is different from the entity name.' />");
            sb.SN("<input name='*'               desc='Inputs may vary for various operations.' />");
            sb.SN("<output name='id'             desc='Id of the returned entity.' />");
            sb.SN("<output name='*'              desc='Entities may be returned with many values.' />");
            sb.SN("</rsb:info>");
            return sb.ToString();
        }

        /// <summary>
        /// Casts cm to lUW, so any other kind of object throws InvalidCastException, and appends
        /// the result of its y() to j.
        /// </summary>
        public void LA(lUl cm)
        {
            lxF ret = ((lUW)cm).y();
            this.j.Add(ret);
        }
    }
}
