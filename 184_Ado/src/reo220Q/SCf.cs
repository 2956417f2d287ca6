namespace reo220Q
{
	/// <summary>
	/// Base class for an SMTP Message
	/// </summary>
	internal sealed class SCf
	{
		/// <summary>
		/// Initializes a new instance of the message class.
		/// </summary>
		internal SCf() 
		{
			
		}

		/// <summary>
		/// Gets the using charset.
		/// </summary>
		public string b()
		{
			// All string fields start as "", so getters return null only if a setter stored null.
			return this.charset;
		}

		/// <summary>
		/// Sets the using charset.
		/// </summary>
		public void T(string value)
		{
			// T(string) sets the charset read by b(), not the value of any T getter.
			this.charset = value;
		}

		/// <summary>
		/// Gets the body using charset.
		/// </summary>
		public string s()
		{
			return this.bodyCharset;
		}

		/// <summary>
		/// Sets the body using charset.
		/// </summary>
		public void L(string value)
		{
			// L(string) sets the body charset read by s().
			this.bodyCharset = value;
		}
	
		/// <summary>
		/// Gets the inline content of the message. You must call SetBody before you call GetBody.
		/// </summary>
		/// <returns>The body of the message.</returns>
		public byte[] I()
		{
			// This returns the stored array reference, so changes to it alter this message's body.
			return this.content;
		}

		/// <summary>
		/// Sets the body of the message.
		/// </summary>
		/// <param name="value">The body of the message.</param>
		public void w(byte[] value)
		{
			// What is stored is the result of SOg.g for the value, and I() returns that result.
			this.content = SOg.g(value);
		}

		/// <summary>
		/// Gets the HTML string of the message. You must call SetBody before you call GetBody.
		/// </summary>
		public string c()
		{
			return this.html;
		}

		/// <summary>
		/// Sets the HTML string of the message.
		/// </summary>
		public void R(string value)
		{
			this.html = value;
		}

		/// <summary>
		/// Gets the Text string of the message. You must call SetBody before you call GetBody.
		/// </summary>
		public string e()
		{
			return this.text;
		}

		/// <summary>
		/// Sets the Text string of the message.
		/// </summary>
		public void g(string value)
		{
			// g(string) sets the text read by e(), while g() returns the message path.
			this.text = value;
		}

		/// <summary>
		/// Gets the attachment of the message
		/// </summary>
		public TWf v()
		{
			// This returns the live collection, so adding to it changes this message. The
			// collection starts empty.
			return this.attachments;
		}

		/// <summary>
		/// Sets the attachment of the message
		/// </summary>
		public void D(TWf value)
		{
			// D(TWf) sets the attachments read by v(), while D() returns the debug host.
			this.attachments = value;
		}

		/// <summary>
		/// Gets the message path with which an attachment will be displayed as a inlined object.
		/// </summary>
		public string g()
		{
			// g() returns the message path set by X(string), not the text set by g(string).
			return this.messagePath;
		}

		/// <summary>
		/// Sets the message path with which an attachment will be displayed as a inlined object.
		/// </summary>
		public void X(string value)
		{
			// X(string) sets the message path, while X() returns the decrypted password.
			this.messagePath = value;
		}

		/// <summary>
		/// Gets the encrypted password for decrypting the zip file of an attachment.
		/// </summary>
		/// <value>The encryption password.</value>
		public string m()
		{
			// The encrypted and decrypted passwords are stored independently, and setting one
			// never changes the other.
			return this.encryptedPassword;
		} 

		/// <summary>
		/// Sets the encrypted password for decrypting the zip file of an attachment.
		/// </summary>
		/// <param name="value">The encryption password.</param>
		public void y(string value)
		{
			this.encryptedPassword = value;
		}

		/// <summary>
		/// Gets the decrypted password for decrypting the zip file of an attachment.
		/// </summary>
		/// <value>The decryption password.</value>
		public string X()
		{
			// X() returns the value set by s(string), not the value set by X(string).
			return this.decryptedPassword;
		} 

		/// <summary>
		/// Sets the decrypted password for decrypting the zip file of an attachment.
		/// </summary>
		/// <param name="value">The decryption password.</param>
		public void s(string value)
		{
			// s(string) sets the decrypted password, while s() returns the body charset.
			this.decryptedPassword = value;
		}

		/// <summary>
		/// Skip attachment part when extracting MIME message
		/// </summary>
		public void u(int value)
		{
			// The skip flag is an int that defaults to 0.
			this.skipAttachment = value;
		}

		/// <summary>
		/// Gets the file type of an attachment.
		/// </summary>
		/// <value>The file type.</value>
		public string P()
		{
			// P() returns the attachment type set by v(string).
			return this.attachmentType;
		} 

		/// <summary>
		/// Sets the file type of an attachment.
		/// </summary>
		/// <param name="value">The file type.</param>
		public void v(string value)
		{
			// v(string) sets the attachment type, while v() returns the attachments.
			this.attachmentType = value;
		}

		/// <summary>
		/// Gets the sender.
		/// </summary>
		/// <value>The sender.</value>
		public string n()
		{
			return this.sender;
		}  

		/// <summary>
		/// Sets the sender.  This will be the origianl sender to read.
		/// </summary>
		/// <param name="value">The sender.</param>
		public void Z(string value)
		{
			this.sender = value;
		}

		/// <summary>
		/// Gets the _ mailer.
		/// </summary>
		/// <value>The _ mailer.</value>
		public string Q()
		{
			return this.mailer;
		}   

		/// <summary>
		/// Sets the _ mailer.
		/// </summary>
		/// <param name="value">The _ mailer.</param>
		public void pT(string value)
		{
			this.mailer = value;
		}

		/// <summary>
		/// Gets the _ author.
		/// </summary>
		/// <value>The _ author.</value>
		public string w()
		{
			// w() returns the author set by pL, while w(byte[]) sets the body.
			return this.author;
		}   

		/// <summary>
		/// Sets the _ author.
		/// </summary>
		/// <param name="value">The _ author.</param>
		public void pL(string value)
		{
			this.author = value;
		}

		/// <summary>
		/// Gets the _ debug host.
		/// </summary>
		/// <value>The _ debug host.</value>
		public string D()
		{
			// D() returns the debug host set by pw.
			return this.debugHost;
		}   

		/// <summary>
		/// Sets the _ debug host.
		/// </summary>
		/// <param name="value">The _ debug host.</param>
		public void pw(string value)
		{
			this.debugHost = value;
		}
		/// <summary>
		/// Gets the message sentid.
		/// </summary>
		/// <value>The message sentid.</value>
		public string sb()
		{
			return this.sentId;
		}   

		/// <summary>
		/// Sets the message sentid.
		/// </summary>
		/// <param name="value">The message sentid.</param>
		public void pR(string value)
		{
			this.sentId = value;
		}
		/// <summary>
		/// Gets the _ subject.
		/// </summary>
		/// <value>The _ subject.</value>
		public string ss()
		{
			return this.subject;
		}   

		/// <summary>
		/// Sets the _ subject.
		/// </summary>
		/// <param name="value">The _ subject.</param>
		public void pg(string value)
		{
			this.subject = value;
		}
		/// <summary>
		/// Sets the parent UID.
		/// </summary>
		/// <param name="value">The parent UID.</param>
		public void pD(string value)
		{
			this.parentUid = value;
		}   
		/// <summary>
		/// Gets a value indicating whether this message is test.
		/// </summary>
		/// <value><c>true</c> if test; otherwise, <c>false</c>.</value>
		public bool sY()
		{
			// isTest defaults to false until pX is called.
			return this.isTest;
		}   

		/// <summary>
		/// Sets a value indicating whether this message is test.
		/// </summary>
		/// <value><c>true</c> if test; otherwise, <c>false</c>.</value>
		public void pX(bool value)
		{
			this.isTest = value;
		}
		/// <summary>
		/// the content of the message to be sent. 
		/// </summary>
		private byte[] content = TfJ.cwm;

		/// <summary>
		/// skip extracing the attachment part
		/// </summary>
		private int skipAttachment = 0;
		/// <summary>
		/// the HTML version of the message to be sent. 
		/// </summary>
		private string html = "";
		/// <summary>
		/// the text version of the message to be sent. 
		/// </summary>
		private string text = "";
		/// <summary>
		/// Message path
		/// </summary>
		private string messagePath = "";
		/// <summary>
		/// encrypted password
		/// </summary>
		private string encryptedPassword = "";
		/// <summary>
		/// decrypted password for zip file
		/// </summary>
		private string decryptedPassword = "";
		/// <summary>
		/// attachment type
		/// </summary>
		private string attachmentType = "";
		/// <summary>
		/// sender from source
		/// </summary>
		private string sender = "";
		/// <summary>
		/// tag inserted to identify the message source
		/// </summary>
		private string mailer = "";
		/// <summary>
		/// tag inserted to identify the message author
		/// </summary>
		private string author = "";
		/// <summary>
		/// tag inserted to identify the message debug host 
		/// </summary>
		private string debugHost = "";
		/// <summary>
		/// tag inserted to identify the message sentid 
		/// </summary>
		private string sentId = "";
		/// <summary>
		/// parent UID of the message
		/// </summary>
		private string parentUid = "";
		/// <summary>
		/// tag inserted to identify the message subject
		/// </summary>
		private string subject = "";
		/// <summary>
		/// whether the message is a test
		/// </summary>
		private bool isTest;
		/// <summary>
		/// Using charset
		/// </summary>
		private string charset = "";

		/// <summary>
		/// Using charset in body
		/// </summary>
		private string bodyCharset = "";

		/// <summary>
		/// the collection of all attachments of the message to be sent. 
		/// </summary>
		private TWf attachments = new TWf();
	}

}
