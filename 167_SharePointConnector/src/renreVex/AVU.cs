/*
 * Holds one numbered record's type codes, native pointers and gathered bytes, linked to an AVY
 * owner whose Q, m and l values shape row offsets. U or N sets the codes n, B and F, and G, I, l
 * and k derive further codes from B unless an override was stored. v(row) reads an Int32 through
 * the indicator pointer at a row offset, and s tests that value. The N overloads pass n, p and an
 * offset to AZG.C, and the row-less one also turns certain value types into Yo or AZI results.
 */
namespace renreVex {
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	internal sealed class AVU : ICloneable {
		private bool flag;
		private int recordNumber;
		/// <summary>
		/// Bytes gathered by m; it stays null until m creates it, and Clone copies the reference,
		/// so a clone and its source share one list.
		/// </summary>
		internal System.Collections.Generic.List<Byte> r;
		private AVY descriptor;
		public int Y;
		public string hdy;
		public string hdz;
		public int a;
		public string hea;
		public Int16 n;
		public Int32? heb;
		public IntPtr p;
		public Int16 F;
		private Int16? intervalCodeOverride;
		public Int64 hed;
		public Int16 d;
		private IntPtr indicatorPointer;
		public string c;
		public Int64 P;
		public string hef;
		public string heg;
		public string heh;
		public string hei;
		public Int16 hej;
		public Int32? hek;
		public Int64 H;
		public IntPtr hel;
		public Int16 i;
		private Int16? typeDetailOverride;
		public Int16 hen;
		public Int16 o;
		public string heo;
		public Int16 hep;
		public string q;
		public Int16 B;
		public string heq;
		public Int16 V;
		public Int16 her;

		public AVU( AVY owner, System.Int32 number ) {
			this.Initialize();
			this.descriptor = owner;
			this.recordNumber = number;
		}

		public Int32 v( System.Int32 row ) {
			Int32 result;
			if ( this.v() == System.IntPtr.Zero ) {
				result = 0;
			} else {
				Int32 num = 0;
				if ( this.descriptor != null ) {
					if ( this.descriptor.Q() != System.IntPtr.Zero ) {
						UInt64 num2;
						AVm.v( this.descriptor.Q(), out num2 );
						// The UInt64 from AVm.v is cast unchecked, so values above Int32.MaxValue
						// wrap around.
						num += ( Int32 )num2;
					}
					// With no Q pointer, an m() of 3, an l() of 0 and row 2 in a 64-bit process,
					// the offset is 2 times 8, which is 16 bytes.
					if ( this.descriptor.m() > 1 && row > 0 ) {
						if ( this.descriptor.l() == 0 ) {
							Int32 size = IntPtr.Size;
							num += row * size;
						} else {
							num += row * this.descriptor.l();
						}
					}
				}
				Int32 num3;
				AVm.s<Int32>( this.v(), num, out num3, 0 );
				result = num3;
			}
			return result;
		}

		public bool s( Int32 row ) {
			Int32 num = this.v( row );
			bool result;
			// True only for -2 or for values of -100 and below. -1, 0 and any positive value give
			// false, as does a missing indicator pointer, which reads as 0.
			if ( num != -2 && num > -100 ) {
				result = false;
			} else {
				result = true;
			}
			return result;
		}

		[SpecialName]
		public Int16 G() {
			Int16 result;
			if ( this.intervalCodeOverride != null ) {
				result = this.intervalCodeOverride.Value;
			} else {
				if ( this.B == 10 ) {
					result = 2;
				} else {
					result = 0;
				}
			}
			return result;
		}

		[SpecialName]
		public void h( Int16 value ) {
			this.intervalCodeOverride = new Int16?( value );
		}

		[SpecialName]
		public Int16 I() {
			Int16 result;
			if ( this.typeDetailOverride != null ) {
				result = this.typeDetailOverride.Value;
			} else {
				result = AVU.N( ( Int32 )this.B );
			}
			return result;
		}

		[SpecialName]
		public void J( Int16 value ) {
			this.typeDetailOverride = new Int16?( value );
		}

		[SpecialName]
		public Int32 l() {
			Int32 result;
			// A new record returns 0 because Initialize stores 0 through O; the switch on B
			// applies only once hek holds no value.
			if ( this.hek != null ) {
				result = this.hek.Value;
			} else {
				switch ( this.B ) {
				case -28:
				case -27:
				case -26:
				case -25:
				case -18:
				case -17:
				case -16:
				case -15:
				case -6:
				case 4:
				case 5:
					result = 10;
					break;
				case 7:
				case 8:
					result = 2;
					break;
				default:
					result = 0;
					break;
				}
			}
			return result;
		}

		[SpecialName]
		public void O( Int32 value ) {
			this.hek = new Int32?( value );
		}

		[SpecialName]
		public IntPtr v() {
			return this.indicatorPointer;
		}

		[SpecialName]
		public void e( IntPtr value ) {
			this.indicatorPointer = value;
		}

		[SpecialName]
		public Int16 k() {
			Int16 result;
			if ( this.B == -16 || this.B == -15 || this.B == -26 || this.B == -25 ) {
				result = 1;
			} else {
				result = 0;
			}
			return result;
		}

		[SpecialName]
		public Int32 D() {
			return this.recordNumber;
		}

		public void U( Int16 type ) {
			this.n = type;
			Int32 num = 0;
			Int32 num2 = 0;
			Ywn<AZZ> typeInfo = YwA.T( ( AZZ )type );
			if ( typeInfo != null ) {
				num = typeInfo.Q();
				num2 = typeInfo.I();
			} else {
				Ywn<Yww> cTypeInfo = YwA.a( ( Yww )type );
				if ( cTypeInfo != null ) {
					num = cTypeInfo.Q();
					num2 = cTypeInfo.I();
				}
			}
			if ( num == 9 || num == 10 ) {
				this.B = ( Int16 )num;
				this.F = ( Int16 )num2;
			} else {
				this.B = this.n;
				this.F = 0;
			}
		}

		public void N( Int16 verboseType, Int16 type, Int16 subCode ) {
			this.B = verboseType;
			this.n = type;
			this.F = subCode;
		}

		public void m( IntPtr data, Int32 length ) {
			// Length -1 with an indicator set replaces r with an empty list and calls AVm.T(-1,
			// ...). Without an indicator it falls through and changes nothing, as do negative
			// lengths other than -3.
			if ( length == -1 && this.v() != System.IntPtr.Zero ) {
				this.r = new System.Collections.Generic.List<Byte>();
				AVm.T( -1, this.v() );
			} else {
				// Bytes from repeated calls accumulate in r; a length of 0 only makes sure r
				// exists.
				if ( length == -3 || length > 0 ) {
					Byte[] array;
					AVm.v( data, length, out array, 0 );
					if ( array != null ) {
						if ( this.r == null ) {
							this.r = new System.Collections.Generic.List<Byte>();
						}
						this.r.AddRange( ( System.Collections.Generic.IEnumerable<Byte> ) array );
					}
				} else {
					if ( length == 0 ) {
						if ( this.r == null ) {
							this.r = new System.Collections.Generic.List<Byte>();
						}
					}
				}
			}
		}

		public System.Object Clone() {
			// This is a shallow copy: pointers, overrides and the r list are shared values or
			// references, and the initializer overwrites every default the constructor set.
			return new AVU( this.descriptor, this.recordNumber ) {
				flag = this.flag,
				recordNumber = this.recordNumber,
				r = this.r,
				descriptor = this.descriptor,
				Y = this.Y,
				hdy = this.hdy,
				hdz = this.hdz,
				a = this.a,
				hea = this.hea,
				n = this.n,
				heb = this.heb,
				p = this.p,
				F = this.F,
				intervalCodeOverride = this.intervalCodeOverride,
				hed = this.hed,
				d = this.d,
				indicatorPointer = this.indicatorPointer,
				c = this.c,
				P = this.P,
				hef = this.hef,
				heg = this.heg,
				heh = this.heh,
				hei = this.hei,
				hej = this.hej,
				hek = this.hek,
				H = this.H,
				hel = this.hel,
				i = this.i,
				typeDetailOverride = this.typeDetailOverride,
				hen = this.hen,
				o = this.o,
				heo = this.heo,
				hep = this.hep,
				q = this.q,
				B = this.B,
				heq = this.heq,
				V = this.V,
				her = this.her
			};
		}

		/// <summary>
		/// Maps a type code: 10 gives 6, 2 gives 10, and every other code, 1 and -8 included, gives
		/// 0.
		/// </summary>
		public static Int16 N( System.Int32 type ) {
			Int16 result;
			if ( type != 1 && type != -8 ) {
				if ( type == 10 ) {
					result = 6;
				} else {
					if ( type != 2 ) {
						result = 0;
					} else {
						result = 10;
					}
				}
			} else {
				result = 0;
			}
			return result;
		}

		public AVb N( System.Int32 elementSize, System.Int32 row, System.Int32 offset, System.Int32 option, out System.Object value, System.Int32 flags ) {
			value = null;
			AVb avb = null;
			Int32 num = ( this.v() == System.IntPtr.Zero ) ? -3 : this.v( row );
			Int32 num2 = offset;
			// The data offset advances by row times elementSize. When elementSize is 0 it advances
			// by YwA.m for n, falling back to H, so offset 4, row 2, YwA.m of 0 and H of 50 give
			// 104. The indicator is -3 when no indicator pointer is set.
			if ( elementSize == 0 ) {
				Int32 size = YwA.m( ( AZZ )this.n );
				if ( size == 0 ) {
					size = ( Int32 )this.H;
				}
				num2 += row * size;
			} else {
				num2 += row * elementSize;
			}
			avb = new AZG().C( ( AZZ )this.n, this.p, num2, num, option, out value, flags );
			return avb;
		}

		public AVb N( System.Int32 elementSize, System.Int32 offset, System.Int32 option, out System.Object value, System.Int32 flags ) {
			value = null;
			Int32 num = offset;
			Int32 num2 = 0;
			AVb avb;
			if ( this.v() == System.IntPtr.Zero ) {
				num2 = -3;
			} else {
				// The indicator is read at the same offset used for the data, not at a row offset.
				AVm.s<Int32>( this.v(), num, out num2, 0 );
			}
			avb = new AZG().C( ( AZZ )this.n, this.p, num, num2, option, out value, flags );
			// AZt values become a Yo built from six fields plus w divided by 100 unsigned, so a w
			// of 1500000 passes 15000 to Qh. AZx values take today's local date from DateTime.Now.
			if ( value is AZt ) {
				AZt timestamp = ( AZt )value;
				value = new Yo( ( Int32 )timestamp.e, ( Int32 )timestamp.n, ( Int32 )timestamp.F, ( Int32 )timestamp.d, ( Int32 )timestamp.U, ( Int32 )timestamp.i );
				( ( Yo )value ).Qh( timestamp.w / 100u );
			} else {
				if ( value is AZF ) {
					AZF date = ( AZF )value;
					value = new Yo( ( Int32 )date.W, ( Int32 )date.n, ( Int32 )date.F );
				} else {
					if ( value is AZx ) {
						AZx timeOfDay = ( AZx )value;
						value = new Yo( DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ( Int32 )timeOfDay.p, ( Int32 )timeOfDay.x, ( Int32 )timeOfDay.O );
					} else {
						if ( value is AZC ) {
							value = AZI.l( ( AZC )value, this.o );
						} else {
							if ( value is AZU ) {
								value = AZI.D( ( AZU )value );
							}
						}
					}
				}
			}
			return avb;
		}

		/// <summary>
		/// Strings start empty rather than null; a, hej, V and her start at 1, and hep starts at 2.
		/// </summary>
		private void Initialize() {
			this.flag = false;
			this.recordNumber = 0;
			this.r = null;
			this.Y = 0;
			this.hdy = string.Empty;
			this.hdz = string.Empty;
			this.a = 1;
			this.hea = string.Empty;
			this.n = 0;
			this.heb = default(Int32?);
			this.p = IntPtr.Zero;
			this.F = 0;
			this.intervalCodeOverride = default(Int16?);
			this.hed = 0L;
			this.d = 0;
			this.indicatorPointer = IntPtr.Zero;
			this.c = string.Empty;
			this.P = 0L;
			this.hef = string.Empty;
			this.heg = string.Empty;
			this.heh = string.Empty;
			this.hei = string.Empty;
			this.hej = 1;
			this.O( 0 );
			this.H = 0L;
			this.hel = IntPtr.Zero;
			this.i = 0;
			this.typeDetailOverride = default(Int16?);
			this.hen = 0;
			this.o = 0;
			this.heo = string.Empty;
			this.hep = 2;
			this.q = string.Empty;
			this.B = 0;
			this.heq = string.Empty;
			this.V = 1;
			this.her = 1;
		}
	}
}
