/*
 * Defines four Dynamics GP operations on GpOperationBase: create, delete, get-by-key and get-list.
 * Each follows the same pattern. Fx returns an rsb:info block describing its inputs and outputs.
 * Bu reads inputs from an IExecutionContext, rejects an empty required value with GpException, and
 * then calls t followed by an operation-specific base method. gF formats a namespaced request body
 * into W from the values Bu stored. Create and delete only report success=true, while the two get
 * operations turn the response into output through parse callbacks: Fe for an opening element, sx
 * for text and Fu for a closing one.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Security;
using System.Xml;

namespace App.Lookups
{    
/// <summary>
/// Utility for Create Record method.
/// </summary>
  class CreateRecordOperation : GpOperationBase, IOperation {
	
    /// <summary>
    /// Raw record markup from the record input. gF inserts it into the request unescaped, as XML
    /// content rather than text, so it must already be well-formed for the request to be valid.
    /// </summary>
    string recordXml = "";

    /// <summary>
    /// Gets the input and output name and required and optional input description.
    /// </summary>
    public string Fx() {
      // Appends the five shared fragments from GpOperationBase first, then this operation's own
      // inputs. record is the only required one, and timeout defaults to 60 seconds, with 0
      // meaning no timeout.
      TextBuilder sb = new TextBuilder();
      
      sb.sK("<rsb:info desc='Create a record in Dynamics GP.'>");
      sb.sK(GpOperationBase.X);
      sb.sK(GpOperationBase.E);
      sb.sK(GpOperationBase.s);
      sb.sK(GpOperationBase.cbg);
      sb.sK(GpOperationBase.Q);
      
      sb.sK("<input name='record' desc='A xml document to create record into Dynamics GP, related to gpObject.' required='true'/>");
      sb.sK("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      sb.sK("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.sK("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      sb.sK("<output name='success'  desc='Whether or not the record was created.' />");
      
      sb.sK("</rsb:info>");
      
      return sb.ToString();
    }

    /// <summary>
    /// Binds the operation arguments.
    /// </summary>
    public void Bu(IExecutionContext property) {
    	
      recordXml = property.gB("record");

      // The check runs before t and i, so an empty record stops binding without processing the
      // remaining arguments or calling i.
      if (CodecHelper.pe(recordXml)) throw new GpException("Criteria is null or empty.");

      t(property);
      
      i();
    }

	/// <summary>
	/// {0} takes k, {1} the raw record markup, {2} the result of Y() and {3} the value of H. If k
	/// were Customer, the root element would become CreateCustomer with a matching closing tag.
	/// </summary>
	static string createTemplate = "<Create{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}{3}</Create{0}>";
	
	/// <summary>
    /// Builds the request sent to Dynamics GP.
    /// </summary>	
	protected internal override void gF() {
	  W = string.Format(createTemplate, k, recordXml, Y(), H);
	}

	/// <summary>
    /// Sets the results set returned from Dynamics GP.
    /// </summary>
	protected internal override void gB() {
	  // No response content is read here. Reaching gB is reported as success=true, and Lj is
	  // called after the value is written.
	  ResultWriter.yv("success", "true");
	  ResultWriter.Lj();
	}
  };
  
/// <summary>
/// Utility for Delete Record method.
/// </summary>
  class DeleteRecordOperation : GpOperationBase, IOperation {
	
    string recordId = "";
    /// <summary>
    /// Together with subId, this forms an optional pair, and the sub-key fragment is produced only
    /// when both are non-empty.
    /// </summary>
    string subKey;
    string subId;
    /// <summary>
    /// Name of the element that wraps the Id in the request. An empty value falls back to key in
    /// gF.
    /// </summary>
    string deleteKey;

    /// <summary>
    /// Gets the input and output name and required and optional input description.
    /// </summary>
    public string Fx() {
      // Lists id as the only operation-specific input. The timeout, proxy and firewall entries
      // repeat those of the other operations.
      TextBuilder sb = new TextBuilder();
      
      sb.sK("<rsb:info desc='Delete a record in Dynamics GP.'>");
      sb.sK(GpOperationBase.X);
      sb.sK(GpOperationBase.E);
      sb.sK(GpOperationBase.s);
      sb.sK(GpOperationBase.cbg);
      sb.sK(GpOperationBase.Q);
      
      sb.sK("<input name='id' desc='The key id of the record to delete' required='true'/>");
      sb.sK("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      sb.sK("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.sK("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      sb.sK("<output name='success'  desc='Whether or not the record was updated.' />");
      
      sb.sK("</rsb:info>");
      
      return sb.ToString();
    }

    /// <summary>
    /// Binds the operation arguments.
    /// </summary>
    public void Bu(IExecutionContext property) {
      
      // All four inputs are read before the id check. Only id is required; the other three may be
      // empty or null and are handled in gF.
      recordId = property.gB("id");
      subKey = property.gB("subkey");
      subId = property.gB("subid");
      
      deleteKey = property.gB("deletekey");
      
      if (CodecHelper.pe(recordId)) throw new GpException("Criteria is null or empty.");
      
      t(property);
      
      f();
    }

	/// <summary>
	/// {0} takes k, {1} the escaped id, {2} Y(), {3} H, {4} the optional sub-key fragment placed
	/// before the Id line, and {5} the element name that wraps the Id, taken from deleteKey.
	/// </summary>
	static string deleteTemplate = "<Delete{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\n  <{5} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{4}    <a:Id>{1}</a:Id>\n  </{5}>\n{2}{3}</Delete{0}>";

	/// <summary>
    /// Builds the request sent to Dynamics GP.
    /// </summary>	
	protected internal override void gF() {
      string subkey = "";
      // Both subKey and subId must be non-empty; if either is missing, the fragment stays empty
      // rather than half-filled. subId is escaped with SecurityElement.Escape, so a value like A&B
      // becomes A&amp;B inside the N format.
      if (!(CodecHelper.pe(subKey) || CodecHelper.pe(subId))) {
        subkey = string.Format(N, subKey, SecurityElement.Escape(subId));
      }
      
      // deleteKey is overwritten in place, so after the first gF call the field holds key and any
      // later call sees it as already set.
      if(CodecHelper.pe(deleteKey)){
        deleteKey = "key";
      }
      // deleteKey becomes an element name in {5}, not text, so escaping cannot apply. VerifyName
      // throws XmlException for a name containing a space or starting with a digit, and W is then
      // left unassigned.
      XmlConvert.VerifyName(deleteKey);
      
	  // recordId is escaped for <, >, &, and both quote characters before it lands inside a:Id.
	  W = string.Format(deleteTemplate, k, SecurityElement.Escape(recordId), Y(), H, subkey, deleteKey);
	}

	/// <summary>
    /// Sets the results set returned from Dynamics GP.
    /// </summary>
	protected internal override void gB() {
	  // As in CreateRecordOperation, success is written unconditionally once gB is reached.
	  ResultWriter.yv("success", "true");
	  ResultWriter.Lj();
	}
  };
  
/// <summary>
/// Utility for Results by Key method.
/// </summary>
  class GetRecordByKeyOperation : GpOperationBase, IOperation {
	
    string recordId = "";
    string subKey = "";
    string subId = "";

	/// <summary>
    /// Gets the input and output name and required and optional input description.
    /// </summary>
    public string Fx() {
      // Unlike delete, this lists subkey and subid as optional inputs. It declares a wildcard
      // output because field names come from the response.
      TextBuilder sb = new TextBuilder();
      
      sb.sK("<rsb:info desc='Get a record by key in Dynamics GP.'>");
      sb.sK(GpOperationBase.X);
      sb.sK(GpOperationBase.E);
      sb.sK(GpOperationBase.s);
      sb.sK(GpOperationBase.cbg);
      sb.sK(GpOperationBase.Q);
      
      sb.sK("<input name='id' desc='The key id of the record is returned.' required='true'/>");
      sb.sK("<input name='subkey' desc='The sub key name related  to id.'/>");
      sb.sK("<input name='subid' desc='The sub id.'/>");
      sb.sK("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      sb.sK("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.sK("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      sb.sK("<output name='*' desc='Output of the criteria.' />");
      
      sb.sK("</rsb:info>");
      
      return sb.ToString();
    }

    /// <summary>
    /// Binds the operation arguments.
    /// </summary>
    public void Bu(IExecutionContext property) {
      
      recordId = property.gB("id");
      subKey = property.gB("subkey");
      subId = property.gB("subid");
      // ResponseOnly is optional. CodecHelper.h receives it with false as its second argument, and
      // the result is kept in the base field n.
      n = CodecHelper.h(property.gB("ResponseOnly"), false);
      // Validation follows all reads, so a missing id throws GpException before t and J run.
      if(CodecHelper.pe(recordId)) throw new GpException("Id is null or empty");
      
      t(property);
      
      J();
    }
	/// <summary>
	/// {0} takes k, {1} the escaped id, {2} Y() after the key element, and {3} the optional sub-key
	/// fragment before the Id line. The key element name is fixed here, unlike in delete, and there
	/// is no H slot.
	/// </summary>
	static string getByKeyTemplate = "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n{3}    <a:Id>{1}</a:Id>\r\n  </key>\r\n{2}</Get{0}ByKey>";

	/// <summary>
    /// Builds the request sent to Dynamics GP.
    /// </summary>	
	protected internal override void gF() {
      string subkey = "";
      // Same rule as in DeleteRecordOperation: the fragment needs both values, and only subId is
      // escaped.
      if (!(CodecHelper.pe(subKey) || CodecHelper.pe(subId))) {
        subkey = string.Format(N, subKey, SecurityElement.Escape(subId));
      }
      
	  base.W = string.Format(getByKeyTemplate, k, SecurityElement.Escape(recordId), Y(), subkey);
	}
	
	/// <summary>
    /// Sets the results set returned from Dynamics GP.
    /// </summary>
	protected internal override void gB() {
	  // Takes rootNode.q(0) as ds and writes each entry reached through ds.q(i), with its ds.Y(i)
	  // index, as a top-level key with an empty prefix. The loop bound comes from ds.m().b().
	  ResultNode ds = this.rootNode.q(0);
      int fieldsCount = ds.m().b();
	  for(int i = 0; i < fieldsCount; i++) {
		WriteNode("", ds.q(i), ds.Y(i));
	  }
	  
	  // When cbm is set, j and the positions just after <a:Lines> and at </a:Lines> are passed to
	  // TextUtil.Y, and the result is written as k plus LineAggregate. The +9 skips the nine
	  // characters of the opening tag, so for j = x<a:Lines>AB</a:Lines> start is 10 and stop is
	  // 12. The stop > start test means empty Lines content writes nothing.
	  if(cbm) {
	    int startLineIdx = j.IndexOf("<a:Lines>") + 9;
	    int stopLineIdx = j.IndexOf("</a:Lines>");
	    if(startLineIdx != -1 && stopLineIdx != -1 && stopLineIdx > startLineIdx){
	      ResultWriter.yv(k + "LineAggregate", TextUtil.Y(j, startLineIdx, stopLineIdx));
        }
	  }
	  // Lj follows every write for the record, including the optional aggregate.
	  ResultWriter.Lj();
	}

    /// <summary>
    /// Flattens one node recursively into underscore-joined output keys. The key is ds.cbp, with i
    /// appended only when i is not zero, so a node named Line gives Line at index 0 and Line1 at
    /// index 1. Each name/value pair from V() and t() is written as prefix+key+_+name. Children
    /// recurse with prefix+key+_, so a child Name under Customer yields Customer_Name.
    /// </summary>
    void WriteNode(string property, ResultNode ds, int i) {
      string fieldkeyname = ds.cbp + (i == 0 ? "" : ""+i);
      DigestCollection fieldsName = ds.V();
      DigestCollection fields = ds.t();
      int fieldsCount = fieldsName.b();
      for (int fieldsidx = 0; fieldsidx < fieldsCount; fieldsidx++) {
        string fieldName = (string)fieldsName.m(fieldsidx);
        string fieldValue = (string)fields.m(fieldsidx);
        // A value containing a colon, such as a:Item, is replaced by TextUtil.w called with the
        // position after its first colon. A value with no colon is written unchanged.
        int fieldXsiTypeTagIndex = fieldValue.IndexOf(":");
        if(fieldXsiTypeTagIndex != -1){
          fieldValue = TextUtil.w(fieldValue, fieldXsiTypeTagIndex + 1);
        }
        ResultWriter.yv(property + fieldkeyname+"_"+fieldName, fieldValue);
      }

      int dsLength = ds.m().b();
      // Only nodes without children write their own cbq. Nodes with children contribute through
      // their pairs and their descendants.
      if(dsLength == 0){
        ResultWriter.yv(property+fieldkeyname, ds.cbq);
      }
      for (int j = 0; j < dsLength; j++) {
        WriteNode(property + fieldkeyname + "_", ds.q(j), ds.Y(j));
      }
    }
  
    /// <summary>
    /// Fe advances rootNode to each newly opened node, so during parsing it tracks the innermost
    /// open node rather than the document root. Fu moves it back as elements close, and gB starts
    /// from where it is left once parsing ends.
    /// </summary>
    protected internal ResultNode rootNode = null;
    ResultNode currentNode = null;
    /// <summary>
    /// Text is handed to currentNode.l, so text arriving before any Fe call would meet a null
    /// currentNode.
    /// </summary>
    protected internal override void sx(string p) {
      currentNode.l(p);
    }

	protected internal override void Fe(string localname, bool b) {
	  // Returns at once when b is set, so such elements are neither created nor linked. This
	  // mirrors the isNamespace test in Fu.
	  if(b) return;
	  currentNode = new ResultNode(localname);
	  // Attributes are copied onto the new node in reader order, using AttributeReader.U() as the
	  // count and b(c) and k(c) for each name and value.
	  int attributesNiu = AttributeReader.U();
	  for(int c=0;c<attributesNiu;c++){
	    string localName = AttributeReader.b(c);
	    string value = AttributeReader.k(c);
	    currentNode.R(localName, value);
	  }
	  
	  // The first element has nothing to attach to. Every later one is linked with h on the
	  // current rootNode and with G on the new node before becoming rootNode itself.
	  if(rootNode != null) {
	    rootNode.h(currentNode);
	    currentNode.G(rootNode);
	  }
	  rootNode = currentNode;
	}
	
	protected internal override void Fu(string p1, bool isNamespace) {
		if (isNamespace) return;
		
		// When J() is null, both fields stay on the node being closed, so that node remains as
		// rootNode after its end tag.
		if(currentNode.J()!= null){
		  rootNode = currentNode.J();
		  currentNode = rootNode;
		}
	}
  };
  
/// <summary>
/// Utility for Results Criteria method.
/// </summary>
  class GetRecordListOperation : GpOperationBase, IOperation {
	
    /// <summary>
    /// Raw criteria markup, placed unescaped into {1} of the list request.
    /// </summary>
    string criteria = "";
    
    /// <summary>
    /// Gets the input and output name and required and optional input description.
    /// </summary>
    public string Fx() {
      // criteria is the only required operation-specific input. The wildcard output reflects that
      // keys are built from element paths in the response.
      TextBuilder sb = new TextBuilder();
      
      sb.sK("<rsb:info desc='Get records in Dynamics GP.'>");
      sb.sK(GpOperationBase.X);
      sb.sK(GpOperationBase.E);
      sb.sK(GpOperationBase.s);
      sb.sK(GpOperationBase.cbg);
      sb.sK(GpOperationBase.Q);
      
      sb.sK("<input name='criteria' desc='A xml document that specifies which records are returned.' required='true'/>");
      sb.sK("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
      sb.sK("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
      sb.sK("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
      sb.sK("<output name='*' desc='Output of the criteria.' />");

      
      sb.sK("</rsb:info>");
      
      return sb.ToString();
    }

    /// <summary>
    /// Binds the operation arguments.
    /// </summary>
    public void Bu(IExecutionContext property) {
      criteria = property.gB("criteria");
      // An empty criteria throws before t and l run.
      if (CodecHelper.pe(criteria)) throw new GpException("Criteria is null or empty.");
      
      t(property);
      
      l();
    }

	/// <summary>
	/// {0} takes k, {1} the raw criteria and {2} Y(). Unlike create and delete, there is no H slot.
	/// </summary>
	static string getListTemplate = "<Get{0}List xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}</Get{0}List>";
	/// <summary>
    /// Builds the request sent to Dynamics GP.
    /// </summary>	
	protected internal override void gF() {
      W = string.Format(getListTemplate, k, criteria, Y());
	}

    /// <summary>
    /// fieldPath holds the underscore-joined names of open elements below the current record. depth
    /// counts every opened element not skipped by b, including the ListResult and ListResponse
    /// wrappers.
    /// </summary>
    string fieldPath = "";
    int depth = 0;
	protected internal override void Fe(string localname, bool b) {
      if (b) return;

      // depth is raised before the wrapper check so wrappers still count. Fu lowers it for them
      // too, keeping opening and closing counts balanced.
      depth++;
      
      // Names ending in ListResult or ListResponse never enter fieldPath. With wrappers at depths
      // 1 and 2, each record element sits at depth 3.
      if(localname.EndsWith("ListResult") || localname.EndsWith("ListResponse")){
        return;
      }

      // Depth 3 starts a new record and clears the path. Deeper elements extend it, so a City
      // inside an Address inside a record gives Address_City.
      if (depth == 3) {
        fieldPath = "";
      }else{
        if(fieldPath.Equals("")){
          fieldPath = localname;
        }else{
          fieldPath = fieldPath + "_" + localname;
        }
      }
    }

	protected internal override void Fu(string p, bool b) {
      if (b) return;
      
      // Closing a depth-3 element ends the record, so Lj is called once per record.
      if (depth == 3) {
		ResultWriter.Lj();
      }else{
        // A path equal to the closing name was one segment long and is cleared outright; otherwise
        // the trailing "_name" suffix is removed, leaving earlier segments untouched.
        if(fieldPath.Equals(p)){
          fieldPath = "";
        }else if(fieldPath.EndsWith("_" + p, StringComparison.Ordinal)){
          // For fieldPath Address_City and p City, the length of 12 minus 4 minus 1 keeps 7
          // characters, which is Address.
          fieldPath = fieldPath.Substring(0, fieldPath.Length - p.Length - 1);
        }
      }
      // The decrement comes last so the depth test above sees the level of the element being
      // closed.
      depth--;
    }


	/// <summary>
	/// Each text value is written under the current fieldPath. Text lying directly inside a record
	/// element is written with an empty key.
	/// </summary>
	protected internal override void sx(string p){
      ResultWriter.yv(fieldPath, p);
    }
  };
}
