/*
 * Builds and reads an outcome value of one of four kinds. Before encoding, SetState picks the
 * kind, and the detail setters store reject or modified details in fields; the detail setters
 * throw code 606 unless SetEventHandled(true) was called first. Encode then writes the number and
 * entries for that kind and returns base.Encode(). When reading, GetOutcomeCode turns the stored
 * number back into the same code, and the accessors return empty or false unless that code matches
 * their kind: 1 for reject, 3 for modified. Reset puts every staged field back to its start value
 * and clears the handler flag.
 */
namespace Compression
{
	internal sealed class DeliveryOutcome : AmqpValue
	{
		/// <summary>
		/// Maps 36, 37, 38 and 39 to 0–3, which are the same codes as the state Encode used to
		/// write them, and maps 35 to 4. Any other number gives -1. Example: a value encoded with
		/// state 1 carries 37 and reads back as 1.
		/// </summary>
		public int GetOutcomeCode()
		{
			int description = (int)this.oS();
			int result;
			switch (description)
			{
			case 36:
				result = 0;
				break;
			case 37:
				result = 1;
				break;
			case 38:
				result = 2;
				break;
			case 39:
				result = 3;
				break;
			case 35:
				result = 4;
				break;
			default:
				result = -1;
				break;
			}
			return result;
		}

		public override byte[] Encode()
		{
			// A state outside 0–3 writes nothing here, so base.Encode() runs on whatever the value
			// already holds.
			switch (this.state)
			{
			case 0:
				this.m(AmqpValue.l(36L));
				this.T(69);
				break;
			case 1:
			{
				this.m(AmqpValue.l(37L));
				this.T(192);
				// The reject details go in as one ErrorCondition at index 0, which
				// GetRejectCondition and GetRejectDescription parse back out.
				ErrorCondition condition = new ErrorCondition(this.rejectCondition, this.rejectDescription);
				this.w(condition, 0);
				break;
			}
			case 2:
				this.m(AmqpValue.l(38L));
				this.T(69);
				break;
			case 3:
			{
				this.m(AmqpValue.l(39L));
				this.T(192);
				this.w(AmqpValue.h(this.deliveryFailed), 0);
				this.w(AmqpValue.h(this.undeliverableHere), 1);
				// Annotations are written only when ArrayUtilities.iV returns false for the staged
				// string. If annotations.l() returns false after nP, Encode throws code 202 and
				// index 2 is left unwritten.
				bool flag = ArrayUtilities.iV(this.messageAnnotations);
				if (!flag)
				{
					AmqpValue annotations = new AmqpValue();
					annotations.nP(this.messageAnnotations);
					flag = !annotations.l();
					if (flag)
					{
						throw new PgpException(202, "Invalid JSON supplied for modified message annotations.");
					}
					this.w(annotations, 2);
				}
				break;
			}
			}
			return base.Encode();
		}

		public override void Reset()
		{
			base.Reset();
			this.rejectCondition = "";
			this.rejectDescription = "";
			this.deliveryFailed = false;
			this.undeliverableHere = false;
			this.messageAnnotations = "";
			this.state = 0;
			this.eventHandled = false;
		}

		public void SetRejectCondition(string value)
		{
			this.EnsureInEventHandler("RejectErrorCondition");
			this.rejectCondition = value;
		}

		public void SetRejectDescription(string value)
		{
			this.EnsureInEventHandler("RejectErrorDescription");
			this.rejectDescription = value;
		}

		public void SetModifiedDeliveryFailed(bool value)
		{
			this.EnsureInEventHandler("ModifiedDeliveryFailed");
			this.deliveryFailed = value;
		}

		public void SetModifiedUndeliverableHere(bool value)
		{
			this.EnsureInEventHandler("ModifiedUndeliverableHere");
			this.undeliverableHere = value;
		}

		public void SetModifiedAnnotations(string value)
		{
			this.EnsureInEventHandler("ModifiedMessageAnnotations");
			this.messageAnnotations = value;
		}

		/// <summary>
		/// Unlike the detail setters, SetState does not check the event-handler flag.
		/// </summary>
		public void SetState(int value)
		{
			this.state = value;
		}

		public string GetRejectCondition()
		{
			string result;
			bool flag = this.GetOutcomeCode() != 1;
			if (flag)
			{
				result = "";
			}
			else
			{
				// Both reject getters parse index 0 again on every call. A null from
				// ParseErrorCondition yields an empty string rather than null.
				ErrorCondition condition = ErrorCondition.ParseErrorCondition(this.e(0));
				flag = (condition == null);
				if (flag)
				{
					result = "";
				}
				else
				{
					result = condition.GetConditionSymbol();
				}
			}
			return result;
		}

		public string GetRejectDescription()
		{
			string result;
			bool flag = this.GetOutcomeCode() != 1;
			if (flag)
			{
				result = "";
			}
			else
			{
				ErrorCondition condition = ErrorCondition.ParseErrorCondition(this.e(0));
				flag = (condition == null);
				if (flag)
				{
					result = "";
				}
				else
				{
					result = condition.GetDescription();
				}
			}
			return result;
		}

		public bool IsModifiedDeliveryFailed()
		{
			// On a modified outcome, a missing position 0 or 1 reads as false.
			bool result = (this.GetOutcomeCode() == 3) ? this.o(this.e(0), false) : false;
			return result;
		}

		public bool IsModifiedUndeliverableHere()
		{
			bool result = (this.GetOutcomeCode() == 3) ? this.o(this.e(1), false) : false;
			return result;
		}

		public string GetAnnotationValue(bool value)
		{
			// Returns empty unless the outcome is modified and index 2 is present; the flag is
			// passed straight to nX.
			string result = (this.GetOutcomeCode() == 3 && this.e(2) != null) ? this.e(2).nX(value) : "";
			return result;
		}

		public void SetEventHandled(bool value)
		{
			this.eventHandled = value;
		}

		private void EnsureInEventHandler(string propertyName)
		{
			// Reset clears eventHandled, so SetEventHandled(true) must be called again after every
			// reset before any detail setter will work.
			bool flag = !this.eventHandled;
			if (flag)
			{
				throw new PgpException(606, propertyName + " cannot be set outside of the MessageIn event handler.");
			}
		}

		private string rejectCondition = "";

		private string rejectDescription = "";

		private bool deliveryFailed = false;

		private bool undeliverableHere = false;

		private string messageAnnotations = "";

		private int state = 0;

		private bool eventHandled = false;
	}
}
