/*
 * Keeps an object value that ResetState restores to the constructor's argument, while clones carry
 * both the initial and current values.
 */
namespace QueryRewriting {
	class ObjectValueNode:AggregateState {
		// Value restored on reset.
		private object initialValue;

		public ObjectValueNode(object e):base(e) {
			this.initialValue = e;
			}

		protected override AggregateState CloneEmpty() {
			ObjectValueNode e = new ObjectValueNode(this.initialValue);
			// The clone also takes the current held value, not only the initial one.
			e.SetHeldObject(this.GetHeldObject());
			return e;
			}

		protected override void ResetState() {
			this.SetHeldObject(this.initialValue);
			}
		}
	}
