/*
 * Models one delivery outcome that is both decoded from incoming lists and encoded from fields set
 * by callers. On the read side, DescriptorIndex maps descriptors 36, 37, 38, 39 and 35 to 0
 * through 4, and the getters report rejection or modification details only when that index is 1 or
 * 3. On the write side, SetStateCode chooses which descriptor and entries Encode writes. The
 * reject and modified setters are refused unless SetInEventHandler(true) was called first. Reset
 * clears base data and every local field.
 */
namespace DataProvider
{
	internal sealed class DeliveryState : Performative {
    string rejectCondition = "";
    string rejectDescription = "";
    bool deliveryFailed = false;
    bool undeliverableHere = false;
    string messageAnnotations = "";
    /// <summary>
    /// Selects the Encode branch, where code 0, 1, 2 or 3 writes descriptor 36 plus the code. For
    /// example, 3 writes 39.
    /// </summary>
    int stateCode = 0;
    /// <summary>
    /// The gate that EnsureInEventHandler checks. It is false at construction and after Reset.
    /// </summary>
    bool inEventHandler = false;

		public int DescriptorIndex() {
			// The VA value cast to int picks the index. For example, 37 gives 1, which
			// RejectCondition and RejectDescription require.
			int descriptor = (int)VA();
			int index;
			switch (descriptor) {
				case 36: index = 0; break;
				case 37: index = 1; break;
				case 38: index = 2; break;
				case 39: index = 3; break;
				// Descriptor 35 can be read here, but Encode only ever writes 36 to 39.
				case 35: index = 4; break;
				default: index = -1; break;
			}
			return(index);
		}

    public override byte[] Encode() {
      Performative annotations;
      byte[] result;
      switch (stateCode) {
        // Codes 0 and 2 use U(69) and add no entries. Codes 1 and 3 use U(192) and write entries.
        case 0: {
          d(v(36L));
          U(69);
          break;
        }
        case 1: {
          d(v(37L));
          U(192);
          // The Error is built from the two reject strings only at encode time, so their setters
          // may run in any order before Encode.
          p(new Error(this.rejectCondition, this.rejectDescription), 0);
          break;
        }
        case 2: {
          d(v(38L));
          U(69);
          break;
        }
        case 3: {
          d(v(39L));
          U(192);
          p(j(this.deliveryFailed), 0);
          p(j(this.undeliverableHere), 1);
          // Position 2 is written only when StringHelper.yC returns false for the stored text.
          // Otherwise it is left unset.
          if (!StringHelper.yC(this.messageAnnotations)) {
            annotations = new Performative();
            annotations.rj(this.messageAnnotations);
            // The text is first parsed by rj. If q() then reports false, Encode throws 202 and
            // returns nothing.
            if (!annotations.q()) {
              throw new ArchiveException(202, "Invalid JSON supplied for modified message annotations.");
            }
            p(annotations, 2);
          }
          break;
        }
      }
      result = base.Encode();
      return(result);
    }

    /// <summary>
    /// Also closes the handler gate, so a reused instance refuses the gated setters until
    /// SetInEventHandler(true) runs again.
    /// </summary>
    public override void Reset() {
      base.Reset();
      rejectCondition = "";
      rejectDescription = "";
      deliveryFailed = false;
      undeliverableHere = false;
      messageAnnotations = "";
      stateCode = 0;
      inEventHandler = false;
    }

    public void SetRejectErrorCondition(string value) {
      // Outside the handler this throws 606 naming the property, and the field keeps its old
      // value. The other four gated setters work the same way.
      EnsureInEventHandler("RejectErrorCondition");
      rejectCondition = value;
    }

    public void SetRejectErrorDescription(string value) {
      EnsureInEventHandler("RejectErrorDescription");
      rejectDescription = value;
    }

    public void SetModifiedDeliveryFailed(bool value) {
      EnsureInEventHandler("ModifiedDeliveryFailed");
      deliveryFailed = value;
    }

    public void SetModifiedUndeliverableHere(bool value) {
      EnsureInEventHandler("ModifiedUndeliverableHere");
      undeliverableHere = value;
    }

    public void SetModifiedMessageAnnotations(string value) {
      EnsureInEventHandler("ModifiedMessageAnnotations");
      messageAnnotations = value;
    }

    /// <summary>
    /// Unlike the reject and modified setters, this setter is not gated.
    /// </summary>
    public void SetStateCode(int value) {
      stateCode = value;
    }

    public string RejectCondition() {
      Error error;
      string result;
      // The first entry is read as an Error only for index 1. Any other state, or an absent error,
      // gives the empty string.
      bool rejected = (DescriptorIndex() == 1);
      if (!rejected) {
        result = "";
      } else {
        error = Error.FromDescribed(r(0));
        bool present = (error != null);
        if (!present) {
          result = "";
        } else {
          result = error.Condition();
        }
      }
      return(result);
    }

    public string RejectDescription() {
      Error error;
      string result;
      bool rejected = (DescriptorIndex() == 1);
      if (!rejected) {
        result = "";
      } else {
        error = Error.FromDescribed(r(0));
        bool present = (error != null);
        if (!present) {
          result = "";
        } else {
          result = error.Description();
        }
      }
      return(result);
    }

    public bool ModifiedDeliveryFailed() {
      // Both modified flags read positions 0 and 1 only when the index is 3. Otherwise they return
      // false.
      bool result = (DescriptorIndex() == 3) ? r(r(0), false) : false;
      return(result);
    }

    public bool ModifiedUndeliverableHere() {
      bool result = (DescriptorIndex() == 3) ? r(r(1), false) : false;
      return(result);
    }

    public string ModifiedMessageAnnotations(bool value) {
      // Position 2 is converted through rN(value) only when the index is 3 and the entry exists.
      // Otherwise the result is the empty string.
      string result = (DescriptorIndex() == 3 && r(2) != null) ? r(2).rN(value) : "";
      return(result);
    }

    public void SetInEventHandler(bool value) {
      this.inEventHandler = value;
    }

    /// <summary>
    /// The shared guard for the five gated setters. The exception text names the property passed
    /// in.
    /// </summary>
    void EnsureInEventHandler(string property) {
      bool allowed = inEventHandler;
      if (!allowed) {
        throw new ArchiveException(606, property + " cannot be set outside of the MessageIn event handler.");
      }
    }
	}
}
