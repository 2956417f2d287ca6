/*
 * Lists saved searches and data models as view tables. NV resets the table map and runs two paged
 * GET series, saved searches first and then data models. OW counts each row it receives in
 * pageCount and stores a mz keyed by table name, according to the current mode. After s returns, a
 * loader requests the next page if pageCount reached l. NO then writes one schema row per
 * collected table, with its path, name and stored properties.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CultureInfo = System.Globalization.CultureInfo;
using CompareOptions = System.Globalization.CompareOptions;
using NumberFormatInfo = System.Globalization.NumberFormatInfo;
using DateTimeFormatInfo = System.Globalization.DateTimeFormatInfo;
using System.Xml.Serialization;
namespace fu200M
{
    /// <summary>
    /// Provides metadata about the tables used by the current connection.
    /// </summary>
    internal partial class lRW : lQU
    {
        
        /// <summary>
        /// Rows seen by OW on the current page; reset by SetMode and after each full page.
        /// </summary>
        private System.Int32 pageCount;
        
        /// <summary>
        /// Start index sent with the next page request.
        /// </summary>
        private System.Int32 offset;
        
        /// <summary>
        /// Selects how OW reads a row: H for saved search entries, h for data model content.
        /// </summary>
        private lRW.mJ mode;
        
        /// <summary>
        /// Filled by OW and read back by NO.
        /// </summary>
        private UNB<System.String, lRW.mz> tables;
        
        private lRW.mz current;
        
        /// <summary>
        /// Called internally to define result set metadata for the current connection.
        /// </summary>
        public override void OW(Ugt a)
        {
            this.pageCount = (this.pageCount + 1);
            this.current = new lRW.mz();
            switch (this.mode)
            {
            // Copies each llW.W key whose content_ field is non-empty into an other: property.
            // Sets the path from author and acl_app, so that author admin with app search gives
            // servicesNS/admin/search/search/jobs.
            case lRW.mJ.H:
                {
                    Uyg keys = llW.W.o();
                    while (keys.SA())
                    {
                        System.String key = ((System.String)(keys.SV()));
                        System.String value = a.IL("content_" + llW.W.s(key));
                        if (!tN.Iw(value))
                        {
                            this.current.l("other:" + key, value);
                        }
                    }
                    this.current.I = "servicesNS/" + a.IL("author") + "/" + a.IL("acl_app") + "/search/jobs";
                    // An entry with neither alert nor reschedule links is marked as a saved
                    // search.
                    if (a.IL("links_alerts") == null && a.IL("links_reschedule") == null)
                    {
                        this.current.l("other:savedsearch", "true");
                    }
                    this.tables.f(a.IL("name"), this.current);
                    break;
                }
            // An empty object list adds nothing. When tN.MS matches RootObject, the whole model
            // becomes one table keyed by its model name.
            case lRW.mJ.h:
                {
                    System.String objectNames = a.IL("objectnamelist");
                    if (!tN.Iw(objectNames))
                    {
                        System.String path = "servicesNS/" + this.cpt.IL("user") + "/search/search/jobs";
                        if (tN.MS(objectNames, "RootObject"))
                        {
                            this.current.l("other:search", "| from datamodel " + a.IL("modelname"));
                            this.current.I = path;
                            this.tables.f(a.IL("modelname"), this.current);
                        }
                        else
                        {
                            // Otherwise each comma-separated object becomes its own table named
                            // object plus In plus model, so Users in model Auth gives UsersInAuth.
                            foreach (System.String objectName in tN.KY(objectNames, ","))
                            {
                                // A fresh mz per object keeps the search properties of the tables
                                // apart.
                                this.current = new lRW.mz();
                                this.current.l("other:search", "| datamodel " + a.IL("modelname") + " " + objectName + " search ");
                                this.current.I = path;
                                this.tables.f(objectName + "In" + a.IL("modelname"), this.current);
                            }
                        }
                    }
                    break;
                }
            }
        }
        
        /// <summary>
        /// Fills one schema row with TableName, values from c.kG() and c.kq(), TableType VIEW, the
        /// table's path and other:tablename. Then it adds each stored property under its own key
        /// before calling Fq.
        /// </summary>
        private void AddTableRow(System.String name, lRW.mz table)
        {
            ((llQ)this).W.Fp().IS(null);
            ((llQ)this).W.Ue("TableName", name);
            ((llQ)this).W.Ue("BaseSchemaName", ((llQ)this).c.kG());
            ((llQ)this).W.Ue("BaseCatalogName", ((llQ)this).c.kq());
            ((llQ)this).W.Ue("TableType", "VIEW");
            ((llQ)this).W.Ue("OTHER:TABLEPATH", table.I);
            ((llQ)this).W.Ue("other:tablename", name);
            foreach (System.String key in table.V.h())
            {
                ((llQ)this).W.Ue(key, table.V.s(key));
            }
            ((llQ)this).W.Fq();
        }
        
        /// <summary>
        /// Each endpoint series must start paging at offset zero with an empty page count.
        /// </summary>
        private void SetMode(lRW.mJ value)
        {
            this.mode = value;
            this.pageCount = 0;
            this.offset = 0;
        }
        
        /// <summary>
        /// Called internally to initialize variables before reading schema information
        /// </summary>
        public override void NV()
        {
            // A new map per schema read, so tables from an earlier read do not carry over.
            this.tables = new UNB<System.String, lRW.mz>();
            this.r = "get";
            // Saved searches are read completely before SetMode restarts paging for data models.
            this.SetMode(lRW.mJ.H);
            this.LoadSavedSearches();
            this.SetMode(lRW.mJ.h);
            this.LoadDataModels();
        }
        
        /// <summary>
        /// Called internally to set the endpoint and the entities of the request.
        /// </summary>
        public override void NA()
        {
        }
        
        /// <summary>
        /// Requests l saved searches starting at offset, keeping only the dispatch time fields and
        /// qualifiedSearch. Entries are read from /json/entry.
        /// </summary>
        private void LoadSavedSearches()
        {
            this.j = new lRt();
            this.cpv = base.Y + "servicesNS/" + this.cpt.IL("user") + "/-/saved/searches?count=" + ((llW)this).l + "&offset=" + this.offset + "&output_mode=json&f=dispatch.latest_time&f=dispatch.earliest_time&f=qualifiedSearch";
            this.cpu.mo(this.cpv);
            this.cpu.t().Clear();
            this.cpu.E("/json/entry");
            this.cpt.qN("requesttype", "get");
            this.s(this.j, this.cpt, this, this.cpu);
            // A full page may mean more rows follow. With l of 100 and 100 rows seen, offset
            // becomes 100 and the next page is requested; a page of 40 ends the series.
            if (this.pageCount >= ((llW)this).l)
            {
                this.offset = (this.offset + this.pageCount);
                this.pageCount = 0;
                this.LoadSavedSearches();
            }
        }
        
        /// <summary>
        /// Pages through the data model list the same way, with concise=0. It reads entries at
        /// /json/entry/content and sets ISSUBTABLE in cpt.
        /// </summary>
        private void LoadDataModels()
        {
            this.j = new lRt();
            this.cpv = base.Y + "servicesNS/" + this.cpt.IL("user") + "/-/datamodel/model?count=" + ((llW)this).l + "&offset=" + this.offset + "&output_mode=json&concise=0";
            this.cpt.qN("requesttype", "get");
            this.cpt.qN("ISSUBTABLE", "true");
            this.cpu.mo(this.cpv);
            this.cpu.t().Clear();
            this.cpu.E("/json/entry/content");
            this.s(this.j, this.cpt, this, this.cpu);
            if (this.pageCount >= ((llW)this).l)
            {
                this.offset = (this.offset + this.pageCount);
                this.pageCount = 0;
                this.LoadDataModels();
            }
        }
        
        /// <summary>
        /// Called internally to output a row for each collected table.
        /// </summary>
        public override void NO()
        {
            Uyg names = tN.pU<System.String, lRW.mz>(this.tables);
            while (names.SA())
            {
                System.String name = ((System.String)(names.SV()));
                this.AddTableRow(name, this.tables.s(name));
            }
        }
        
        public sealed class mz
        {
            
            public System.String I;
            
            public UNB<System.String, System.String> V;
            
            public mz()
            {
                this.V = new UNB<System.String, System.String>();
            }
            
            public void l(System.String a, System.String b)
            {
                this.V.f(a, b);
            }
        }
    }
}
