using System.Data.Common;
namespace Archiving
{
	// Provides the AMQP 1.0 delivery states.
	internal sealed class DeliveryState : AmqpValue
	{
		// Returns the outcome code that matches the descriptor of this state.
		public int GetOutcomeCode()
		{
			// The descriptor of the decoded state picks the outcome: 36 to 0, 37 to 1, 38 to 2, 39
			// to 3 and 35 to 4. Any other descriptor gives -1.
			int descriptor = (int)this.bd();
			
			int type = -1;
			switch(descriptor)
			{
				case 36:
					type = 0;
					break;	// accepted
				case 37:
					type = 1;
					break;	// rejected
				case 38:
					type = 2;
					break;	// released
				case 39:
					type = 3;
					break;	// modified
				case 35:
					type = 4;
					break;	// received

				default:
					break;
			}
			return type;
		}

		// Encodes this state according to its outcome code.
		public override byte[] Encode()
		{
			// The descriptor set here must agree with the mapping in GetOutcomeCode. Code 4,
			// received, is never encoded here.
			switch (outcomeCode)
			{
				case 0:	// accepted
					this.dNp(dQg(36));

					// Set the list encoding for the state
					this.dNv(69);
					break;
				
				case 1:	// rejected
					this.dNp(dQg(37));

					// Set the list encoding for the state
					this.dNv(0xc0);

					// Set the error of the rejected message
					this.V(new Endpoint(errorCondition, errorDescription), 0);
					break;
				
				case 2:	// released
					this.dNp(dQg(38));

					// Set the list encoding for the state
					this.dNv(69);
					break;

				case 3:	// modified
					this.dNp(dQg(39));
					
					// Set the list encoding for the state
					this.dNv(0xc0);

					this.V(dQm(deliveryFailed), 0);				// delivery-failed

					this.V(dQm(undeliverableHere), 1);				// undeliverable-here

					// An empty string means no annotations are sent.
					if(!ByteConverter.wM(messageAnnotations))			// message-annotations
					{
						AmqpValue annotations = new AmqpValue();
						annotations.dEm(messageAnnotations);

						// Annotation text that M() does not accept raises error 202 instead of
						// being encoded.
						if(annotations.M())
							this.V(annotations, 2);
						else
							throw new EdiException(202, "Invalid JSON supplied for modified message annotations.");
					}
					break;

				default:
					break;
			}

			byte[] raw_data = base.Encode();

			return raw_data;
		}

		// Resets the fields of this object.
		public override void Reset()
		{
			// Reset also clears eventHandlerFlag, so setters throw until the flag is set again.
			base.Reset();

			errorCondition = "";
			errorDescription = "";
			deliveryFailed = false;
			undeliverableHere = false;
			messageAnnotations = "";
			outcomeCode = 0;
			eventHandlerFlag = false;
		}

		// Sets the error-condition property.
		public void SetRejectErrorCondition(string error_condition)
		{
			// Each setter throws error 606 unless SetEventHandlerFlag(true) has been called first.
			CheckEventHandler("RejectErrorCondition");
			errorCondition = error_condition;
		}

		// Sets the error-description property.
		public void SetRejectErrorDescription(string error_description)
		{
			CheckEventHandler("RejectErrorDescription");
			errorDescription = error_description;
		}

		// Sets the delivery-failed property.
		public void SetModifiedDeliveryFailed(bool delivery_failed)
		{
			CheckEventHandler("ModifiedDeliveryFailed");
			deliveryFailed = delivery_failed;
		}
		
		// Sets the undeliverable-here property.
		public void SetModifiedUndeliverableHere(bool undeliverable_here)
		{
			CheckEventHandler("ModifiedUndeliverableHere");
			undeliverableHere = undeliverable_here;
		}
		
		// Sets the message-annotations property.
		public void SetModifiedMessageAnnotations(string message_annotations)
		{
			CheckEventHandler("ModifiedMessageAnnotations");
			messageAnnotations = message_annotations;
		}
		
		// Sets the outcome code used when encoding.
		public void SetOutcomeCode(int code)
		{
			// The outcome code is not checked against the event handler flag.
			outcomeCode = code;
		}

		// Returns the condition for a rejected message.
		public string GetRejectErrorCondition()
		{
			// Only a decoded rejected state (code 1) yields a condition. Any other state, or a
			// missing error, gives "".
			if(GetOutcomeCode() != 1)
				return "";

			Endpoint error = Endpoint.FromValue(dNF(0));
            
			if(error == null)
				return "";
            
			return error.GetAddress();
		}

		// Returns the description for a rejected message.
		public string GetRejectErrorDescription()
		{
			if(GetOutcomeCode() != 1)
				return "";

			Endpoint condition = Endpoint.FromValue(dNF(0));
            
			if(condition == null)
				return "";
			
			return condition.GetDurability();
		}

		// Returns the delivery-failed property
		public bool GetModifiedDeliveryFailed()
		{
			// Any state other than modified gives false or "".
			return (GetOutcomeCode() == 3) ? this.b(dNF(0), false) : false;
		}

		// Returns the undeliverable-here property
		public bool GetModifiedUndeliverableHere()
		{
			return (GetOutcomeCode() == 3) ? this.b(dNF(1), false) : false;
		}

		// Returns the message-annotations property
		public string GetModifiedMessageAnnotations(bool value_only)
		{
			return (GetOutcomeCode() == 3 && dNF(2) != null) ? dNF(2).dQz(value_only) : "";
		}
        
		// Sets whether the properties may be set from the event handler.
		public void SetEventHandlerFlag(bool pn)
		{
			this.eventHandlerFlag = pn;
		}

		// Throws unless the properties are being set from the MessageIn event handler.
		private void CheckEventHandler(string message)
		{
			if(!this.eventHandlerFlag)
				throw new EdiException(606, message + " cannot be set outside of the MessageIn event handler.");
		}

		private string errorCondition = "";
		private string errorDescription = "";
		private bool deliveryFailed = false;
		private bool undeliverableHere = false;
		private string messageAnnotations = "";
		private int outcomeCode = 0;
		private bool eventHandlerFlag = false;
	}
}
