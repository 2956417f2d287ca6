using System;

namespace dbo200c
{
	/// <summary>
	/// Default IASyncCore
	/// </summary>
	/// <include file='Ops.xml' path='class[@name="THD"]/summary'/>	
	internal sealed class THD : fm 
	{
		/// <summary>
		/// A decoded text delta event callback, not used by this class.
		/// </summary>
		/// <param name="eventType">An event ID
		/// </param>
		/// <param name="parameter">A string parameter
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="X"]/*'/>
	  	public void X(int eventType, string parameter){
		}

		/// <summary>
		/// A "start-tag" event callback, not used by this class.
		/// </summary>
		/// <param name="tag">Start tag string
		/// </param>
		/// <param name="value">Attribute value
		/// </param>
		/// <param name="encoding">Character encoding (UTF-8, iso-8859-1, etc)
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="j"]/*'/>
	  	public void j(string tag, int value, string encoding){
		}

		/// <summary>
		/// A decoded text ended callback, not used by this class.
		/// </summary>
		/// <param name="eventType">The event type
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="K"]/*'/>
	  	public void K(int eventType){
		}

		/// <summary>
		/// A "end-tag" event callback, not used by this class.
		/// </summary>
		/// <param name="eventType">The event type
		/// </param>
		/// <param name="encoding">Character encoding (UTF-8, iso-8859-1, etc)
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="II"]/*'/>
	  	public void i(int eventType, string encoding){
		}

		/// <summary>
		/// An internal error was observed, not used by this class.
		/// </summary>
		/// <param name="code">Integer error code, 0 if success
		/// </param>
		/// <param name="description">String error description, null if success
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="K(II"]/*'/>
	  	public void K(int code, string description){
		}

		/// <summary>
		/// A new HTTP header was observed, not used by this class.
		/// </summary>
		/// <param name="name">The header name
		/// </param>
		/// <param name="value">The header value
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="s(SS"]/*'/>
	  	public void s(string name, string value){
		}

		/// <summary>
		/// A &lt;?, ?&gt; processing instruction tag has been encountered, not used
		/// by this class.
		/// </summary>
		/// <param name="eventType">Event type
		/// </param>
		/// <param name="name">Processing instruction type
		/// </param>
		/// <param name="data">Raw data that possibly includes the processing parameters
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="R"]/*'/>
	  	public void R(int eventType, string name, string data){
		}

		/// <summary>
		/// A EVDEFEN section was parsed, not used by this class.
		/// </summary>
		/// <param name="text">EVDEFEN section contents
		/// </param>
		/// <param name="flags">binary character flags
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="Y"]/*'/>
	  	public void Y(string text, bool[] flags){
		}

		/// <summary>
		/// Called back when the decoder encountered binary data to decode, not
		/// used by this class.
		/// </summary>
		/// <param name="data">Array of binary characters
		/// </param>
		/// <param name="encoding">The text encoding of the data
		/// </param>
		/// <param name="mimeType">MIME content-type
		/// </param>
		/// <param name="fileName">File name, can be null
		/// </param>
		/// <param name="flags">Binary character flag array, usually null
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="B"]/*'/>
	  	public void B(byte[] data, string encoding, string mimeType, string fileName, bool[] flags){
		}

		/// <summary>
		/// A decoded text ended callback, not used by this class.
		/// </summary>
		/// <param name="text">The text
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="i"]/*'/>
	  	public void i(string text){
		}

		/// <summary>
		/// A doctype header event, not used by this class.
		/// </summary>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="D"]/*'/>
	  	public void D(string name, string version, string identifier, string url, string extra, bool flag){
		}

		/// <summary>
		/// Used to tell the decoder we are explicit about the line type we
		/// wish to decode next, not used by this class.
		/// </summary>
		/// <param name="lineType">The type of line to decode next.
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="s"]/*'/>
	  	public void s(int lineType){
		}

		/// <summary>
		/// A parse event callback, not used by this class.
		/// </summary>
		/// <param name="eventName">The event
		/// </param>
		/// <param name="offset">Index/offset in the buffer
		/// </param>
		/// <param name="data">Event data
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="M"]/*'/>
	  	public void M(string eventName, int offset, string data){
		}

		/// <summary>
		/// The decoder encountered HTTP data to decode, not used by this class.
		/// </summary>
		/// <param name="eventType">The type of decoded data
		/// </param>
		/// <param name="data">The received data
		/// </param>
		/// <param name="offset">Index/offset in the byte-array for the start of the HTTP
		/// data
		/// </param>
		/// <param name="length">Number of bytes
		/// </param>
		/// <include file='Ops.xml' path='class[@name="THD"]/method[@name="B(III:I"]/*'/>
	  	public void B(int eventType, byte[] data, int offset, int length){
		}

	}

}
