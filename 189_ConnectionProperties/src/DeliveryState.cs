/*
 * Represents a delivery outcome in two directions. For sending, the private option fields and
 * outcomeKind are staged by the setters and turned into a descriptor, format code and fields only
 * when Encode runs; for reading, GetStateKind and the getters inspect whatever descriptor and
 * fields the value already carries. The option setters demand that SetInMessageInHandler(true) was
 * called first, and Reset returns every staged option to its default.
 */
namespace ConnectionProperties
{
	internal sealed class DeliveryState : DescribedValue
	{
		/// <summary>
		/// Staged values only; none reach the field list until Encode picks the outcome that uses
		/// them.
		/// </summary>
		private string rejectErrorCondition = "";
		private string rejectErrorDescription = "";
		private bool modifiedDeliveryFailed = false;
		private bool modifiedUndeliverableHere = false;
		private string modifiedMessageAnnotations = "";
		/// <summary>
		/// Selects the outcome Encode writes: 0 to 3 map to descriptors 36 to 39; any other value
		/// leaves the current descriptor and format code untouched.
		/// </summary>
		private int outcomeKind = 0;
		private bool inMessageInHandler = false;
		/// <summary>
		/// Maps the held descriptor back to the same numbering outcomeKind uses, plus 4 for
		/// descriptor 35 and -1 for anything else; e.g. a decoded 38 yields 2.
		/// </summary>
		public int GetStateKind()
		{
			int num = (int)this.DescriptorCode();
			int result;
			switch (num)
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
			switch (this.outcomeKind)
			{
			case 0:
				this.SetDescriptor(DescribedValue.FromULong(36L));
				// Kinds 0 and 2 write no fields and use format code 69 instead of 192.
				this.SetFormatCode(69);
				break;
			case 1:
			{
				this.SetDescriptor(DescribedValue.FromULong(37L));
				this.SetFormatCode(192);
				this.SetField(new Error(this.rejectErrorCondition, this.rejectErrorDescription), 0);
				break;
			}
			case 2:
				this.SetDescriptor(DescribedValue.FromULong(38L));
				this.SetFormatCode(69);
				break;
			case 3:
			{
				this.SetDescriptor(DescribedValue.FromULong(39L));
				this.SetFormatCode(192);
				this.SetField(DescribedValue.FromBool(this.modifiedDeliveryFailed), 0);
				this.SetField(DescribedValue.FromBool(this.modifiedUndeliverableHere), 1);
				// Annotations are optional: an empty string writes no field 2, while non-empty
				// text must parse to a JSON map or Encode throws error 202.
				bool flag = !StringUtil.IsNullOrEmpty(this.modifiedMessageAnnotations);
				if (flag)
				{
					DescribedValue annotations = new DescribedValue();
					annotations.ParseJson(this.modifiedMessageAnnotations);
					flag = annotations.IsMap();
					if (flag)
					{
						this.SetField(annotations, 2);
					}
					else
					{
						throw new EdiException(202, "Invalid JSON supplied for modified message annotations.");
					}
				}
				break;
			}
			}
			return base.Encode();
		}
		public override void Reset()
		{
			base.Reset();
			this.rejectErrorCondition = "";
			this.rejectErrorDescription = "";
			this.modifiedDeliveryFailed = false;
			this.modifiedUndeliverableHere = false;
			this.modifiedMessageAnnotations = "";
			this.outcomeKind = 0;
			this.inMessageInHandler = false;
		}
		public void SetRejectErrorCondition(string condition)
		{
			this.EnsureInMessageInHandler("RejectErrorCondition");
			this.rejectErrorCondition = condition;
		}
		public void SetRejectErrorDescription(string description)
		{
			this.EnsureInMessageInHandler("RejectErrorDescription");
			this.rejectErrorDescription = description;
		}
		public void SetModifiedDeliveryFailed(bool state)
		{
			this.EnsureInMessageInHandler("ModifiedDeliveryFailed");
			this.modifiedDeliveryFailed = state;
		}
		public void SetModifiedUndeliverableHere(bool state)
		{
			this.EnsureInMessageInHandler("ModifiedUndeliverableHere");
			this.modifiedUndeliverableHere = state;
		}
		public void SetModifiedMessageAnnotations(string messageAnnotations)
		{
			this.EnsureInMessageInHandler("ModifiedMessageAnnotations");
			this.modifiedMessageAnnotations = messageAnnotations;
		}
		/// <summary>
		/// Unlike the option setters, this one is not gated by the message-in handler flag.
		/// </summary>
		public void SetOutcomeKind(int direction)
		{
			this.outcomeKind = direction;
		}
		public string RejectErrorCondition()
		{
			// The reject getters return an empty string unless the held descriptor is 37 and field
			// 0 holds an error; the condition can still come back null because Error.Condition
			// passes null as its fallback.
			bool flag = this.GetStateKind() != 1;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				Error error = Error.FromDescribed(base.GetField(0));
				flag = (error == null);
				if (flag)
				{
					result = "";
				}
				else
				{
					result = error.Condition();
				}
			}
			return result;
		}
		public string RejectErrorDescription()
		{
			bool flag = this.GetStateKind() != 1;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				Error error = Error.FromDescribed(base.GetField(0));
				flag = (error == null);
				if (flag)
				{
					result = "";
				}
				else
				{
					result = error.Description();
				}
			}
			return result;
		}
		public bool ModifiedDeliveryFailed()
		{
			bool result = (this.GetStateKind() == 3) ? ReadBool(base.GetField(0), false) : false;
			return result;
		}
		public bool ModifiedUndeliverableHere()
		{
			bool result = (this.GetStateKind() == 3) ? ReadBool(base.GetField(1), false) : false;
			return result;
		}
		public string GetModifiedMessageAnnotations(bool noYTerminator)
		{
			string result = (this.GetStateKind() == 3 && base.GetField(2) != null) ? base.GetField(2).ToJson(noYTerminator) : "";
			return result;
		}
		public void SetInMessageInHandler(bool set)
		{
			this.inMessageInHandler = set;
		}
		/// <summary>
		/// Throws error 606 naming the option whenever SetInMessageInHandler(true) has not been
		/// called since the last Reset or SetInMessageInHandler(false).
		/// </summary>
		private void EnsureInMessageInHandler(string option)
		{
			bool flag = !this.inMessageInHandler;
			if (flag)
			{
				throw new EdiException(606, option + " cannot be set outside of the MessageIn event handler.");
			}
		}
	}
}
