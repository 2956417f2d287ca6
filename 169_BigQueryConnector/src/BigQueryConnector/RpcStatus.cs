/*
 * Status message with an integer Code (field 1), a Message string (field 2) and a repeated Details
 * list of ProtoAny values (field 3), plus unknown fields, described by entry 0 of
 * StatusProtoDescriptor's file descriptor. A zero Code and an empty Message count as unset in
 * hashing, writing, sizing and merging, while Details is always handed to its list methods with
 * _detailsCodec.
 */
using System;

namespace BigQueryConnector
{
	internal sealed class RpcStatus : IMessage<RpcStatus>, IHasDescriptor, IEquatable<RpcStatus>, IDeepCloneable<RpcStatus> {
		private static readonly MessageParser<RpcStatus> _parser = new MessageParser<RpcStatus>(() => new RpcStatus());
		private UnknownFieldSet _unknownFields;
		/// <summary>
		/// Defaults to 0; unlike the string setters, the Code setter takes any int without a check.
		/// </summary>
		private int _code;
		/// <summary>
		/// Given 26u, the tag for field 3 with wire type 2 (3 times 8 plus 2), which matches case
		/// 26 in MergeFrom(CodedInput).
		/// </summary>
		private static readonly FieldCodec<ProtoAny> _detailsCodec = FieldCodecs.y<ProtoAny>(26u, ProtoAny.f);

		public static MessageParser<RpcStatus> Parser {
			get { return _parser; }
		}

		public static Descriptor Descriptor {
			get { return StatusProtoDescriptor.GetDescriptor().W()[0]; }
		}

		Descriptor IHasDescriptor.r() {
			return Descriptor;
		}

		private string _message = "";
		private readonly RepeatedField<ProtoAny> _details = new RepeatedField<ProtoAny>();

		public RpcStatus() {
		}

		public RpcStatus(RpcStatus other) : this() {
			_code = other._code;
			_message = other._message;
			_details = other._details.lB();
			_unknownFields = UnknownFieldSet.b(other._unknownFields);
		}

		public RpcStatus Clone() {
			return new RpcStatus(this);
		}

		public int Code {
			get { return _code; }
			set { _code = value; }
		}

		public string Message {
			get { return _message; }
			set { _message = Preconditions.A<string>(value, "value"); }
		}

		public RepeatedField<ProtoAny> Details {
			get { return _details; }
		}

		public override bool Equals(object other) {
			return Equals(other as RpcStatus);
		}

		public bool Equals(RpcStatus other) {
			if (ReferenceEquals(other, null)) {
				return false;
			}
			if (ReferenceEquals(other, this)) {
				return true;
			}
			if (Code != other.Code) {
				return false;
			}
			if (Message != other.Message) {
				return false;
			}
			if (!_details.Equals(other._details)) {
				return false;
			}
			return object.Equals(_unknownFields, other._unknownFields);
		}

		public override int GetHashCode() {
			int hash = 1;
			if (Code != 0) {
				hash ^= Code.GetHashCode();
			}
			if (Message.Length != 0) {
				hash ^= Message.GetHashCode();
			}
			hash ^= _details.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}

		public override string ToString() {
			return MessageFormatter.D(this);
		}

		public void WriteTo(CodedOutput output) {
			if (Code != 0) {
				// Tag 8 is field 1 with wire type 0 (1 times 8 plus 0), the varint type, unlike
				// the length-delimited tags 18 and 26.
				output.ww(8);
				output.MI(Code);
			}
			if (Message.Length != 0) {
				output.ww(18);
				output.Mc(Message);
			}
			_details.W(output, _detailsCodec);
			if (_unknownFields != null) {
				_unknownFields.O(output);
			}
		}

		public int CalculateSize() {
			int size = 0;
			if (Code != 0) {
				size += 1 + CodedOutput.I(Code);
			}
			if (Message.Length != 0) {
				size += 1 + CodedOutput.c(Message);
			}
			size += _details.f(_detailsCodec);
			if (_unknownFields != null) {
				size += _unknownFields.t();
			}
			return size;
		}

		public void MergeFrom(RpcStatus other) {
			if (other == null) {
				return;
			}
			// A zero Code in other never overwrites this Code, so merging cannot reset a status to
			// 0.
			if (other.Code != 0) {
				Code = other.Code;
			}
			if (other.Message.Length != 0) {
				Message = other.Message;
			}
			_details.D(other._details);
			_unknownFields = UnknownFieldSet.Q(_unknownFields, other._unknownFields);
		}

		public void MergeFrom(CodedInput input) {
			uint tag;
			// Tag 8 feeds Code, 18 feeds Message and 26 feeds Details; every other tag goes to
			// _unknownFields, and a repeated Code or Message keeps its last value.
			while ((tag = input.s()) != 0u) {
				switch (tag) {
					case 8:
						Code = input.X();
						break;
					case 18:
						Message = input.bn();
						break;
					case 26:
						_details.t(input, _detailsCodec);
						break;
					default:
						_unknownFields = UnknownFieldSet.E(_unknownFields, input);
						break;
				}
			}
		}
	}
}
