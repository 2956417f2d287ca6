/*
 * Builds WS-Security SOAP request envelopes and opens encrypted response bodies. The constructor
 * stores the header values, makes fresh ids and timestamps, and re-serializes the body through the
 * parser callbacks N, cV and m into m__stb_body. I() then takes one of two paths. With the
 * security context flag set, it signs only the timestamp with the client token. Otherwise it
 * derives a signing key and an encryption key from random nonces, signs six envelope parts, and
 * encrypts both the signature and the body. GetReference adds each digest to
 * m__saveSignatureElements, and I() rebuilds its Reference elements from those entries, so the
 * signing call must come before each reference loop. x() uses the same key generator to decrypt a
 * response body.
 */
using System;
using System.Security.Cryptography;

namespace welleFen
{
	/// <summary>
	/// Build the Secure SOAP header for an HTTPS request.
	/// </summary>
	internal class CtG : XK
	{
		/// <summary>
		/// Field initializers have already run when this body starts, so m__stb_body and
		/// m__nNamespace are ready before RemoveUnwantedNodes drives the callbacks that append to
		/// them.
		/// </summary>
		public CtG(System.String str_key, System.String str_to_header, System.String str_action_header, System.String str_url, System.String str_action_response_header, System.String str_body, bool b__enableSecurityContext)
		{
			// The bytes obtained from str_key are the single secret behind both signing paths:
			// they are used directly in security context mode and feed the derived key generator
			// otherwise.
			m__keyClientToken = CEt.tS(str_key);
			m__str_to_header = str_to_header;
			m__str_action_header = str_action_header;
			m__str_crm_org_url = str_url;
			m__str_action_response_header = str_action_response_header;
			_enableSecurityContext__2 = b__enableSecurityContext;
      // m__str_body holds the re-serialized inner content. Both modes embed it, the full mode
      // encrypts it, and GetSignature digests it, so it must be set before I() runs.
      m__str_body = this.RemoveUnwantedNodes(str_body);

			// The ids are new for each instance. The action id becomes the MessageID. The
			// timestamp id becomes the Timestamp u:Id in the full envelope and is the last signed
			// reference, so the envelope and the signature stay in step.
			m__str_action_id = "urn:uuid:" + System.Guid.NewGuid().ToString();
			m__str_timestamp_id = "uuid-" + System.Guid.NewGuid().ToString() + "-4";
			// Entry 0 is used below as Created and entry 1 as Expires; both get a trailing Z here,
			// once, so every template and digest sees the same text.
			m__str_timestamp_dates = Cty.C();
			m__str_timestamp_dates[0] = m__str_timestamp_dates[0] + "Z";
			m__str_timestamp_dates[1] = m__str_timestamp_dates[1] + "Z";
			// Every key derived in I() and x() comes from this one generator seeded with the
			// client token, so a response can be opened only by the instance set up with the
			// matching key.
			m__derivedKeyGen = new DerivedKeyGenerator(m__keyClientToken);
			// Collects the base64 digests in the order GetReference computes them; the reference
			// loops in I() read them back by position.
			m__saveSignatureElements = new Cid();
		}

