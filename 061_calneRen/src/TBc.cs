/*
 * Base for operations against a SOAP web service. t checks the security, object, company and URL
 * inputs and stores them in fields. One of HY, Hb, HV, HQ or Hi then picks the SOAP action for the
 * object and calls Hs. Hs runs the Hp hook, logs and sends c through TBm, and then either passes
 * the raw response on (chf) or parses it with an EK whose callbacks reach the FQ, Fi and Le hooks.
 * Create, update and delete first fetch a policy for the operation into che.
 */
using System;

namespace calneRen
{
  internal class TBc : EH
  {

    //------------------------------------------------
    // Fields
    //------------------------------------------------   
 
    protected internal TdN w;
    
    protected internal String chb;      // Security Context
    
    protected internal String chc;      // SessionKeyIdentifier
    protected internal String D;      // KeyIdentifier
    protected internal String R;    // Entropy from server
    protected internal String chd;    // CompanyKey
    
    protected internal String F; // Dynamics GP Object name
    protected internal String P; // URL of the DynamicsGP in the form. "http://{server name}:port4/GPService

    //data exchanged
    protected internal String O; // SOAP action to be executed in the call
    protected internal String c; // body of the soap message

    protected internal String B; // response of the request
    protected internal String che;  // GP Policy
    
    protected internal bool A;  // does this object support company id?
    
    protected internal EK f; // iterator for list operations. 
 
    protected internal String M;   // for error messages during the iteration process
    
    protected internal bool chf;  // when using doQuery, this param determine if the iterator is 
                        // push based (doExec) or pull based (doQueryNext)
    
    protected internal void t(TdN appinst)
    {
      // w is set first because Hs, LoadPolicy and the output calls all use it.
      this.w = appinst;

      //------------------------------
      //Process the inputs
      //------------------------------ 
      
      String psecuritycontext = appinst.Ck("securitycontext");
      // Required inputs are checked in this order. The first one TSm.Pn flags stops the call with
      // TSG before any later input is read.
      if (TSm.Pn(psecuritycontext)==true)
      {
        throw new TSG("The securitycontext is null or empty");
      }
      this.chb = psecuritycontext;

      String pkeyidentifier = appinst.Ck("identifier");
      if (TSm.Pn(pkeyidentifier)==true)
      {
        throw new TSG("The identifier is null or empty");
      }
      this.D = pkeyidentifier;

      String pentropy = appinst.Ck("issuerentropy");
      if (TSm.Pn(pentropy)==true)
      {
        throw new TSG("The issuerentropy is null or empty");
      }
      this.R = pentropy;

      String psessionki = appinst.Ck("tokenid");
      if (TSm.Pn(psessionki)==true)
      {
        throw new TSG("The tokenid is null or empty");
      }
      this.chc = psessionki;

      String gpobject = appinst.Ck("gpobject");
      if (TSm.Pn(gpobject)==true)
      {
        throw new TSG("The gpobject is null or empty");
      }
      this.F = gpobject;

      // subobjects don't support company id
      if (!(F.Equals("Company") || F.Equals("Currency")))
      {
        // For "Company" and "Currency" this block is skipped, so chd stays unset on a fresh
        // instance and HM returns the context without an organization key.
        String pcompanyid = appinst.Ck("companyid");
        if (TSm.Pn(pcompanyid)==true)
        {
          throw new TSG("The companyid is null or empty");
        }      
        this.chd = pcompanyid;
      }

      String url = appinst.Ck("url");
      if (TSm.Pn(url)==true)
      {
        throw new TSG("The url is null or empty");
      }

      // The URL is stored only in the form U returns, and U throws for any other shape.
      this.P = U(url);

		  this.A = Hj();
    }
    

    protected internal string HM()
    {
      // Without a company key the context element is sent empty. Otherwise ContextTemplate places
      // chd as the Id of the organization key.
      if (TSm.Pn(this.chd)==true)
      {
        return "<context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"/>";
      }
      return String.Format(ContextTemplate, this.chd);
    }
    // Execution Functions

    protected internal void HY()
    {
      // The operation name is the verb plus the object name, so F "Customer" gives
      // "GetCustomerList". Once gpI.B passes, gpI.E of that name is stored in O as the action.
      TBH gpI = TBH.y(this.F);

      if (gpI.B())
      {
        O = gpI.E("Get" + this.F + "List");
      }
      else
      {
        throw new TSG("Dynamics GP Object: " + this.F + " doesn't support method GetList.");
      }
      Hs();
    }

    protected internal void Hb()
    {
      TBH gpI = TBH.y(this.F);

      if (gpI.c())
      {
        O = gpI.E("Get" + this.F + "ByKey");
      }
      else
      {
        throw new TSG("Dynamics GP Object: " + this.F + " doesn't support method GetByKey.");
      }
      Hs();
    }

