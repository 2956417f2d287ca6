/*
 * Pairs a ScalarBase value with an integer Scale that starts at 1. Each multiply method compares
 * scales to choose between calling O with the other operand and multiplying Scale by B's result;
 * ToString formats through DerInteger with Scale.
 */
using System;

namespace QueryEngine {
	sealed class ScaledValue : ScalarBase {
		internal ScaledValue () : base () {}
		internal ScaledValue (int value) : base (value) {}
		internal void MultiplyEqualScale (ScaledValue other) {
			if (Scale == other.Scale) {
				O (other);
			}
			else {
				Scale *= B (other);
			}
		}
		internal void MultiplyBy (ScalarBase other) {
			if (Scale == 1) {
				O (other);
			}
			else {
				Scale *= B (other);
			}
		}
		internal void MultiplyOtherScale (ScaledValue other) {
			if (Scale == other.Scale) {
				Scale *= B (other);
			}
			else {
				O (other);
			}
		}
		public override String ToString () {
			DerInteger number = new DerInteger (this, Scale);
			return number.ToString ();
		}
		internal int Scale = 1;
	}
}
