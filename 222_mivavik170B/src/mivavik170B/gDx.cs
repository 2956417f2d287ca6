namespace mivavik170B {
	/// <summary>
	/// The dispatcher class is used to handle reply messages. It collects the fragments of a message
	/// and passes them to the response that belongs to the request.
	/// </summary>
	internal class gDx : gDE {
		/// <summary>
		/// The number of bytes still missing from the current message.
		/// </summary>
		private int remaining;
		/// <summary>
		/// The responses by request id.
		/// </summary>
		private wgM<string, ggJ> responses = new wgM<string, ggJ>();
		/// <summary>
		/// Current header of the message.
		/// </summary>
		private ggz header = null;
		/// <summary>
		/// Used to save leftover bytes when a buffer does not hold a whole header.
		/// </summary>
		private wuN leftover = new wuN();
		/// <summary>
		/// The response that receives the current message.
		/// </summary>
		private ggJ current = null;

		public gDx(){
			Reset();
		}
		/// <summary>
		/// Registers the response that receives the reply to a request.
		/// </summary>
		public void D(int requestId, ggJ response){
			// Request ids are stored as strings, so registering the same id again replaces the
			// earlier response.
			responses.R(string.Concat((object)requestId), response);
		}
		/// <summary>
		/// Call back function to indicate that the response has been processed and its result has been received
		/// by the request.
		/// </summary>
		public void E(int requestId){
			responses.i(string.Concat((object)requestId));
		}
		/// <summary>
		/// Reads message headers and content and passes them to the response.
		/// </summary>
		/// <param name="data">The bytes received from the stream.</param>
		/// <param name="offset">The offset of the first byte to read.</param>
		/// <param name="length">The number of bytes to read.</param>
		/// <returns>The number of bytes used.</returns>
		private int Assemble(byte[] data, int offset, int length){
			int consumed = 0;

			bool flag = !(null == header);
			if (!flag){
				// A header is read only when all 36 bytes are present; a shorter tail is kept and
				// joined to the next input.
				flag = length < 36;
				if (!flag){
					gDg reply = gHu.E(data, offset);
					header = reply.m();

					// Routing uses the responseTo field of the header; a reply with no registered
					// request throws and stops the assembly.
					flag = !responses.ContainsKey((object)string.Concat((object)reply.m().D()));

					if (!flag){
						current = responses.y(string.Concat((object)reply.m().D()));
					} else{
						string source = "ResponseDispatcher";
						string format = "Unable to find the requestID {0}.";
						object[] args = new object[1];
						args[0] = reply.m().D();
						Reset();
						throw gHo.h(source, format, args);
					}

					current.T(reply.m().E());

					byte[] headerBytes = new byte[36];
					wTP.v(data, offset, headerBytes, 0, headerBytes.Length);
					current.Yj(headerBytes);

					// The total message length minus the 36 header bytes gives the size of the
					// body; for example 136 - 36 = 100.
					remaining = reply.m().E() - headerBytes.Length;
					consumed += headerBytes.Length;
					offset += headerBytes.Length;
					length -= headerBytes.Length;
				} else{
					//notEnoughBytes
					leftover.lH(data, offset, length);
					int result = consumed;
					return result;
				}
			}

			// When the whole body is in this buffer, exactly that much is taken and the rest stays
			// for the next message.
			flag = remaining > length;
			if (!flag){
				byte[] body = new byte[remaining];
				wTP.v(data, offset, body, 0, body.Length);
				current.Yj(body);

				consumed += body.Length;

				Reset();
			} else{
				// The header of the response is in this chunk, but all the data is not. If 
				// we just pass the whole chunk through it will mark the response as complete with 
				// just the header in it. The client waits until a timeout occurs. 
				flag = !(0 == offset);
				// The whole array is passed only when the data starts at offset 0, which means
				// length equals data.Length.
				if (!flag){
					current.Yj(data);
					remaining -= data.Length;
					consumed += data.Length;
				} else{
					byte[] part = new byte[length];
					wTP.v(data, offset, part, 0, part.Length);
					current.Yj(part);
					remaining -= part.Length;
					consumed += part.Length;
				}
			}

			int total = consumed;
			return total;
		}
		/// <summary>
		/// Sends the received input data to the appropriate responses.
		/// </summary>
		public bool YK(byte[] input){
			byte[] data;

			// Leftover bytes from a partial header go in front of the new input.
			bool flag = leftover.E() <= 0L;
			if (!flag){
				leftover.Mr(input);
				data = leftover.i();
				leftover.q();
			} else{
				data = input;
			}

			int offset = 0;
			int length = data.Length;

			int used;
			while (true){
				// Stops when nothing more could be used, for example when only a partial header is
				// left.
				flag = (used = Assemble(data, offset, length)) > 0;
				if (!flag){
					break;
				}

				offset += used;
				length -= used;

				flag = !(length == 0);
				if (!flag){
					break;
				}
			}

			bool result = true;
			return result;
		}
		/// <summary>
		/// Resets the state of the dispatcher to the initial phases.
		/// </summary>
		private void Reset(){
			// The response currently receiving data is left set; a new header replaces it.
			header = null;
			remaining = 0;
		}
	}
}
