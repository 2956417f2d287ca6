/*
 * Converts column values to a requested type code for row readers. w returns the value unchanged
 * when the codes match or the value is null. Otherwise, date, date-time and time values are first
 * wrapped in tp with a kind set by PP. The typed converter for the target is then called with a
 * zero default, falling back to Qe with the field's Y() setting.
 */
using System;

namespace ruo220N {

	internal abstract class Ulk {
		private static readonly decimal zeroDecimal = new decimal(0);

		private nRF converter;

		protected internal abstract UHn Ok();

		protected Ulk(nRF converter) {
			this.converter = converter;
		}

		protected object w(object value, RaS field, int targetType) {
			int sourceType = field.f();
			if (targetType == sourceType || value == null) {
				return value;
			}
			if (sourceType == 6) {
				tp stamp = new tp((DateTime)value);
				stamp.PP(0);
				value = stamp;
			} else if (sourceType == 5) {
				tp stamp = new tp((DateTime)value);
				stamp.PP(1);
				value = stamp;
			} else if (sourceType == 17) {
				tp stamp = new tp(((TimeSpan)value).Ticks);
				stamp.PP(2);
				value = stamp;
			} else if (sourceType == 9 && targetType == 16) {
				string text = (string)this.converter.Qe(value, 16, 0, null);
				return text != null ? text.ToUpper() : text;
			}
			switch (targetType) {
				case 3:
					return this.converter.gc(value, false);
				case 2:
					return this.converter.gV(value, 0);
				case 10:
					return this.converter.ge(value, 0);
				case 11:
					return this.converter.gO(value, 0);
				case 12:
					return this.converter.gr(value, 0L);
				case 15:
					return this.converter.gM(value, 0f);
				case 8:
					return this.converter.gX(value, 0d);
				case 7:
					return this.converter.gz(value, zeroDecimal);
			}
			return this.converter.Qe(value, targetType, field.Y(), null);
		}
	}
}