		//%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    //  I
    /// <summary>
	  /// Builds the complete secured SOAP envelope for the request.
	  /// </summary>
    /// <returns>The secured SOAP envelope.</returns>
    //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    public System.String I()
    {

      // Any failure in either path, including exceptions already raised by the signature helpers,
      // is wrapped again by CGG.g under the same exception name.
      try
      {
				// In security context mode the body stays in clear text. Only the Timestamp with
				// u:Id _0 is signed, and the client token is used directly as the key.
				if (_enableSecurityContext__2)
        {
          // Create the array of references to elements to sign
					System.String[] elements_to_sign = new System.String[] { "#_0" };
          // GetTimestampSignature calls GetReference once, so position 0 of
          // m__saveSignatureElements holds that Timestamp digest when the loop below runs.
          System.String xml_signature = this.GetTimestampSignature(elements_to_sign, m__keyClientToken);
          
          System.String str_references = "";
          for (int i = 0;i < elements_to_sign.Length;++i)
          {
            // Pairs each reference URI with the digest stored at the same position, giving the
            // outer Signature the same digests that went into the signed SignedInfo.
            str_references = str_references + System.String.Format(REFERENCE_ELEMENT, new System.Object[] { (System.Object)elements_to_sign[i], (System.Object)m__saveSignatureElements.n(i).ToString() });
          }
          
          // Placeholder {2} becomes the KeyInfo reference URI. m__str_to_header also fills the
          // SecurityContextToken u:Id below, so KeyInfo points at that token.
          System.String soap_signature = System.String.Format(SOAP_HEADER_SIGNATURE_ELEMENT, new System.Object[] { (System.Object)str_references, (System.Object)xml_signature, (System.Object)m__str_to_header });
          // The SHORT template mapping is: {0} Action, {1} MessageID, {2} To, {3} and {4} Created
          // and Expires, {5} token id, {6} Identifier (m__str_action_header), {7} the Signature,
          // and {8} the clear body.
          System.String str_header_result = System.String.Format(STANDARD_SECURE_ENVELOPE_XML_SHORT, new System.Object[] { (System.Object)this.m__str_action_response_header, (System.Object)m__str_action_id, (System.Object)m__str_crm_org_url, (System.Object)m__str_timestamp_dates[0], (System.Object)m__str_timestamp_dates[1], (System.Object)m__str_to_header, (System.Object)m__str_action_header, (System.Object)soap_signature, (System.Object)m__str_body });
          return str_header_result;
        }

        // site derived keys

        byte[] site_derived_key_1 = NewRandomBytes(16);
        // Two separate 16-byte nonces are used. Both are written into the envelope as the
        // DerivedKeyToken nonces {7} and {8}, so the receiver can derive the same two keys.
        byte[] site_derived_key_2 = NewRandomBytes(16);

        // Compute the derived keys (part of the Key Protection protocol)
        // The signing key is 24 bytes long.

        byte[] derived_key_1 = m__derivedKeyGen.GetDerivedKey(LABEL_KEY, site_derived_key_1, 24 * 8);

        // The encryption key is 32 bytes long (256-bit symmetric key).

        byte[] derived_key_2 = m__derivedKeyGen.GetDerivedKey(LABEL_KEY, site_derived_key_2, 256);

        // Create the array of references to elements to sign
				System.String[] str_to_sign = new System.String[] { "#_2", "#_4", "#_5" , "#_6" , "#_7", "#" + m__str_timestamp_id};
        // The six URIs must keep this order, because GetSignature pairs them by index with its
        // fixed list: body, Action, MessageID, ReplyTo, To, Timestamp. derived_key_1 is 24 bytes
        // (24 * 8 = 192 bits), matching the Length 24 declared for token _0.
        System.String xml_signature_2 = this.GetSignature(str_to_sign, derived_key_1);
        
        System.String str_references_2 = "";
        for (int i = 0;i < str_to_sign.Length;++i)
        {
          // GetSignature stored six digests, so positions 0 to 5 match the six URIs here.
          str_references_2 = str_references_2 + System.String.Format(REFERENCE_ELEMENT, new System.Object[] { (System.Object)str_to_sign[i], (System.Object)m__saveSignatureElements.n(i).ToString() });
        }
        
        // KeyInfo in SOAP_SIGNATURE_ELEMENT points to #_0, the 24-byte DerivedKeyToken, which
        // tells the receiver which key verifies this signature.
        System.String soap_signature_2 = System.String.Format(SOAP_SIGNATURE_ELEMENT, new System.Object[] { (System.Object)str_references_2, (System.Object)xml_signature_2 });

        // Format as a secure token
        byte[] derived_key_iv_elem_1 = NewRandomBytes(16);
        
        // The signature is not sent in clear. It goes through Com.P with a fresh 16-byte IV and
        // the 32-byte derived_key_2, and the result becomes the CipherValue of element _8 in the
        // header.
        System.String encrypted_sig_1 = Com.P(CEt.tj(soap_signature_2),
          derived_key_iv_elem_1,
          derived_key_2);
        
        // The Type suffix is Element, and {2} is empty because this element sits inside
        // o:Security, where the o prefix is already declared. KeyInfo names #_1, the token whose
        // nonce produces derived_key_2.
        System.String str_enc_elem_1 = System.String.Format(ENCRYPTED_DATA_ELEMENT, new System.Object[] { (System.Object)"_8", (System.Object)"Element", (System.Object)"", (System.Object)encrypted_sig_1 });

        // Encrypt the body with the same key and its own initialization vector
        byte[] derived_key_iv_elem_2 = NewRandomBytes(16);
        // The body gets its own IV, because reusing an IV under the same CBC key would make equal
        // plaintext prefixes show up as equal ciphertext.
        System.String encrypted_body = Com.P(CEt.tj(m__str_body),
            derived_key_iv_elem_2,
            derived_key_2);

        // The Type suffix is Content, and the o namespace is declared inline because the body lies
        // outside o:Security, where o is declared.
        System.String str_enc_elem_2 = System.String.Format(ENCRYPTED_DATA_ELEMENT, new System.Object[] { "_3", "Content", " xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"", encrypted_body });

        // Final merging
        System.String str_result = STANDARD_SECURE_ENVELOPE_XML;
        // The encrypted elements are inserted as text before String.Format runs, so they pass
        // through formatting too and must contain no brace characters.
        str_result = str_result.Replace("<EncryptedDataID8/>", str_enc_elem_1);
        // In the full template the {n} mapping is: {0} MessageID, {1} To, {2} Timestamp id, {3}
        // and {4} dates, {5} SecurityContextToken id, {6} Identifier, {7} and {8} the nonces, and
        // {9} Action.
        str_result = str_result.Replace("<EncryptedDataID3/>", str_enc_elem_2);

        // Create the final string using parameters

        System.String str_header = System.String.Format(str_result, new System.Object[] { 
          m__str_action_id, 
          this.m__str_crm_org_url, 
          m__str_timestamp_id,
          m__str_timestamp_dates[0],
          m__str_timestamp_dates[1],
          m__str_to_header,
          m__str_action_header,
          CEt.tK(site_derived_key_1),
          CEt.tK(site_derived_key_2),
          m__str_action_response_header});
        
        return str_header;
      }
      catch (System.Exception e__exception)
      {
        // The caught exception is passed to CEt.tb, and its result becomes the message of the
        // rethrown exception.
        throw CGG.g("CRM2011ServiceHandlerException", CEt.tb(e__exception), new System.Object[] { });
      }
    }

    //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    //  x
    /// <summary>
    /// Decrypts the body of an encrypted response envelope.
    /// </summary>
    /// <param name="string_dom_body">The response envelope.</param>
    /// <returns>The response envelope with a cleartext body.</returns>
    //%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%
    public System.String x(System.String string_dom_body)
    {
      
			// In security context mode I() never encrypts the body, so the response is passed back
			// without inspection.
			if (_enableSecurityContext__2)
        return string_dom_body;

      // Load the DOM
      Ctd dom_xml = new Ctd();
      // These two paths are the only ones read below: the DerivedKeyToken nonce and the body's
      // CipherValue.
      dom_xml.M("/Envelope/Header/Security/DerivedKeyToken/Nonce");
      dom_xml.M("/Envelope/Body/EncryptedData/CipherData/CipherValue");
      // When dom_xml.j reports false for the input, the envelope is returned as received.
      if (!dom_xml.j(string_dom_body))
      {
        return string_dom_body;
      }
      
      // Get the security information
      System.String string_nonce = dom_xml.u("/Envelope/Header/Security/DerivedKeyToken/Nonce", 1);
      // When the nonce text fails CEt.Kj, the response comes back unchanged and no key derivation
      // is attempted.
      if (!CEt.Kj(string_nonce))
      {
        return string_dom_body;
      }
      
      // Get the actual message content
      System.String string_encrypted_body = dom_xml.s("/Envelope/Body/EncryptedData/CipherData/CipherValue");
      // Under the aes256-cbc convention the envelopes declare, the first 16 bytes of the cipher
      // value are the IV. They are copied out here, and the whole buffer still goes to Com.q.
      byte[] bytes_encrypted_body = CEt.tS(string_encrypted_body);
      byte[] bytes_key_IV = new byte[16];
      
			Cil.C(bytes_encrypted_body, 
            0, 
            bytes_key_IV, 
            0, 
            16);
      
      // Stays empty only if decryption throws, and in that case the method rethrows instead of
      // returning it.
      System.String string_decrypt = "";
      // The key is re-derived with the nonce sent back by the service and a length of 256 bits (32
      // bytes), the same length as derived_key_2 in I().
      try
      {
        // Regenerate the key from the nonce
        byte[] bytes_derived_key = m__derivedKeyGen.GetDerivedKey(LABEL_KEY, CEt.tS(string_nonce), 256);
        
        // Decrypt the contents
        string_decrypt = Com.q(bytes_encrypted_body,
                               bytes_key_IV,
                               bytes_derived_key);
      }
			catch (System.Exception e__exception)
      {
        // The wrapped exception carries the text CEt.tb produces from the underlying error.
        throw CGG.g("CRM2011ServiceHandlerException", CEt.tb(e__exception), new System.Object[] { });
      }
      
      // Result
      System.String string_result = System.String.Format(STANDARD_CLEARTEXT_ENVELOPE_XML, new System.Object[]{string_decrypt});
      // The decrypted text goes into a fixed envelope with an empty header, so headers from the
      // response do not reach the caller.
      return string_result;
      
    }

    /// <summary>
	  /// Computes the signature over the body, addressing headers and timestamp.
	  /// </summary>
    /// <param name="str_elements_to_sign">References of the elements to sign.</param>
    /// <param name="key">The signing key.</param>
    /// <returns>The base64 encoded signature.</returns>
    private System.String GetSignature(System.String[] str_elements_to_sign, byte[] key)
    {
      // Exceptions inside, including array index errors, are replaced with one fixed exception
      // message.
      try
      {
        // Determine the reference list
        System.String[] str_reference_list = new System.String[str_elements_to_sign.Length];
                     
        // The list has exactly six fixed entries, but its length comes from the input. With fewer
        // than six URIs the assignments throw; with more, the extra entries stay null. Each entry
        // repeats the namespace declarations the sent element relies on, so that its digest
        // matches the one the receiver computes.
        str_reference_list[0] = "<s:Body xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_2\">" + GetDom(m__str_body) + "</s:Body>";
        str_reference_list[1] = "<a:Action xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_4\" s:mustUnderstand=\"1\">" + m__str_action_response_header + "</a:Action>";
        str_reference_list[2] = "<a:MessageID xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_5\">" + m__str_action_id + "</a:MessageID>";
        str_reference_list[3] = "<a:ReplyTo xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo>";
        str_reference_list[4] = "<a:To xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_7\" s:mustUnderstand=\"1\">" + m__str_crm_org_url + "</a:To>";
        // The id and dates must match the Timestamp written into the envelope character for
        // character, or the receiver's digest differs.
        str_reference_list[5] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"" + m__str_timestamp_id + "\"><u:Created>" + m__str_timestamp_dates[0] + "</u:Created><u:Expires>" + m__str_timestamp_dates[1] + "</u:Expires></u:Timestamp>";
            
        // Determine the SignedInfo
        System.String signed_info = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
        // Every GetReference call also adds its digest to m__saveSignatureElements, so this loop
        // sets the positions I() reads later.
        for (int i = 0; i < str_elements_to_sign.Length; ++i)
        {
          signed_info = signed_info + this.GetReference(str_reference_list[i], str_elements_to_sign[i]);
        }
          
        signed_info = signed_info + "</SignedInfo>";
          
        // Create the signature
        byte[] bytes_signature = Com.M(CEt.tj(signed_info), 
                                       key);

        // Convert to base64
        System.String str_signature = CEt.tK(bytes_signature);
                   
        return str_signature;
      }
			catch (System.Exception)
      {
        throw CGG.g("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.", new System.Object[] { });
      }
    }


    /// <summary>
	  /// Computes the signature over the timestamp only.
	  /// </summary>
    /// <param name="str_elements_to_sign">References of the elements to sign.</param>
    /// <param name="key">The signing key.</param>
    /// <returns>The base64 encoded signature.</returns>
    private System.String GetTimestampSignature(System.String[] str_elements_to_sign, byte[] key)
    {
      try
      {
        // Determine the SignedInfo
          System.String[] ss = new System.String[str_elements_to_sign.Length];
          // The u:Id is hard-coded to _0 to match the Timestamp in the SHORT template. Only index
          // 0 is filled, so str_elements_to_sign must hold exactly one URI.
          ss[0] = "<u:Timestamp xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" u:Id=\"_0\"><u:Created>" + m__str_timestamp_dates[0] + "</u:Created><u:Expires>" + m__str_timestamp_dates[1] + "</u:Expires></u:Timestamp>";

        // Uses the same SignedInfo prefix as GetSignature; only the reference set and the key
        // differ.
        System.String signed_info = "<SignedInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></CanonicalizationMethod><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"></SignatureMethod>";
        for (int i = 0; i < str_elements_to_sign.Length; ++i)
        {
          signed_info = signed_info + this.GetReference(ss[i], str_elements_to_sign[i]);
        }

        signed_info = signed_info + "</SignedInfo>";

        // Create the signature
        byte[] bytes_signature = Com.M(CEt.tj(signed_info),
                                       key);

        // Convert to base64
        System.String str_signature = CEt.tK(bytes_signature);

        return str_signature;
      }
			catch (System.Exception)
      {
        // The message mentions HTTPS, which separates this failure from the full-mode signature
        // failure in logs.
        throw CGG.g("CRM2011ServiceHandlerException", "The HTTPS XML Signature could not be built.", new System.Object[] { });
      }
    }


    /// <summary>
    /// Append the reference and digest of the given element to the string.
    /// </summary>
    /// <param name="str_element"></param>
    /// <param name="string_uri"></param>
    private System.String GetReference(System.String str_element, System.String string_uri)
    {

      // This has a side effect as well as a return value: the digest is stored before the
      // Reference text is built, so every call adds exactly one entry.
      try
      {
        // Create the contents hash
        byte[] bytes_contents_hash = Com.I(CEt.tj(str_element));
        System.String string_contents_hash = CEt.tK(bytes_contents_hash);
        // Save the contents hash
        this.m__saveSignatureElements.Add((System.Object)string_contents_hash);
              
        // The expanded end tags here form the text that gets signed, so changing the tag style
        // changes the SignatureValue.
        System.String string_reference = "<Reference URI=\"" + string_uri + "\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"></Transform></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"></DigestMethod><DigestValue>" + string_contents_hash + "</DigestValue></Reference>";
        return string_reference;
      }
			catch (System.Exception)
      {
        throw CGG.g("CRM2011ServiceHandlerException", "The HTTP XML signature could not be built.", new System.Object[] { });
      }
    }

    /// <summary>
    /// Only the soap:Body tags and the closing soap:Envelope are removed as literal text. What
    /// remains must still parse as XML, because the parse result becomes the stored body.
    /// </summary>
    private System.String RemoveUnwantedNodes(System.String str_xml_message)
    {

      str_xml_message = str_xml_message.Replace("</soap:Body>", "");
      str_xml_message = str_xml_message.Replace("<soap:Body>", "");
      str_xml_message = str_xml_message.Replace("</soap:Envelope>", "");
      
      // Re-serialize the remaining XML through the parser callbacks
      try
      {
        // m__xz must be assigned before parsing starts, because N reads attribute and namespace
        // data from it while parsing is in progress.
        m__xz = new Xz((XK)this);
        m__xz.W(false);
        m__xz.D(false);
        m__xz.YW("CacheContent=false");
				m__xz.YW("CheckPendingException=false");
				m__xz.YH(str_xml_message);
				// m__stb_body is never cleared, so this result is correct only for the single call
				// the constructor makes.
				return m__stb_body.ToString();
			}
			catch (System.Exception _exception)
      {
        // Any parsing failure surfaces as CEl, so a body that cannot be parsed stops construction.
        throw new CEl(_exception);
      }
    }

    /// <summary>
    /// Uses the platform's cryptographic random generator for every nonce and IV in I().
    /// </summary>
    private static byte[] NewRandomBytes(int length)
    {
      byte[] bytes = new byte[length];
      using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
      {
        rng.GetBytes(bytes);
      }
      return bytes;
    }

    /// <summary>
    /// Despite the parameter name, I() passes the body XML here. The return value is the text
    /// wrapped as the _2 Body for digesting.
    /// </summary>
    private static System.String GetDom(System.String string_transform_URI)
    {
      Xl _xl_1 = new Xl();
      _xl_1.W("TransformOptions=EXC_C14N");
			System.String str_dom = _xl_1.W("Transform=" + string_transform_URI);
			return str_dom;
		}

    //*****************************************************************************
    //  cV
    /// <summary>
	  /// Parser callback for character data.
	  /// </summary>
    /// <param name="chars"></param>
    //*****************************************************************************
    public void cV(byte[] chars)
    {
      // Any exception here is swallowed, so the affected text is silently left out of the body.
      try
      {
        System.String _string_1 = CEt.tq(chars);
        // Inside b:Query or b:PagingCookie, &quot; entities are turned back into literal quotes.
        // Text anywhere else is appended as delivered.
        if (m__in_query_tag || m__in_paging_tag)
        {
          _string_1 = _string_1.Replace("&quot;", "\"");
        }
        m__stb_body.Jk(_string_1);
      }
			catch (System.Exception)
      {
      }
    }

    public void cJ(System.String strName)
    {
    }

    //*****************************************************************************
    //  m
    /// <summary>
	  /// Parser callback for the end of an element.
	  /// </summary>
    /// <param name="strURI"></param>
    /// <param name="strLocalName"></param>
    /// <param name="strName"></param>
    /// <param name="empty"></param>
    //*****************************************************************************
    public void m(System.String strURI, System.String strLocalName, System.String strName, System.Boolean empty)
    {
			// Names are compared including their prefix, so the same element under another prefix
			// does not reset the flags.
			if (strName.Equals("b:Query"))
			{
				m__in_query_tag = false;
			}
			if (strName.Equals("b:PagingCookie"))
			{
				m__in_paging_tag = false;
			}
      // An empty element was already closed with /> in N, so writing an end tag here would
      // duplicate it.
      if (empty)
      {
        return;
      }
      else
      {
				m__stb_body.Jk("</").Jk(strName).Jk(">");
      }
    }

    public void ch(System.String strName)
    {
    }

    public void fA(int nValue, System.String strName)
    {
    }

    public void fl(
      System.String chars, 
      System.String[] saTable)
    {
    }

    public void cR(System.String strName)
    {
    }

    public void cX(System.String strName)
    {
    }

    public void cS(System.String strName)
    {
    }

    public void fO(System.String strName, System.String strValue)
    {
    }

    //*****************************************************************************
    //  N
    /// <summary>
	  /// Parser callback for the start of an element.
	  /// </summary>
    /// <param name="strURI"></param>
    /// <param name="strLocalName"></param>
    /// <param name="strName"></param>
    /// <param name="empty"></param>
    //*****************************************************************************
    public void N(
      System.String strURI, 
      System.String strLocalName, 
      System.String strName, 
      bool empty)
    {
			// The flags are set before the start tag is written, so cV sees them for all text
			// inside these elements.
			if (strName.Equals("b:Query"))
			{
				m__in_query_tag = true;
			}
			if (strName.Equals("b:PagingCookie"))
			{
				m__in_paging_tag = true;
			}
			m__stb_body.Jk("<").Jk(strName);
			System.Int32 _nAttrCount = m__xz.a();
      // Attribute values are written between double quotes exactly as obtained, without escaping
      // in this loop.
      for (System.Int32 _nIndex = 0; _nIndex < _nAttrCount; ++_nIndex)
      {
				m__stb_body.Jk(" ");
        System.String _strPrefix = m__xz.F(_nIndex);
				if (!_strPrefix.Equals(""))
				{
					m__stb_body.Jk(_strPrefix).Jk(":");
				}
				m__stb_body.Jk(m__xz.u(_nIndex));

				m__stb_body.Jk("=\"");

				m__stb_body.Jk(m__xz.C(_nIndex));

				m__stb_body.Jk("\"");
      }
      
			// m__nNamespace counts the declarations already written. For example, if the first
			// element reports 2, indices 0 and 1 are written and the count becomes 2; a child
			// reporting 3 writes only index 2.
			System.Int32 _nXmlns = m__xz.W();
      if (_nXmlns > m__nNamespace)
      {
        for (System.Int32 _nIndex = m__nNamespace; _nIndex < _nXmlns; ++_nIndex)
        {

					m__stb_body.
						Jk(" ").
						Jk("xmlns");

					System.String _strNS = m__xz.L(_nIndex);
					// An empty prefix produces a default xmlns declaration.
					if (!_strNS.Equals(""))
					{
						m__stb_body.Jk(":").Jk(_strNS);
					}

					m__stb_body.Jk("=\"").Jk(m__xz.H(_nIndex)).
						Jk("\"");
        }
        m__nNamespace = _nXmlns;
      }
      if (empty)
      {
        m__stb_body.Jk("/>");
      }
      else
      {
        m__stb_body.Jk(">");
      }

    }

    public void fz(System.String strName, System.String strValue)
    {
    }
    
    /// <summary>
    /// This label goes into every key derivation in I() and x(), so it must match what the service
    /// uses.
    /// </summary>
    private static byte[] LABEL_KEY = new byte[]{};
    private System.String c_known_nonce = "871CjXAloRv/Q3hUnom80A==";
    /// <summary>
    /// Only ever increases, so each namespace declaration is written once, on the first element
    /// after it appears.
    /// </summary>
    private System.Int32 m__nNamespace = 0;
    private System.Boolean _enableSecurityContext__2 = false;
		/// <summary>
		/// Receives the whole re-serialized body; its text becomes m__str_body.
		/// </summary>
		private CmV m__stb_body = new CmV();
    /// <summary>
    /// The two flags limit the &amp;quot; replacement in cV to text inside b:Query and
    /// b:PagingCookie.
    /// </summary>
    private System.Boolean m__in_query_tag = false;
    private System.Boolean m__in_paging_tag = false;
    private System.String m__str_crm_org_url;
    private System.String m__str_timestamp_id;
    /// <summary>
    /// Positions in this list line up with the URI order of the most recent signing call.
    /// </summary>
    private Cid m__saveSignatureElements;
    private System.String m__str_action_header;
    private System.String m__str_action_response_header;
    private System.String[] m__str_timestamp_dates;
    private System.String m__str_to_header;
    private System.String m__str_action_id;
    private System.String m__str_body;
    private byte[] m__keyClientToken;
    private DerivedKeyGenerator m__derivedKeyGen;
    private Xz m__xz;
    
    /// <summary>
    /// &lt;EncryptedDataID8/&gt; and &lt;EncryptedDataID3/&gt; are plain markers that I() replaces
    /// before String.Format fills {0} to {9}.
    /// </summary>
    private static System.String STANDARD_SECURE_ENVELOPE_XML = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\" u:Id=\"_4\">{9}</a:Action><a:MessageID u:Id=\"_5\">{0}</a:MessageID><a:ReplyTo u:Id=\"_6\"><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\" u:Id=\"_7\">{1}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"{2}\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken><c:DerivedKeyToken u:Id=\"_0\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Offset>0</c:Offset><c:Length>24</c:Length><c:Nonce>{7}</c:Nonce></c:DerivedKeyToken><c:DerivedKeyToken u:Id=\"_1\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><o:SecurityTokenReference><o:Reference URI=\"#{5}\"/></o:SecurityTokenReference><c:Nonce>{8}</c:Nonce></c:DerivedKeyToken><e:ReferenceList xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:DataReference URI=\"#_3\"/><e:DataReference URI=\"#_8\"/></e:ReferenceList><EncryptedDataID8/></o:Security></s:Header><s:Body u:Id=\"_2\"><EncryptedDataID3/></s:Body></s:Envelope>";
    /// <summary>
    /// Placeholder {7} receives the whole outer Signature element inside o:Security, and {8}
    /// receives the clear body.
    /// </summary>
    private static System.String STANDARD_SECURE_ENVELOPE_XML_SHORT = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\"><s:Header><a:Action s:mustUnderstand=\"1\">{0}</a:Action><a:MessageID>{1}</a:MessageID><a:ReplyTo><a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address></a:ReplyTo><a:To s:mustUnderstand=\"1\">{2}</a:To><o:Security s:mustUnderstand=\"1\" xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><u:Timestamp u:Id=\"_0\"><u:Created>{3}</u:Created><u:Expires>{4}</u:Expires></u:Timestamp><c:SecurityContextToken u:Id=\"{5}\" xmlns:c=\"http://schemas.xmlsoap.org/ws/2005/02/sc\"><c:Identifier>{6}</c:Identifier></c:SecurityContextToken>{7}</o:Security></s:Header><s:Body>{8}</s:Body></s:Envelope>";

    private static System.String SOAP_SIGNATURE_ELEMENT = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference xmlns:o=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\"><o:Reference URI=\"#_0\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/dk\"/></o:SecurityTokenReference></KeyInfo></Signature>";
    /// <summary>
    /// Uses self-closing tags, unlike GetReference; the signed value is computed over the
    /// GetReference form.
    /// </summary>
    private static System.String REFERENCE_ELEMENT = "<Reference URI=\"{0}\"><Transforms><Transform Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>{1}</DigestValue></Reference>";
    private static System.String SOAP_HEADER_SIGNATURE_ELEMENT = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/2001/10/xml-exc-c14n#\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#hmac-sha1\"/>{0}</SignedInfo><SignatureValue>{1}</SignatureValue><KeyInfo><o:SecurityTokenReference><o:Reference URI=\"#{2}\" ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/sc/sct\"/></o:SecurityTokenReference></KeyInfo></Signature>";
    /// <summary>
    /// {0} is the element Id, {1} the Type suffix, {2} an optional attribute on
    /// SecurityTokenReference, and {3} the cipher value. Every element built from it references key
    /// token _1.
    /// </summary>
    private static System.String ENCRYPTED_DATA_ELEMENT = "<e:EncryptedData Id=\"{0}\" Type=\"http://www.w3.org/2001/04/xmlenc#{1}\" xmlns:e=\"http://www.w3.org/2001/04/xmlenc#\"><e:EncryptionMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#aes256-cbc\"/><KeyInfo xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><o:SecurityTokenReference{2}><o:Reference URI=\"#_1\"/></o:SecurityTokenReference></KeyInfo><e:CipherData><e:CipherValue>{3}</e:CipherValue></e:CipherData></e:EncryptedData>";
		/// <summary>
		/// Holds only the decrypted body in {0}; x() drops the response headers.
		/// </summary>
		private static System.String STANDARD_CLEARTEXT_ENVELOPE_XML = "<s:Envelope xmlns:a=\"http://www.w3.org/2005/08/addressing\" xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">  <s:Header>  </s:Header>  <s:Body>{0}  </s:Body></s:Envelope>";
  }

}
