/*
 * Posts one new status with a single POST to statuses/update.json. RunRequest checks the "text"
 * attribute, authenticates, sends the text as the API's status parameter, adds the optional reply,
 * location and display fields, and passes the first page of the JSON reply to FetchFirstPage.
 */
using System;
using Microsoft.VisualBasic;

namespace App.Drivers
{
    /// <summary>
    /// Twitter Statuses Update Procedure
    ///    
    /// Updates the authenticating users status. The update text must be provided along with the procedure input.    
    /// For additional reference, please see the Twitter API documentation.
    ///
    /// </summary>    
    class StatusUpdate : TwitterConnectorBase, IApiMethod
    {
        /// <summary>
        /// Any failure in RunRequest is rethrown as a CommandException, and the scope's W runs in
        /// finally whenever l() returns false.
        /// </summary>
        public void Execute(IRequestContext requestContext) {
            Context = requestContext;

            RequestScope scope = new RequestScope(Context.dY());
            try {
                RunRequest(scope);
            }
            catch (Exception e) {
                throw new CommandException(ApiHelpers.rp(e));
            }
            finally {
                if (!scope.l()) {
                    scope.W();
                }
            }
        }

        /// <summary>
        /// RequireAttribute runs before Authenticate, so the text check precedes any authentication
        /// step.
        /// </summary>
        private void RunRequest(RequestScope context)
        {
            // Verify text was set
            this.RequireAttribute("text");

            // Construct the Url
            string url = "https://api.twitter.com/1.1/statuses/update.json";

            // Set any Authentication Properties
            this.Authenticate();
        
            // Request data
            QueryParameters data = new QueryParameters();
            // The input is called text, but the API parameter is status.
            data.V("status", Context.dH("text"));

            string trimuser = Context.dH("trim_user");
            // trim_user is sent only for the exact, case-sensitive string "true". Any other value,
            // including "false", omits it. A null value makes Equals throw, which Execute turns
            // into a CommandException.
            if (trimuser.Equals("true")) {
                data.V("trim_user", trimuser); 
            }

            string in_reply_to_status_id = Context.dH("in_reply_to_status_id");
            // Optional values are forwarded only when neither null nor "". lat and long are
            // checked separately, so one can be sent without the other.
            if (in_reply_to_status_id != null && !in_reply_to_status_id.Equals("")) { 
                data.V("in_reply_to_status_id", in_reply_to_status_id);
            }
            
            string lat = Context.dH("lat");
            if ( lat != null && !lat.Equals("")) {
                data.V("lat", lat);
            }
            
            string _long = Context.dH("long");
            if ( _long != null && !_long.Equals("")) {
                data.V("long", _long);
            }
            
            string place_id = Context.dH("place_id");
            if (place_id != null && !place_id.Equals("")) {
                data.V("place_id", place_id); 
            }
            
            string display_coordinates = Context.dH("display_coordinates");
            // Same rule as trim_user: only "true" is sent, and calling Equals on a null value
            // throws.
            if (display_coordinates.Equals("true")) {
                data.V("display_coordinates", display_coordinates);            
            }
                
            // Get the response
            if (this.TrySend(context, "POST", url, data)) {
                // Parse the response
                this.FetchFirstPage(context.Q(), "/json");
            }
        }

        /// <summary>
        /// Returns the builder's text: the auth and proxy blocks, the inputs with their API-side
        /// limits, and the shared status output columns.
        /// </summary>
        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.qd("<rsb:info desc='Updates an authors status. Authentication required.'>");
            builder.qd(TwitterConnectorBase.AuthInputs);
            builder.qd("<input name='text' desc='The text of the new status. (Up to 140 characters.)' required='true'/>");
            builder.qd("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
            builder.qd("<input name='in_reply_to_status_id' desc='The ID of an existing status that the update is in reply to. ' />");
            builder.qd("<input name='lat' desc='The latitude of the location this tweet refers to. This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. It will also be ignored if there is not a corresponding long parameter.' />");
            builder.qd("<input name='long' desc='The longitude of the location this tweet refers to. The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' />");
            builder.qd("<input name='place_id' desc='A place in the world. These IDs can be retrieved from geo/reverse_geocode. ' />");
            builder.qd("<input name='display_coordinates' desc='Whether or not to put a pin on the exact coordinates a tweet has been sent from. ' values='true,false' default='false' />");
            builder.qd(TwitterConnectorBase.ProxyAndFirewallInputs);            
            builder.qd(TwitterConnectorBase.BuildStatusOutputs(""));
            builder.qd("</rsb:info>");
            string description = builder.ToString();
            return description;
        }

    }
}
