using System;
using System.Data.Common;
namespace Archiving
{
	// Provides an AMQP 1.0 message header.
	internal sealed class HeaderSection : AmqpValue
	{
		// Constructs an instance of type Header.
		public HeaderSection()
		{
			this.dNp(dQg(112));
			this.dNv(0xc0);
		}

		// Gets the durability header field.
		public bool IsDurableHeader()
		{
			bool durable = this.b(dNF(0), false);

			return durable;
		}

		// Gets the priority header field.
		public int GetPriority()
		{
			// An absent priority reads as 4.
			int priority = (dNF(1) == null) ? 4 : dQa(dNF(1));	// null == 4
			
			return priority;
		}

		// Gets the time-to-live header field.
		public long GetTtl()
		{
			// An absent TTL or delivery-count reads as -1, which marks it as unset.
			long time_to_live = r(dNF(2), -1L);

			return time_to_live;
		}

		// Gets the first-acquirer header field.
		public bool IsFirstAcquirer()
		{
			bool first_acquirer = this.b(dNF(3), false);

			return first_acquirer;
		}

		// Gets the delivery-count header field.
		public long GetDeliveryCount()
		{
			long delivery_count = r(dNF(4), -1L);

			return delivery_count;
		}

		// Sets the durability header field.
		public void SetDurable(bool durable)
		{
			V(dQm(durable), 0);
		}

		// Sets the priority header field.
		public void SetPriority(int priority)
		{
			// Priority must be at most 255. A negative value clears the field instead of encoding
			// it.
			if(priority > 255)
				throw new EdiException(202, "The maximum valid priority is 255.");

			if(priority < 0)
				V(null, 1);
			else
				V(dQd(priority), 1);
		}

		// Sets the time-to-live header field.
		public void SetTtl(long ttl)
		{
			// A TTL above the unsigned 32-bit maximum raises error 202. A negative TTL clears the
			// field.
			if(ttl > 4294967295L)
				throw new EdiException(202, "The maximum valid TTL is 4294967295.");
			
			if(ttl < 0)
				V(null, 2);
			else
				V(dQi(ttl), 2);
		}

		// Sets the first-acquirer header field.
		public void SetFirstAcquirer(bool first_acquirer)
		{
			V(dQm(first_acquirer), 3);
		}

		// Sets the delivery-count header field.
		public void SetDeliveryCountValue(long delivery_count)
		{
			V(dQi(delivery_count), 4);
		}
	}

	// Provides an AMQP 1.0 message properties.
	internal sealed class MessageProperties : AmqpValue
	{
		// Constructs an instance of type Properties.
		public MessageProperties()
		{
			this.dNp(dQg(115));
			this.dNv(0xc0);
		}

		// Returns the message-id property
		public string GetSubject(bool value_only)
		{
			AmqpValue id = dNF(0);

			// A missing message-id, or one stored as type 0x40, reads as "".
			if(id == null || id.U() == 0x40)	// null == ""
				return "";

			// Codes 0xa1 and 0xb1 are returned as text directly. Any other type goes through dQz.
			if(id.U() == 0xa1 || id.U() == 0xb1)
				return id.eT();

			return id.dQz(value_only);
		}
        
		// Returns the to property
		public string GetTo()
		{
			string dest = this.U(dNF(2), "");

			return dest;
		}

		// Returns the subject property
		public string GetReplyTo()
		{
			string subject = this.U(dNF(3), "");

			return subject;
		}

		// Returns the reply-to property
		public string GetCorrelationId()
		{					
            string reply_to = this.U(dNF(4), "");

			return reply_to;
		}

		// Returns the correlation-id property
		public string GetContentType()
		{
			string cid = this.U(dNF(5), "");
						
			return cid;
		}

		// Returns the content-type property
		public string GetContentEncoding()
		{
			// Indexes 6 and 7 are read with O and written with dQJ, while the other string fields
			// use U and dQC.
			string content_type = this.O(dNF(6), "");
			
			return content_type;
		}

		// Returns the content-encoding property
		public string GetGroupId()
		{
			string content_encoding = this.O(dNF(7), "");
			
			return content_encoding;
		}
        
		// Returns the absolute-expiry-time property
		public long GetAbsoluteExpiry()
		{
			// An absent time reads as -1. A negative value passed to the setters clears the field.
			long expiry = this.P(dNF(8), -1L);

			return expiry;
		}
        
		// Returns the creation-time property
		public long GetCreationTime()
		{
			long creation = this.P(dNF(9), -1L);

			return creation;
		}
        
		// Returns the group-id property
		public string GetGroupIdValue()
		{
			string group_id = this.U(dNF(10), "");

			return group_id;
		}
        
