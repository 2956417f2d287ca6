/*
 * MimeSignedMessage parses a received MIME message, first inflating a Content-Encoding body when
 * asked to. It keeps the headers, the data, the first text part, the first
 * disposition-notification part, and the Received-Content-MIC and Original-Message-ID read from
 * that notification. For multipart/signed content it records the protocol parameter and then
 * reparses the first part in place of the whole message, so the part scans run over the signed
 * content. The public five-argument constructor instead takes these values directly and only
 * parses the header list.
 */
using System;
using System.Data.Common;

using System.Collections.Generic;
using System.Text;

namespace ConnectionProperties {
  using System;
  using System.Collections.Generic;

sealed class MimeSignedMessage : AuthenticationBase2
{
 string notification="";
  string text="";
  string receivedMic="";
  string originalMessageId="";
  string headers="";
  byte[] data= ArrayDefaults.U;
  string userData="";
    bool signed=false;
  string signatureProtocol="";
  ObjectList headerList = new ObjectList();
  int state =0;
public MimeSignedMessage()
{
}
internal MimeSignedMessage(string messageHeaders, byte[] messageData, bool decode)
{
   // Decoding runs only when requested and StringUtil.qR returns false for the headers. If
   // inflation fails, the original headers and data are kept unchanged.
   if(decode && !StringUtil.qR(messageHeaders))
    {
     ObjectList fields= new ObjectList();
     HeaderReader.ParseHeaders(fields, messageHeaders);
     HeaderField field=HeaderReader.FindHeader(fields, "Content-Encoding");
     if(field !=null)
      {
          ByteAccumulator inflated= new ByteAccumulator();
     
       if(As2MessageSender.InflateContent(messageData, field.g() , inflated)  )
       {
          // After inflating, the Content-Encoding field is removed and Content-Length is rewritten
          // to the new byte count, so the formatted headers describe the decoded data.
          messageData = inflated.F();
          fields.BJ(field);
          field = HeaderReader.FindHeader(fields, "Content-Length");
          if(field !=null)
          {
              field.a(messageData.Length + "");
          }
          messageHeaders = HeaderReader.Format(fields);
       }
      }
    }
headers=messageHeaders;
data=messageData;

MimeMessage message = new MimeMessage(null, new object());
  message.SetPartText(headers);
  message.SetPartData(data);
  message.x();
  // After parsing, the headers field is replaced with the value returned by GetPartCharset, and
  // the multipart/signed test below runs on that value.
  headers = message.GetPartCharset();
this.headerList.Clear();
this.headerList.AddRange(message.GetHeaders());

signed=headers.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal)!= -1;

  if(signed)
  {
     this.signatureProtocol="";
      
     ObjectList fields= new ObjectList();
     HeaderReader.ParseHeaders(fields, headers);
       string contentType = CertificateSigner.a(fields, "Content-Type");
       
      // The parameters are taken from after the first ';'. With no ';', IndexOf gives -1, so the
      // start index is 0 and the whole value is parsed.
      contentType = StringUtil.DB(contentType, contentType.IndexOf(";", StringComparison.Ordinal) +1 );
      ObjectList parameters= ContentParameter.a(contentType);
     
     int i=0;
     while(i< parameters.Count)
     {
      ContentParameter parameter = (ContentParameter)(parameters[i]) ;
      // If protocol appears more than once, the last occurrence wins.
      if(parameter.K("protocol"))
      {
       
       this.signatureProtocol=parameter.s();
      }
      i++;
     }
     message.GetPartBytes(0);
    // Part 0's text and data replace the message content and x() is called again, so the scans
    // below walk the parts of the signed body.
    Handler part = message.SetTimeoutValue(0);
     message.SetPartText(part.j());
    message.SetPartData(part.Z());
  message.x();
  }

int index=0;
  while(index < message.GetParts().Count)
  {
   message.GetPartBytes(index);
   index++;
  }

 index=0;
  while(index < message.GetParts().Count)
  {
      // Only the first part whose lower-cased type starts with "text/" is kept, because the loop
      // stops there.
      if(message.SetTimeoutValue(index).y().ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("text/", StringComparison.Ordinal))
      {
        this.text= StringUtil.nR(message.SetTimeoutValue(index).Z());
        break;
      }
   index++; 
  }

 index=0;
  while(index < message.GetParts().Count)
  {
      if(message.SetTimeoutValue(index).y().ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("message/disposition-notification"))
     {
        this.notification= StringUtil.nR(message.SetTimeoutValue(index).Z());
        break;
  }
   index++; 
  }

 ObjectList notificationFields=new ObjectList();
HeaderReader.ParseHeaders(notificationFields, notification);
 receivedMic= CertificateSigner.a(notificationFields, "Received-Content-MIC");
 
 string messageId = CertificateSigner.a(notificationFields, "Original-Message-ID");
 int start = 0;
 int end = messageId.Length;
 // A leading '<' on the message id is skipped.
 if(messageId.StartsWith("<", StringComparison.Ordinal))
 {
     start=start+1;
 }

 if(messageId.StartsWith("<", StringComparison.Ordinal))
 {
     end=end-1;
 }

 originalMessageId= StringUtil.wt(messageId, start, end);
}
  
public MimeSignedMessage(string messageHeaders, byte[] messageData, string messageNotification, string messageText, string mic)
{
  this.headers=messageHeaders;
    this.data=messageData;
    this.notification=messageNotification;
    this.text=messageText;
    this.receivedMic=mic;
    ParseHeaderList();
}
  public string GetHeader()
  {
      string result= headers;
      return result;
  }
  public byte[] GetData()
  {
      byte[] result= data;
      return result;
  }

  public string GetNotification()
  {
      string result= notification;
      return result;
  }
  
  public string GetOriginalMessageId()
  {
      string result= originalMessageId;
      return result;
  }
  
  public bool IsMultipartSigned()
  {
      bool result= signed;
      return result;
  }
  
  public string GetSignatureProtocol()
  {
      string result= this.signatureProtocol;
      return result;
  }

  public void SetUserData(string value)
  {
      userData=value;
    }
  public string GetUserData()
  {
      string result= this.userData;
      return result;
  }
  /// <summary>
  /// The list is rebuilt from the headers field and stays empty when qR returns true for it.
  /// </summary>
  private void ParseHeaderList()
  {
  	headerList.Clear();
  	if(!StringUtil.qR(headers))
  	{
  		HeaderReader.ParseHeaders(headerList, headers);
  	}
  }

}
}
