using System.Data.Common;
namespace Archiving
{
	// Provides the AMQP 1.0 SASL-Mechanisms frame.
	// This class is used to retrieve the list of available SASL authentication mechanisms from the server.
	internal sealed class SaslMechanisms : AmqpValue
	{
		// Returns the mechanisms field.
		public string[] GetMechanisms()
		{
			string[] mechanisms = dQx(dNF(0));

			return mechanisms;
		}
	}

	// Provides the AMQP 1.0 SASL-Init frame.
	// This class is used to authenticate to the server, providing a selected
	// SASL mechanism and (optionally) an initial response.
	internal sealed class SaslInit : AmqpValue
	{
		// Constructs an instance of type SASL-Init.
		public SaslInit()
		{
			// The SASL-Init descriptor is 65, and 192 is the same list encoding as 0xc0.
			dNp(dQg(65));
			dNv(192);
		}

		// Sets the mechanism field.
		public void SetMechanism(string smechanism)
		{
			V(dQJ(smechanism), 0);
		}
		
		// Sets the initial-response field.
		public void SetInitialResponse(byte[] data)
		{
			V(dQu(data), 1);
		}

		// Sets the hostname field.
		public void SetHostnameValue(string hostname)
		{
			V(dQC(hostname), 2);
		}
	}

	// Provides the AMQP 1.0 SASL-Outcome frame.
	// This class is used to indicate the result of the SASL authentication stage.
	internal sealed class SaslOutcome : AmqpValue
	{
		// Returns the code field.
		public int GetOutcome()
		{
			int code = dQa(dNF(0));

			// Valid SASL outcome codes are 0 through 4. Any other value raises error 600.
			if(code < 0 || code > 4)
				throw new EdiException(600, "Invalid SASL Code.");
			
			return code;
		}
	}
}