    protected internal void HV()
    {
      TBH gpI = TBH.y(this.F);

      if (gpI.U())
      {
        // LoadPolicy overwrites O, c and B with its own request, which is why it runs before O is
        // assigned here. The c it leaves behind is what Hs sends unless Hp replaces it.
        this.LoadPolicy("Create");
        O = gpI.E("Create" + this.F);
      }
      else
      {
        throw new TSG("Dynamics GP Object: " + this.F + " doesn't support method Create.");
      }
      Hs();
    }

    protected internal void HQ()
    {
      TBH gpI = TBH.y(this.F);

      if (gpI.S())
      {
        // The same ordering as in HV applies: the policy request comes first, then the update
        // action is set.
        LoadPolicy("Update");
        O = gpI.E("Update" + this.F);
      }
      else
      {
        throw new TSG("Dynamics GP Object: " + this.F + " doesn't support method Update.");
      }
      Hs();
    }

    protected internal void Hi()
    {
      TBH gpI = TBH.y(this.F);

      if (gpI.J())
      {
        LoadPolicy("Delete");
        O = gpI.E("Delete" + this.F);
      }
      else
      {
        throw new TSG("Dynamics GP Object: " + this.F + " doesn't support method Delete.");
      }
      Hs();
    }

    protected internal void Hs()
    {
      // Hp runs first so that whatever it sets in c is what gets logged and sent.
      Hp();

      t(w, c, true);

      // TBm receives the normalised URL, the action, the body and the four security fields set in
      // t.
      TBm sc = new TBm(P, O, c, chb, D, R, chc);
      B = sc.W(w);

      t(w, B, false);

      // With chf, the raw response becomes the response output and NV is called. No parsing or Hd
      // happens in that case.
      if (this.chf)
      {
        this.w.wd("response", B);
        this.w.NV();
      }
      else
      {
        // kC, i and Q store exceptions in M rather than throwing. M is therefore checked once f.x
        // has returned, and Hd runs only when TSm.Pn finds M empty.
        f = new EK(this);
        f.g(false);
  
        f.x(B);
        if (TSm.Pn(M)==false)
        {
          throw new TSG(M);
        }

        Hd();
      }
    }

    public static void t(TdN appinst, string message, bool isRequest)
    {
      // Traffic is logged only when a logfile input is present and the verbosity from TSm.D
      // (fallback 0) exceeds 2. With verbosity 0 to 2, or with no logfile, nothing is written.
      if (TSm.Pn(appinst.Ck("logfile"))==false)
      {      
        String logfile = appinst.Ck("logfile");
        int verbosity = TSm.D(appinst.Ck("verbosity"), 0);

        if (verbosity > 2)
        {
          TAr log = TAr.c(logfile);
          // The header marks the text as request or response, and the full message follows on the
          // next line.
          log.J(3, "Dynamics GP Traffic: {0} \r\n{1}\r\n", new string[] { (isRequest ? " [Request]" : " [Response]"), message });
        }
      }
    }
   
    //------------------------------------------
    //  Overridable functions
    //------------------------------------------
    protected internal virtual void Hp()
    { }
    /// <summary>
    /// These hooks have empty bodies here. Hp runs before a request is sent and Hd after a parse
    /// with no recorded error. FQ, Fi and Le are reached from the callbacks i, Q and kC.
    /// </summary>
    protected internal virtual void Hd()
    { }
    protected internal virtual void FQ(String key, bool valueAttr)
    { }
    protected internal virtual void Fi(String key, bool valueAttr)
    { }
    protected internal virtual void Le(string tableName)
    { }

    // gets the tablegp policy
    private void LoadPolicy(string action)
    {
      // The policy request uses its own fixed action and the operation name action + F, so
      // "Create" with "SalesOrder" gives "CreateSalesOrder". It carries the same company context
      // as the main call.
      O = "http://schemas.microsoft.com/dynamics/gp/2010/01/IPolicy/GetPolicyByOperation";

      c = String.Format(PolicyRequestTemplate, (action + this.F), HM());
      TBm sc = new TBm(P, O, c, chb, D, R, chc);
      B = sc.W(w);
        
      string fooText1 = 
        "<GetPolicyByOperationResult xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">";  
      string fooText2 = "</GetPolicyByOperationResult>";
      // The range from the end of fooText1 to the start of fooText2 in the response is passed to
      // TNN.U. The result is wrapped in a policy element with the same namespace declarations and
      // stored in che.
      int startInd = B.IndexOf(fooText1);
      int endInd = B.IndexOf(fooText2);

      string fooText3 = 
        "<policy xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">";  
      string footer = "</policy>";
      che = fooText3 + TNN.U(B, startInd + fooText1.Length, endInd) + footer;
      
    }
    
