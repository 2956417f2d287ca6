/*
 * Lists the native NetSuite record types as tables, along with the list sub-tables inside them,
 * and describes each table's columns. xW sorts the shared schema map into record types,
 * search-record types and search-row types. For each record chosen by the tablename input, it sets
 * table properties on the psi object and calls PushTable, then p.go. PushTable picks the search
 * type for the record and either pushes join names or walks the record through the recursive
 * PushColumns, which relies on FindCriteria, IsList and ContainsList. xW must run first because it
 * sets cjt and listName, which the other methods read.
 */
using System;
using System.Linq;

namespace dno150V {
  //Represents an operation that can be performed by the NetSuite connection (like GetAll or Search).
  class pTz : pTv, Kz
  {
    /// <summary>
    /// Returns the descriptor markup of this operation's inputs and outputs, with the shared pTv.f
    /// fragment appended just before the closing tag.
    /// </summary>
    public string oW()
    {
                string meta = "<rsb:info desc='Describes the native lists in NetSuite. This will only return default table names and columns defined in the xsd schema files.'>" +
            "<ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/>" +
            "<input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' />" +
            "<input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' />" +
            "<input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' />" +
            "<input name='roleid'    desc='The id of the role for the user.' />" +
            "<input name='accountid' desc='The account associated with the user.' />" +
            "<input name='user'      desc='Your netsuite user name.' />" +
            "<input name='password'  desc='Your netsuite password.' />" +
            "<input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' />" +
            "<input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/>" +
            "<input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/>" +
            "<input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/>" +
            "<input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/>" +
            "<input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/>" +
            "<input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />" +
      "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />" +
      "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />" +
      "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />" +
      "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />" +
      "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />" +
      "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />" +
      "<input name='proxy_authtoken'   desc='The proxy authentication token.' />" +
      "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>" +
      "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />" +
      "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />" +
      "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />" +
      "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />" +
      "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>" +
      "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>" +
      "<input name='pushtableonly'    desc='A boolean determining if only the table information should be pushed. Column information will not be included if this is true.' default='false' />" +
      "<input name='tablename'        desc='Specifies the table to return results for.' />" +
      "<input name='searchname'       desc='The name of the search to use instead of the name of the entity. Only specify if you are specifying the tablename. For instance, Transaction could be specified to match on TransactionBasicSearch instead of say InvoiceBasicSearch.' />" +
      "<input name='netsuitemetadatafolder'    desc='A directory where the schema files (xsd) files are located. If no files are found in the directory, they will be downloaded and saved here.' />" +
      "<input name='exceptiononfilewrite'  desc='A boolean indicating if exceptions when trying to write the files should be thrown.' default='true' />" +
      "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>" +
      "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>" +
      "<output name='*' desc='Outputs may vary depending on the returned entity.' />" +
      pTv.f +
      "</rsb:info>";
      return meta;
    }
    
