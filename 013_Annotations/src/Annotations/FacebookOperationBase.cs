/*
 * Shared helpers for Facebook operations: turning date inputs into Unix-second strings, fetching
 * required inputs, and turning a Graph API JSON error body into a thrown
 * ConnectorRuntimeException. ThrowFacebookError parses through a ResponseProcessor and then reads
 * parsed records from the private responses list, which AddResponse fills. Static strings hold
 * reusable rsb input descriptions for auth, date range and location. Context must be set before
 * ThrowFacebookError runs, because the processor is built from it.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

namespace Annotations
{
    internal class FacebookOperationBase : ServiceConnectorBase
    {
        public string ToUnixTimestamp(string value) //DateToUnixTimestamp
        {
            // A value that int.Parse accepts is returned unchanged, so 12345 stays 12345. Anything
            // else is treated as a date.
            try
            {
                int.Parse(value);
                return value;
            }
            catch (Exception)
            {
                try
                {
                    DateParser parsedDate = DateParser.L(value);
                    string dateText = parsedDate.H("");
                    // The epoch is converted with ToLocalTime before the subtraction, and the int
                    // cast drops fractional seconds from TotalSeconds.
                    TimeSpan timeSpan = DateTime.Parse(dateText) - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
                    int seconds = (int)timeSpan.TotalSeconds;
                    return string.Concat(seconds);
                }
                catch (Exception ex)
                {
                    // A failure in either date step surfaces as ConnectorRuntimeException. The
                    // int.Parse failure only selects this path and is never reported.
                    throw new ConnectorRuntimeException(ex);
                }
            }
        }

        public string ParseDateText(DateParser parser, string text) //ConvertToString
        {
            return parser.M(text).H("");
        }

        public string GetRequiredInput(string name, ExecutionContext context)    //GetInput
        {
            // The input is read twice. The first read decides whether to throw a CoreException
            // naming the missing input.
            if (StringHelper.Um(context.Qh(name)))
            {
                throw ErrorFactory.r("CoreException", "The input {0} is required for this operation.", new object[1]
                {
                    name
                });
            }

            return context.Qh(name);
        }

        public void ThrowFacebookError(string json, string defaultMessage)   //ThrowErrorFromJson
        {
            string message = "";
            // Only text that starts with { and ends with } is parsed; anything else falls through
            // to defaultMessage.
            if (!StringHelper.Um(json) && json.StartsWith("{") && json.EndsWith("}"))
            {
                // responses is cleared first so records from an earlier call cannot be read as
                // this error.
                responses.Clear();
                ResponseProcessor processor = new ResponseProcessor(Context);
                processor.d(this);
                processor.t(json, new ParameterMap(), "/json/error", true);
                if (responses.f() > 0)
                {
                    Record2 error = responses.B(0);
                    // error_user_msg wins over message. Type, code and Subcode are then appended,
                    // so message X with type T and code 7 yields "X Type: T Code: 7".
                    if (error.JC("error_user_msg") == 1 && !StringHelper.Um(error.JF("error_user_msg")))
                    {
                        message = error.JF("error_user_msg");
                    }
                    else if (error.JC("message") == 1 && !StringHelper.Um(error.JF("message")))
                    {
                        message = error.JF("message");
                    }
                    if (error.JC("type") == 1 && !StringHelper.Um(error.JF("type")))
                    {
                        message = message + " Type: " + error.JF("type");
                    }

                    if (error.JC("code") == 1 && !StringHelper.Um(error.JF("code")))
                    {
                        message = message + " Code: " + error.JF("code");
                    }

                    if (error.JC("Subcode") == 1 && !StringHelper.Um(error.JF("Subcode")))
                    {
                        message = message + " Subcode: " + error.JF("Subcode");
                    }
                }
            }

            // When no field produced text, defaultMessage is used. Every path through this method
            // ends in the throw below.
            if (StringHelper.Um(message))
            {
                message = defaultMessage;
            }

            throw new ConnectorRuntimeException(message);
        }

        public void AddResponse(ExecutionContext context)
        {
            // Appends the record from context.QF to responses, the list ThrowFacebookError reads
            // after parsing.
            responses.Add(context.QF());
        }

        private ResultList<Record2> responses = new ResultList<Record2>();

        /// <summary>
        /// Rsb input fragments shared by operation descriptions. The AccessToken text says that an
        /// empty value falls back to a default token.
        /// </summary>
        protected internal static string AuthInputs = "<input name='AccessToken' desc='The OAUTH access token. If empty will use default token.' /><input name='Version' desc='The Graph API version to use.' default='2.2' />";

        protected internal static string DateRangeInputs = "<input name='Fromdatetime'   desc='A datetime representing the earliest date to start the search from. This can alternatively be input as a Unix Timestamp.' /><input name='ToDateTime'     desc='A datetime representing the latest date to search up until. This can alternatively be input as a Unix Timestamp.' />";

        protected internal static string LocationInputs = "<input name='Location'       desc='Location of the place to search for. May be used instead of a latitude and longitude.' /><input name='Latitude'       desc='Latitude of the place to search for.' /><input name='Longitude'      desc='Longitude of the place to search for.' /><input name='Distance'       desc='Distance to search from the location, units are in meters.' />";

        protected internal ExecutionContext Context;
    }

}