		// Returns the group-sequence property
		public long GetGroupSequence()
		{
			long seq = r(dNF(11), -1L);

			return seq;
		}
        
		// Returns the reply-to-group-id property
		public string GetReplyToGroupId()
		{
			string group = this.U(dNF(12), "");

			return group;
		}
        
		// Returns the user-id property
		public string GetSubjectValue()
		{
			// The user-id is stored as binary, so it is converted back through ByteConverter.sk.
			string user_id = (dNF(1) == null || dNF(1).U() == 0x40) ? "" : ByteConverter.sk(dQF(dNF(1)));
						
			return user_id;
		}

		// Sets the message-id property
		public void SetMessageId(string id)
		{
			// An empty value clears the field to null instead of encoding an empty string.
			V(ByteConverter.wM(id) ? null : dQC(id), 0);
		}

		// Sets the user-id property
		public void SetUserId(string id)
		{
			// The user-id is turned into bytes and then encoded as binary.
			V(ByteConverter.wM(id) ? null : dQu(ByteConverter.sg(id)), 1);
		}

		// Sets the to property
		public void SetTo(string dest)
		{
			V(ByteConverter.wM(dest) ? null : dQC(dest), 2);
		}

		// Sets the subject property
		public void SetReplyToAddress(string subject)
		{
			V(ByteConverter.wM(subject) ? null : dQC(subject), 3);
		}

		// Sets the reply-to property
		public void SetCorrelation(string queue)
		{
			V(ByteConverter.wM(queue) ? null : dQC(queue), 4);
		}

		// Sets the correlation-id property		
		public void SetContentTypeValue(string cid)
		{
			V(ByteConverter.wM(cid) ? null : dQC(cid), 5);
		}

		// Sets the content-type property
		public void SetContentEncodingValue(string content_type)
		{
			V(ByteConverter.wM(content_type) ? null : dQJ(content_type), 6);
		}
        
		// Sets the content-encoding property
		public void SetGroupIdText(string content_encoding)
		{
			V(ByteConverter.wM(content_encoding) ? null : dQJ(content_encoding), 7);
		}
        
		// Sets the absolute-expiry-time property
		public void SetAbsoluteExpiryValue(long expiry)
		{
			V(expiry < 0L ? null : dQQ(expiry), 8);
		}
        
		// Sets the creation-time property
		public void SetCreationTimeValue(long creation)
		{
			V(creation < 0L ? null : dQQ(creation), 9);
		}
        
		// Sets the group-id property
		public void SetGroupIdName(string group_id)
		{
			V(ByteConverter.wM(group_id) ? null : dQC(group_id), 10);
		}
        
		// Sets the group-sequence property
		public void SetGroupSequenceValue(long seq)
		{
			// A value above 4294967295 raises error 202. A negative value clears the field.
			if(seq > 4294967295L)
				throw new EdiException(202, "The maximum valid GroupSequence is 4294967295.");
			
			if(seq < 0)
				V(null, 11);
			else
				V(dQi(seq), 11);
		}
        
		// Sets the reply-to-group-id property
		public void SetReplyToGroupIdValue(string group)
		{
			V(ByteConverter.wM(group) ? null : dQC(group), 12);
		}
	}

	// Provides an AMQP 1.0 message application-properties section.
	internal sealed class AnnotationsSection : AmqpValue
	{
		// Constructs an instance of type ApplicationProperties.
		public AnnotationsSection()
		{
			this.dNp(dQg(116));
			this.dNv(0xc1);
		}

		// Sets the value for a key.
		public void AddAnnotation(string key, string value)
		{
			// The map is stored flat as key, value, key, value, so keys sit at even positions.
			int count = A();
			AmqpValue buff = dQC(value);
			
			// The literal "(null)" is stored as the value from bq() instead of as a string.
			if(ByteConverter.av(value, "(null)"))
			{
				buff = bq();
			}

			// An existing key is overwritten in place, so each key appears only once.
			for(int i = 0; i < count; i += 2)
			{
				string okey = dNF(i).eT();
				if(okey.Equals(key))
				{
					V(buff, i+1);
					return;
				}
			}

			// A new pair is appended at the end. With 4 entries already, the key goes to 4 and the
			// value to 5.
			V(dQC(key), count);
			V(buff, count+1);
		}
        
		// Returns the raw data for this section.
		public override byte[] Encode()
		{
			byte[] map_buffer = bA();

			// Fix up the map encoding
			dNv((map_buffer.Length <= 255) ? 0xc1 : 0xd1);
			
			byte[] raw_data = base.Encode();

			return raw_data;
		}
	}
}
