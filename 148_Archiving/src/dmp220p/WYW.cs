using System;
using System.Collections.Generic;

namespace dmp220p
{
	 /// <summary>
	 /// A list of byte arrays containing the packets of a
	 /// response from the server.
	 /// </summary>
	 internal class WYW
	 {
		 /* The connection that produced this data */
		 private WYu connection = null;

		 /* The actual data */
		 private System.Collections.Generic.LinkedList<byte[]> packets = null;

		 /*------- Constructors -------*/
		 public WYW() : this(null)
		 {
		 }

		 /// <summary>
		 /// Constructor.
		 /// </summary>
		 internal WYW(WYu owner)
		 {
			 connection = owner;
			 packets = new System.Collections.Generic.LinkedList<byte[]>();
		 }

		 /*------- adding --------*/

		 /// <summary>
		 /// Add a byte array (a complete packet) to internal store.
		 /// </summary>
		 public void f(byte[] packet)
		 {
			 packets.AddLast(packet);
		 }

		 /*------ reading -------*/
		 /// <summary>
		 /// Retrieves the next packet from the internal cache and consumes it. </summary>
		 /// <param name="fetch"> <code>true</code> to fetch data if cache is empty </param>
		 /// <returns> bytes array containing the next packet, <code>null</code> if there is no more packet </returns>
		 /// <exception cref="Exception"> </exception>
		 public byte[] R(bool fetch)
		 {
			 byte[] packet = v(fetch, false);
			 return packet;
		 }

		 /// <summary>
		 /// Retrieves the next packet, fetching more data from the connection
		 /// when <paramref name="fetch"/> is set and leaving the packet in the
		 /// cache when <paramref name="peek"/> is set.
		 /// </summary>
		 public byte[] v(bool fetch, bool peek)
		 {
			 // An error recorded by the asynchronous reader is thrown before any cached packet is
			 // returned.
			 if (connection.s() != null)
			 {
				 throw connection.s();
			 }

			 if (packets.Count > 0)
			 {
				 byte[] packet = packets.First.Value;
				 if (!peek)
				 {
					 packets.RemoveFirst();
				 }
				 return packet;
			 }
			 else if (fetch)
			 {
				 // When the cache is empty, the next batch replaces the list and the read retries;
				 // this blocks until q returns or throws.
				 WYW next = this.connection.q();
				 this.packets = next.packets;
				 return v(fetch, peek);
			 }
			 else
			 {
				 return null;
			 }
		 }

		 /// <summary>
		 /// Reports a consumed packet to the connection so its buffer space is released. </summary>
		 /// <param name="packet"> the consumed packet. </param>
		 public void H(byte[] packet)
		 {
			 // Must be called for each consumed packet, otherwise the comm buffer stays full and
			 // the reader stays suspended.
			 connection.E(packet);
		 }

		 /// <summary>
		 /// Retrieves the underlying bytes buffers answered by the server.
		 /// </summary>
		 /// <returns> underlying bytes buffers. </returns>
		 public System.Collections.Generic.LinkedList<byte[]> n()
		 {
			 System.Collections.Generic.LinkedList<byte[]> result = packets;
			 return result;
		 }
	 }
}
