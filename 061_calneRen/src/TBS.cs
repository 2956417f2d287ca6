/*
 * Fetches one record by key and flattens the returned XML into name/value pairs. kY reads id,
 * subkey, subid and ResponseOnly, rejects an empty id, passes the inputs to t and calls Hb; Hp
 * then fills KeyTemplate. During parsing, FQ builds a ResponseNode tree, Fi moves back up to the
 * parent and Le stores text on the most recent node, with currentNode and lastNode shared between
 * them as the cursor. Hd then writes every descendant of the top node's first child through
 * WriteNode. Its keys are joined with underscores, and repeated sibling names are numbered.
 */
using System;

namespace calneRen
{
   internal class TBS : TBc, UF
   {
      private string id;
      private string subKey;
      private string subId;
      /// <summary>
      /// Cursor for the element being built. After parsing it rests on the outermost node, because
      /// Fi never moves above a node that has no parent.
      /// </summary>
      protected internal ResponseNode currentNode = null;
      /// <summary>
      /// The node most recently created by FQ or moved back to by Fi; Le writes its text.
      /// </summary>
      private ResponseNode lastNode = null;
      private static string KeyTemplate = "<Get{0}ByKey xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\r\n  <key xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n{3}    <a:Id>{1}</a:Id>\r\n  </key>\r\n{2}</Get{0}ByKey>";
      public string FL()
      {
         TNG info = new TNG();
         info.Hi("<rsb:info desc='Get a record by key in Dynamics GP.'>");
         info.Hi(TBc.u);
         info.Hi(TBc.k);
         info.Hi(TBc.X);
         info.Hi(TBc.a);
         info.Hi(TBc.H);
         info.Hi("<input name='id' desc='The key id of the record is returned.' required='true'/>");
         info.Hi("<input name='subkey' desc='The sub key name related  to id.'/>");
         info.Hi("<input name='subid' desc='The sub id.'/>");
         info.Hi("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.Hi("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.Hi("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.Hi("<output name='*' desc='Output of the criteria.' />");
         info.Hi("</rsb:info>");
         string result = info.ToString();
         return result;
      }
      public void kY(TdN inputs)
      {
         this.id = inputs.Ck("id");
         this.subKey = inputs.Ck("subkey");
         this.subId = inputs.Ck("subid");
         this.chf = TSm.E(inputs.Ck("ResponseOnly"), false);
         if (TSm.Pn(this.id))
         {
            throw new TSG("Id is null or empty");
         }
         this.t(inputs);
         this.Hb();
      }
      protected internal override void Hp()
      {
         string subKeyXml = "";
         // The sub-key XML goes into slot {3}, before the Id, only when both subkey and subid are
         // set; otherwise that slot is empty.
         if (!TSm.Pn(this.subKey) && !TSm.Pn(this.subId))
         {
            subKeyXml = string.Format(TBc.q, this.subKey, this.subId);
         }
         this.c = string.Format(TBS.KeyTemplate, this.F, this.id, this.HM(), subKeyXml);
      }
      protected internal override void Hd()
      {
         // Relies on parsing having left currentNode at the top node. Its first child is treated
         // as the record, and that child's own name is left out of every key.
         ResponseNode root = this.currentNode.GetChild(0);
         int count = root.GetChildren().g();
         int i = 0;
         while (i < count)
         {
            this.WriteNode("", root.GetChild(i), root.GetChildIndex(i));
            i++;
         }
         // Offset 9 is the length of the a:Lines opening tag, so start points at the first
         // character after it. The extracted range is written under F followed by LineAggregate.
         if (this.A)
         {
            int start = this.B.IndexOf("<a:Lines>") + 9;
            int end = this.B.IndexOf("</a:Lines>");
            if (start != -1 && end != -1 && end > start)
            {
               this.w.wd(this.F + "LineAggregate", TNN.U(this.B, start, end));
            }
         }
         this.w.NV();
      }
      private void WriteNode(string prefix, ResponseNode node, int index)
      {
         // The first sibling with a given name keeps the bare name and later ones get their
         // occurrence number, giving Line, then Line1, then Line2.
         string name = node.Name + ((index == 0) ? "" : index.ToString());
         TcS names = node.GetAttributeNames();
         TcS values = node.GetAttributeValues();
         int i = 0;
         while (i < names.g())
         {
            string attributeName = (string)names.K(i);
            string attributeValue = (string)values.K(i);
            // Only values containing a colon are passed to TNN.t, together with the position just
            // after the first colon.
            int colon = attributeValue.IndexOf(":");
            if (colon != -1)
            {
               attributeValue = TNN.t(attributeValue, colon + 1);
            }
            // Attribute keys add an underscore and the attribute name; attribute type on Line1
            // under prefix Order_ gives Order_Line1_type.
            this.w.wd(prefix + name + "_" + attributeName, attributeValue);
            i++;
         }
         int childCount = node.GetChildren().g();
         // Only leaf nodes write their Text. A node with children contributes only its attributes
         // and its descendants.
         if (childCount == 0)
         {
            this.w.wd(prefix + name, node.Text);
         }
         i = 0;
         while (i < childCount)
         {
            // Children receive the full path plus an underscore, so Id under Key yields the key
            // Key_Id.
            this.WriteNode(prefix + name + "_", node.GetChild(i), node.GetChildIndex(i));
            i++;
         }
      }
      protected internal override void Le(string text)
      {
         // Text is stored on lastNode, which is the node opened most recently unless an end has
         // since moved it to the parent.
         this.lastNode.SetText(text);
      }
      protected internal override void FQ(string name, bool skip)
      {
         if (skip)
         {
            return;
         }
         // Attributes are copied from f by position when the element starts, so their order
         // matches the source.
         this.lastNode = new ResponseNode(name);
         int attributeCount = this.f.E();
         int i = 0;
         while (i < attributeCount)
         {
            string attributeName = this.f.S(i);
            string attributeValue = this.f.y(i);
            this.lastNode.AddAttribute(attributeName, attributeValue);
            i++;
         }
         // The first element finds no current node, so it becomes the parentless top of the tree.
         if (this.currentNode != null)
         {
            // AddChild records the occurrence index that WriteNode later appends to the name.
            this.currentNode.AddChild(this.lastNode);
            this.lastNode.SetParent(this.currentNode);
         }
         this.currentNode = this.lastNode;
      }
      protected internal override void Fi(string name, bool skip)
      {
         if (!skip)
         {
            // Ending the top node leaves both cursors unchanged, since that node has no parent.
            if (this.lastNode.GetParent() != null)
            {
               this.currentNode = this.lastNode.GetParent();
               this.lastNode = this.currentNode;
            }
         }
      }
      public TBS()
      {
      }
   }
}