    /// <summary>
    /// Stores p in cjt so the helper methods can push properties to it. It then emits one table per
    /// record, unless a list part was requested, and one table per list element inside a record.
    /// With no tablename, every record table and every list sub-table is produced. With "Rec", only
    /// that record's table is produced. With "Rec_lines", only the list tables matching lines are
    /// produced, and their pushed name is rebuilt as record name, "_" and list name.
    /// </summary>
    public void xW(psi p)
    {
      this.cjt = p;
      this.X(p);
      String customtable = p.gh("tablename");
      //Check if the list was specified.
      if(!pfz.Lp(customtable) && customtable.IndexOf('_') > 0)
      {
        // A trailing "_" as in "Rec_" leaves listName unset, so only the record table is produced,
        // while customtable is still cut at that "_".
        if (customtable.LastIndexOf('_') < customtable.Length - 1)
          this.listName = ple.r(customtable, customtable.IndexOf('_') + 1, customtable.Length); //ListName
        customtable = ple.r(customtable, 0, customtable.IndexOf('_'));
      }
      //Obtain the schema for this session.
      prq columns = new prq();
      //Grab a cache of the search elements order.
      plM searchcolumns = new plM();
      plM searchcriterias = new plM();
      // Every schema entry pid loads for the version input and the usesandbox flag (read through
      // pfz.Y with false) lands here. The map is later passed to PushTable to resolve types
      // referenced only by namespace and name.
      plM searchrowcolumns = (new pid(p, p.gh("version"), pfz.Y(p.gh("usesandbox"), false))).r();
      //Get the columns for the table.
      plG e;
      String lockObj;
      // The enumerator over the shared schema map is taken and walked under the static lock
      // pid.L, so the map is not read while another caller is changing it.
      System.Threading.Monitor.Enter(lockObj = pid.L);
      try { e = searchrowcolumns.i();
      for (; e.gn(); )
      {
        String key = (String)e.gp();
        pTT ele = (pTT)searchrowcolumns.i(key);
        // The checks are tried in this order, so an entry whose y is named Record and which is a
        // pTi goes only to columns. SearchRecord types feed searchcolumns, which becomes the m map
        // in PushTable, and SearchRowBasic types feed searchcriterias, which becomes s. When
        // tablename is given, only the record matched by ple.j is kept.
        if (ele.y != null && ele.y.t.Equals("Record") && ele is pTi && (pfz.Lp(customtable) || ple.j(customtable, ele.t)))
        {
          // columns stays ordered by lowercase name, so tables come out alphabetically.
          this.InsertSorted(columns, ele);
        }
        else if (ele.y != null && ele.y.t.StartsWith("SearchRecord"))
          searchcolumns.d(ele.t, ele); //Columns
        else if ((ele.y != null && ele.y.t.StartsWith("SearchRowBasic")) || ele.t.EndsWith("SearchRowBasic"))
          searchcriterias.d(ele.t, ele); //Criteria
      }
      } finally { System.Threading.Monitor.Exit(lockObj); }
      //Generate tables.
      for (int j = 0; j < columns.C(); j++)
      {
        pTi t = (pTi)columns.f(j);
        // The record's own table is emitted only when no list part was requested, and p.go follows
        // PushTable once for each table emitted.
        if (pfz.Lp(listName))
        {
          p.oo("tablename", t.t);
          p.oo("namespaceuri", t.b);
          p.oo("schemafile", t.G);
          p.oo("namespaceprefix", t.F);
          this.PushTable(t, searchcolumns, searchcriterias, searchrowcolumns);
          p.go();
        }
        // List sub-tables are scanned when no tablename was given or when a list part was given. A
        // plain record tablename skips them.
        if (pfz.Lp(customtable) || !pfz.Lp(listName))
        {
          for (int k = 0; k < t.D.C(); k++)
          {
            pTT ele = (pTT)t.D.f(k);
            bool list = this.IsList(ele);
            //Currently will only generate list tables.
            if (list)
            {
              // The listname property is set only here, for list tables, together with the
              // combined record_list table name.
              if (ple.j(listName, ele.t) || pfz.Lp(customtable))
              {
                p.oo("tablename", t.t + "_" + ele.t);
                p.oo("namespaceuri", t.b);
                p.oo("schemafile", t.G);
                p.oo("namespaceprefix", t.F);
                p.oo("listname", ele.t);
                this.PushTable(t, searchcolumns, searchcriterias, searchrowcolumns);
                p.go();
              }
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Reports whether p repeats. It follows y links and single-child pTi wrappers until it finds
    /// an x that is set and not "1". For example, an element with x "1" whose y is a pTi holding
    /// one child with x "unbounded" returns true. A wrapper with two or more children stops the
    /// walk and returns false.
    /// </summary>
    private bool IsList(pTT p)
    {
      bool list = false;
      pTT currentele = p;
      for (; !list; )
      {
        if (!pfz.Lp(currentele.x) && !currentele.x.Equals("1"))
          list = true;
        else if (currentele.y != null)
          currentele = currentele.y;
        else if (currentele is pTi)
        {
          pTi container = (pTi)currentele;
          if (container.D.C() == 1 && !pfz.Lp(((pTT)container.D.f(0)).x))
          {
            currentele = (pTT)container.D.f(0);
          }
          else
            break;
        }
        else
          break;
      }
      return list;
    }

    /// <summary>
    /// Uses the same walk as IsList but ignores the starting element's own x, so it asks whether
    /// something reached below p repeats. At any lower level, an x of exactly "1" ends the walk
    /// with false. So a single-valued wrapper around a repeating child reports false unless the
    /// wrapper's x is unset. The result is pushed as containslist.
    /// </summary>
    private bool ContainsList(pTT p)
    {
      bool calc = false;
      pTT currentele = p;
      int currentlevel = 0;
      for (; !calc; )
      {
        if (currentlevel > 0 && !pfz.Lp(currentele.x) && !currentele.x.Equals("1"))
        {
          calc = true;
          break;
        }
        else if (currentlevel > 0 && currentele.x.Equals("1"))
        {
          calc = false;
          break;
        }
        else if (currentele.y != null)
        {
          currentele = currentele.y;
          currentlevel++;
        }
        else if (currentele is pTi) //Assume at most one complex type until proven otherwise with an example.
        {
          pTi container = (pTi)currentele;
          if (container.D.C() == 1 && !pfz.Lp(((pTT)container.D.f(0)).x))
          {
            currentele = (pTT)container.D.f(0);
            currentlevel++;
          }
          else
            break;
        }
        else
          break;
      }
      return calc;
    }
    
    /// <summary>
    /// Resolves which search type describes record p and writes its column properties to cjt. m
    /// holds search-record types and s holds search-row types. t is the full schema map, used when
    /// a search part is known only by namespace A and type name i.
    /// </summary>
    private void PushTable(pTi p, plM m, plM s, plM t)
    {
      plM columns = new plM();
      plM criterias = new plM();
      String root = "";
      String nonbasic = "";
      // searchname overrides the record name as the search root only when tablename is also set.
      if (!pfz.Lp(cjt.gh("tablename")) && !pfz.Lp(cjt.gh("searchname")))
        root = cjt.gh("searchname");
      if (root.Equals(""))
        root = p.t;
      bool basicExists = m.ContainsKey(root + "SearchBasic");
      pTi basicsc = null;
      pTi scnonbasic = null;
      // SearchAdvanced is preferred, then Search, then SearchBasic. For root Rec with only
      // RecSearch and RecSearchBasic present, nonbasic becomes "Search".
      if(m.ContainsKey(root + "SearchAdvanced"))
        nonbasic = "SearchAdvanced";
      else if (m.ContainsKey(root + "Search"))
        nonbasic = "Search";
      else if (basicExists)
        nonbasic = "SearchBasic";
      //Without a native search, small chance it's a custom transaction.
      String transaction = "";
      if (pfz.Lp(nonbasic))
      {
        // With no search of its own, p.t is looked up in piv.N and then in piv.h, falling back to
        // the shared TransactionSearchAdvanced or ItemSearchAdvanced type.
        foreach (String currenttype in piv.N)
        {
          if (currenttype.Equals(p.t))
          {
            transaction = "TransactionSearchAdvanced";
            break;
          }
        }
        if (transaction.Equals(""))
        {
          foreach (String currenttype in piv.h)
          {
            if (currenttype.Equals(p.t))
            {
              transaction = "ItemSearchAdvanced";
              break;
            }
          }
        }
      }
      // Join data comes only from an advanced search. Its columns child gives scnonbasic and its
      // criteria child gives basicsc, each taken from the child's y or, when that is unset, looked
      // up in t by A, ":" and i.
      if (!pfz.Lp(transaction) || "SearchAdvanced".Equals(nonbasic))
      {
        //Use the Advanced version.
        String name = transaction;
        if (pfz.Lp(name))
          name = root + nonbasic;
        pTi scnonbasicquery = (pTi)m.i(name);
        for (int counter = 0; counter < scnonbasicquery.D.C(); counter++)
        {
          pTT currentscele = (pTT)scnonbasicquery.D.f(counter);
          if (currentscele.t.Equals("columns"))
          {
            if (currentscele.y != null)
              scnonbasic = (pTi)currentscele.y;
            else
              scnonbasic = (pTi)t.i(currentscele.A + ":" + currentscele.i);
          }
          else if (currentscele.t.Equals("criteria"))
          {
            if (currentscele.y != null)
              basicsc = (pTi)currentscele.y;
            else
              basicsc = (pTi)t.i(currentscele.A + ":" + currentscele.i);
          }
        }
      }
      //Compute join columns.
      String columnnames = "";
      String columntypes = "";
      String criterianames = "";
      String criteriatypes = "";
      if (scnonbasic != null)
      {
        for (int counter = 0; counter < scnonbasic.D.C(); counter++)
        {
          //Throw away the basic.X part of the column name as this is already known in the interface.
          pTT currentcolumn = (pTT)scnonbasic.D.f(counter);
          // Children named basic are skipped, and the rest are comma-joined with their types in
          // the same order. Children basic, aJoin and bJoin give "aJoin,bJoin".
          if (!currentcolumn.t.Equals("basic"))
          {
            if (!pfz.Lp(columnnames))
            {
              columnnames += ",";
              columntypes += ",";
            }
            columnnames += currentcolumn.t;
            columntypes += currentcolumn.i;
          }
        }
      }
      if (basicsc != null)
      {

        for (int counter = 0; counter < basicsc.D.C(); counter++)
        {
          //Throw away the basic.X part of the column name as this is already known in the interface.
          pTT currentcolumn = (pTT)basicsc.D.f(counter);
          if (!currentcolumn.t.Equals("basic"))
          {
            if (!pfz.Lp(criterianames))
            {
              criterianames += ",";
              criteriatypes += ",";
            }
            criterianames += currentcolumn.t;
            criteriatypes += currentcolumn.i;
          }
        }
      }
      // searchname is rewritten to the chosen search type, such as RecSearchAdvanced. On the
      // transaction or item fallback, nonbasic is empty, so the input is left as it was.
      if (!pfz.Lp(root) && !pfz.Lp(nonbasic))
      {
        cjt.oo("searchname", root + nonbasic);
      }
      // The join lists are built either way but pushed only when pushtableonly is true. Otherwise
      // the full column walk runs instead.
      bool pushtableonly = pfz.Y(cjt.gh("pushtableonly"), false);
      if (!pushtableonly)
      {
        // Both lookup maps are keyed by lowercase child name to match FindCriteria's keys.
        // SearchBasic children become the criteria source (c1) and SearchRowBasic children become
        // the search-column source (c2). Without a SearchBasic type, both maps stay empty and
        // every column takes the empty fallbacks.
        if (basicExists)
        {
          //Add the basic parts to the [non]basic lists.
          pTi basicscquery = (pTi)m.i(root + "SearchBasic");
          for (int counter = 0; counter < basicscquery.D.C(); counter++)
          {
            pTT ele = (pTT)basicscquery.D.f(counter);
            columns.d(ele.t.ToLower(), ele);
          }
          if (s.ContainsKey(root + "SearchRowBasic"))
          {
            pTi basicrow = (pTi)s.i(root + "SearchRowBasic");
            for (int counter = 0; counter < basicrow.D.C(); counter++)
            {
              pTT ele = (pTT)basicrow.D.f(counter);
              criterias.d(ele.t.ToLower(), ele);
            }
          }
        }
        // Attributes are pushed before elements, each under its own property prefix.
        this.PushColumns(p.i, "attribute", "", false, columns, criterias, "", "", "");
        this.PushColumns(p.D, "element", "", false, columns, criterias, "", "", "");
      }
      else
      {
        cjt.oo("joinColumnNames", columnnames);
        cjt.oo("joinColumnTypes", columntypes);
        cjt.oo("joinCriteriaNames", criterianames);
        cjt.oo("joinCriteriaTypes", criteriatypes);
      }
    }

    /// <summary>
    /// Writes one indexed set of properties per column under the prefix type, then recurses into
    /// nested types. ns is the path so far: "." follows a parent before its attributes and ","
    /// before its elements. So attribute id of top-level element lines is pushed as "lines.id", and
    /// child element item as "lines,item".
    /// </summary>
    private void PushColumns(prq columns, String type, String ns, bool list, plM c1, plM c2, String reference, String basicprefix, String nonbasicprefix)
    {
      bool parentList = list;
      for (int i = 0; i < columns.C(); i++)
      {
        // list is reset to the parent's flag for each column, so one repeating sibling does not
        // mark the next.
        list = parentList;
        String bprefix = "";
        String nbprefix = "";
        String reference2 = "";
        pTT ele = (pTT)columns.f(i);
        //Generate the column.
        cjt.oo(type + "#", ns + ele.t);
        // The type gets "h:" in front only when h is set, so h "xsd" with s "string" gives
        // "xsd:string".
        cjt.oo(type + "type#", (ele.h.Equals("") ? "" : ele.h + ":") + ele.s);
        cjt.oo(type + "minoccurs#", ele.O);
        cjt.oo(type + "maxoccurs#", ele.x);
        pTT found_criteria = this.FindCriteria(ns, ele, c1);
        // A match in c1 supplies this column's criteria type and name and becomes the fallback for
        // its direct children. Without a match, the values passed in are used, and the children
        // then receive empty fallbacks.
        if(found_criteria != null)
        {
          bprefix = found_criteria.s;
          nbprefix = found_criteria.t;
          cjt.oo(type + "criteriatype#", bprefix);
          cjt.oo(type + "criteriacolumnname#", nbprefix);
        } 
        else
        {
          cjt.oo(type + "criteriatype#", basicprefix);
          cjt.oo(type + "criteriacolumnname#", nonbasicprefix);
        }
        found_criteria = this.FindCriteria(ns, ele, c2);
        // searchcolumn works the same way against c2, with reference2 handed to the children.
        if(found_criteria != null)
        {
          reference2 = found_criteria.t;
          cjt.oo(type + "searchcolumn#", reference2);
        } else {
          cjt.oo(type + "searchcolumn#", reference);
        }
        // A repeating column is flagged. In a list table, though, the list element itself and its
        // direct child elements, whose ns ends in the list name and ",", are not. The flag, once
        // set, is passed down to nested columns.
        if(!pfz.Lp(ele.x) && !ele.x.Equals("1") && (pfz.Lp(listName) || !(ple.j(listName, ele.t) || ns.EndsWith(listName + ","))))
            list = true;
        cjt.oo(type + "onlist#", "" + list);
        //Values
        plw values = new plw();
        // Entries of p on the column and on its y type are joined with ", ", so entries A and B
        // give "A, B".
        if (ele is pii)
        {
          pii kvp = (pii)ele;
          for (int i2 = 0; i2 < kvp.p.C(); i2++)
          {
            if (values.w() == 0)
              values.Es((String)kvp.p.f(i2));
            else
              values.Es(", " + (String)kvp.p.f(i2));
          }
        }
        if (ele.y != null && ele.y is pii)
        {
          pii kvp = (pii)ele.y;
          for (int i2 = 0; i2 < kvp.p.C(); i2++)
          {
            if (values.w() == 0)
              values.Es((String)kvp.p.f(i2));
            else
              values.Es(", " + (String)kvp.p.f(i2));
          }
        }
        cjt.oo(type + "values#", values.ToString());
        //Columns
        bool calc = ContainsList(ele);
        cjt.oo(type + "containslist#", "" + calc);
        //Criteria
        bool recheck = true;
        //Handle if the lists are within the type.
        pTT currentele = ele;
        // The y chain is followed through every pTi level, pushing each level's attributes and
        // elements under this column's path. hasMore starts from list and stays true once any
        // level repeats.
        bool hasMore = list;
        for (; recheck; ) {
          if (currentele.y != null && currentele.y is pTi) {
            pTi container = (pTi)currentele.y;
            if (!pfz.Lp(container.x) && !container.x.Equals("1"))
                hasMore = true;
            this.PushColumns(container.i, type, ns + ele.t + ".", hasMore, c1, c2, reference2, bprefix, nbprefix);
            this.PushColumns(container.D, type, ns + ele.t + ",", hasMore, c1, c2, reference2, bprefix, nbprefix);
            currentele = container;
          } else {
            recheck = false;
          }
        }
        // A column that is itself a pTi also has its own children pushed, carrying the column's
        // list flag.
        if (ele is pTi)
        {
          pTi container = (pTi)ele;
          this.PushColumns(container.i, type, ns + container.t + ".", list, c1, c2, reference2, bprefix, nbprefix);
          this.PushColumns(container.D, type, ns + container.t + ",", list, c1, c2, reference2, bprefix, nbprefix);
        }
      }
    }

    /// <summary>
    /// Looks up column in criterias by the lowercase concatenation of prefix and name, so prefix ""
    /// and name isInactive give key "isinactive". Only when that misses and the column is a boolean
    /// whose name starts with "is" does it retry, with the name passed through ple.S with 2.
    /// Returns null when neither key is present.
    /// </summary>
    private pTT FindCriteria(String prefix, pTT column, plM criterias)
    {
      pTT desired = null;
      String fullname = (prefix + column.t).ToLower();
      //First check for columnname
      if (criterias.ContainsKey(fullname))
        desired = (pTT)criterias.i(fullname);
      //Next check for the case where the prefix + column name are the same (ex. isInactive). 
      else if (column.s.Equals("boolean") && column.t.StartsWith("is"))
      {
        String alternativeName = column.t;
        fullname = (prefix + ple.S(alternativeName, 2)).ToLower();
        if (criterias.ContainsKey(fullname))
          desired = (pTT)criterias.i(fullname);
      }
      return desired;
    }
    
    /// <summary>
    /// Keeps c ordered by lowercase name using string.CompareTo. p is handed to c.r with the index
    /// of the first entry that sorts after it, and is otherwise appended. An equal name therefore
    /// lands after the existing one.
    /// </summary>
    private void InsertSorted(prq c, pTT p)
    {
      bool inserted = false;
      for (int counter = 0; counter < c.C(); counter++)
      {
        pTT c1 = (pTT)c.f(counter);
        if (((p.t.ToLower()).CompareTo(c1.t.ToLower())) < 0)
        {
          c.r(p, counter);
          inserted = true;
          break;
        }
      }
      if (!inserted)
        c.Add(p);
    }
    /// <summary>
    /// Set by xW when tablename has a list part. It selects which list tables are emitted and
    /// relaxes the onlist flag in PushColumns.
    /// </summary>
    private String listName = "";
    private static String cachedName = "";
  }
}