    protected internal bool Hj()
    {
      // Only these eight document object names make A true.
      if (F.Equals("SalesBackorder") || 
          F.Equals("SalesFulfillmentOrder") ||
          F.Equals("SalesInvoice") ||
          F.Equals("SalesOrder") ||
          F.Equals("SalesQuote") ||
          F.Equals("SalesReturn") ||
          F.Equals("PurchaseOrder") ||
          F.Equals("PurchaseInvoice"))
      {
        return true;
      }
      return false;
    }

    // parser 
    
    public void kC(byte[] kZInst)
    {
      try
      {
        // The bytes go through TSm.yo with utf-8 and then TSm.PM before reaching Le. Any exception
        // is stored in M for Hs to raise after parsing.
        Le(calneRen.TSm.PM(calneRen.TSm.yo(kZInst, "utf-8")));
      }
      catch (Exception e)
      {
        M = TSm.wy(e);
      }
    }

    public void i(string url, String key, string value, bool valueAttr)
    {
      try
      {
        // Errors from FQ are captured in M instead of escaping into the parser.
        FQ(key, valueAttr);
      }
      catch (Exception e)
      {
        M = TSm.wy(e);
      }
    }

    public void Q(string url, String key, string value, bool valueAttr)
    {
      try
      {
        // Fi errors are captured in M the same way.
        Fi(key, valueAttr);
      }
      catch (Exception e)
      {
        M = TSm.wy(e);
      }
    }

    /// <summary>
    /// The remaining parser callbacks do nothing, and only kC, i and Q forward to hooks.
    /// </summary>
    public void kH(string tableName)
    { }
    public void GZ(string name, string value)
    { }
    public void kL(string name)
    { }
    public void Ga(int status, string statusText)
    { }
    public void GX(string key, string[] value)
    { }
    public void kp(string chars)
    { }
    public void kd(string chars)
    { }
    public void kM(string url)
    { }
    public void Go(string url, string message)
    { }

    protected internal static string U(string url)
    {
      // After one trailing slash is dropped, a URL already ending in the doubled service segment
      // is kept as is. One ending in the single segment gets a second copy appended, and any other
      // ending throws TSG. This way both the base address and the full endpoint are accepted.
      if (url.EndsWith("/"))
      {
        url = TNN.U(url, 0, url.Length - 1);
      }

      if (url.EndsWith("/GPService/GPService"))
      {
        return url;
      }
      else if (url.EndsWith("/GPService"))
      {
        return url + "/GPService";
      }
      else
      {
        throw new TSG("The URL to the endpoint of the GP Service was invalid. The URL must have the following syntax: http://{server name}:48620/Dynamics/GPService.");
      }
    }

    /// <summary>
    /// These are static declaration fragments for the service inputs and namespace, in the same
    /// markup as the FL descriptors.
    /// </summary>
    public static String u = "<ns prefix='gp' name='http://www.melmetro.com/ns?DynamicsGPOps/'/>";
    public static String k = "<input name='url'             desc='The endpoint of Dynamics GP Web Services, for example: http://DomainName/Dynamics/GPService/GPService.' required='true'/>";
    public static String l = "<input name='user'            desc='The username to access Dynamics GP Web Services.' required='true'/>";
    public static String e = "<input name='password'        desc='The password to access Dynamics GP Web Services.' required='true'/>";
    public static String X = "<input name='identifier'      desc='The key identifier to access Dynamics GP Web Services.' required='true'/><input name='issuerentropy'   desc='The server entropy to compute symmetric keys.' required='true'/><input name='securitycontext' desc='The security context related to the keys.' required='true'/><input name='tokenid'         desc='The token id of security context.' required='true'/>";
    public static String a = "<input name='companyid'       desc='The key id for the company.'/>";
    public static String H = "<input name='gpobject'          desc='The collection of records in Dynamics GP to create record, you can consider this as table, like account, customer, vendor etc.' required='true'/>";
    /// <summary>
    /// HM fills {0} with chd.
    /// </summary>
    private static string ContextTemplate = "  <context xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.Common\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n    <a:OrganizationKey i:type=\"a:CompanyKey\">\n      <a:Id>{0}</a:Id>\n    </a:OrganizationKey>\n  </context>";
    /// <summary>
    /// {0} takes the operation name and {1} the context string from HM.
    /// </summary>
    private static string PolicyRequestTemplate = "    <GetPolicyByOperation xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\n      <operation>{0}</operation>\n{1}    </GetPolicyByOperation>";
    /// <summary>
    /// {0} names both the opening and closing element, and {1} is the Id inside it.
    /// </summary>
    protected internal static string q = "<a:{0}>\r\n  <a:Id>{1}</a:Id>\r\n</a:{0}>\r\n";
  }
}
