/*
 * Posts a new status to the statuses/update.json endpoint. Execute makes a ConnectionRegistry from
 * the context, runs _NewRequest, rethrows any failure as ProtocolVersionException, and afterwards
 * calls Q unless g() is true. _NewRequest checks the text attribute and builds the form parameters
 * from optional inputs. It then collects media ids, either by running MediaUploadOperation or from
 * up to four MediaId values, sends one POST and reads the JSON reply.
 */
using System;

namespace TwitterConnector
{
    class UpdateStatusOperation : TwitterOperationBase, CommandBase
    {

        public void Execute(OperationContext requestState)
        {
            context = requestState;
            ConnectionRegistry httpClient = new ConnectionRegistry(context.BP());
            try
            {
                _NewRequest(httpClient);
            }
            catch (Exception e)
            {
                throw new ProtocolVersionException(StringUtil.bS(e));
            }
            finally
            {
                if (!httpClient.g()) httpClient.Q();
            }
        }

        private void _NewRequest(ConnectionRegistry httpClient)
        {
            // Runs first, ahead of InitializeAuthentication and any request.
            RequireAttribute("text");

            string url = "https://api.twitter.com/1.1/statuses/update.json";

            InitializeAuthentication();
            ConnectionPropertySet parameters = new ConnectionPropertySet();
            parameters.l("status", context.Gr("text"));
            String trim_user = context.Gr("trim_user");
            // Only the exact value true is forwarded; false or any other text leaves trim_user out
            // of the request.
            if (trim_user.Equals("true"))
            {
                parameters.l("trim_user", trim_user);
            }

            String in_reply_to_status_id = context.Gr("in_reply_to_status_id");
            // Optional ids and coordinates are added only when present and non-empty, so blank
            // inputs never reach the API.
            if (!(in_reply_to_status_id == null || in_reply_to_status_id.Equals("")))
            {
                parameters.l("in_reply_to_status_id", in_reply_to_status_id);
            }

            String latitude = context.Gr("lat");
            if (!(latitude == null || latitude.Equals("")))
            {
                parameters.l("lat", latitude);
            }

            String longitude = context.Gr("long");
            if (!(longitude == null || longitude.Equals("")))
            {
                parameters.l("long", longitude);
            }

            String place_id = context.Gr("place_id");
            if (!(place_id == null || place_id.Equals("")))
            {
                parameters.l("place_id", place_id);
            }

            String display_coordinates = context.Gr("display_coordinates");
            // Like trim_user, display_coordinates is sent only when it is exactly true.
            if (display_coordinates.Equals("true"))
            {
                parameters.l("display_coordinates", display_coordinates);
            }

            String media_ids = "";
            // MediaFilePath is checked first: when its Gt count is above zero, the MediaId inputs
            // are ignored and only the uploaded ids are sent.
            if (context.Gt("MediaFilePath") > 0)
            {
                IInfoRow[] upload = context.Ie(new MediaUploadOperation(), context.BP(), null);
                // Upload ids are read from the first row under 1-based keys: if
                // upload[0].By("MediaId") gives 3, the loop reads MediaId#1 through MediaId#3.
                for (int i = 1; i <= upload[0].By("MediaId"); i++)
                {
                    //cheap join function
                    if (!StringUtil.Pl(media_ids))
                    {
                        media_ids = media_ids + ",";
                    }
                    media_ids = media_ids + upload[0].BH("MediaId#" + i);
                }
            }
            else if (context.Gt("MediaId") > 0)
            {
                // When context.Gt("MediaId") is above 4, an error is thrown before any request;
                // Execute's catch then rewraps it as ProtocolVersionException.
                if (context.Gt("MediaId") <= 4)
                    for (int i = 0; i < context.Gt("MediaId"); i++)
                    {
                        //cheap join function
                        String s = context.An("MediaId", i);
                        if (!StringUtil.Pl(media_ids))
                        {
                            media_ids = media_ids + ",";
                        }
                        media_ids = media_ids + s;
                    }
                else
                {
                    throw TwitterErrors.Create("500", "You may include up to 4 photos or 1 animated GIF or 1 video in a Tweet!");
                }
            }

            // With no media, media_ids stays empty and the parameter is left out.
            if (!(media_ids == null || media_ids.Equals("")))
            {
                parameters.l("media_ids", media_ids);
            }

            // The single POST carries every collected parameter; the reply is read from the /json
            // root.
            SendRequest(httpClient, "POST", url, parameters);

            ReadJsonResult(httpClient.h(), "/json");
        }

        public string Describe()
        {
            //"Updates the authenticating user's status. Requires authentication."
            StringBuilderList arr = new StringBuilderList();
            // The text input is marked required, matching the RequireAttribute check, and the
            // outputs come from StatusOutputs with no prefix.
            arr.Cn("<rsb:info desc='Updates an authors status. Authentication required.'>");
            arr.Cn(AuthInputSchema);
            arr.Cn("<input name='text' desc='The text of the new status. (Up to 140 characters.)' required='true'/>");
            arr.Cn("<input name='trim_user' desc='When set to true, each tweet returned in a timeline will include a user object including only the status authors numerical ID.' values='true,false' default='false' />");
            arr.Cn("<input name='in_reply_to_status_id' desc='The ID of an existing status that the update is in reply to. ' />");
            arr.Cn("<input name='lat' desc='The latitude of the location this tweet refers to. " +
                                               "This parameter will be ignored unless it is inside the range -90.0 to +90.0 (North is positive) inclusive. " +
                                               "It will also be ignored if there is not a corresponding long parameter.' />");
            arr.Cn("<input name='long' desc='The longitude of the location this tweet refers to. " +
                                               "The valid ranges for longitude are -180.0 to +180.0 (East is positive) inclusive. " +
                                               "This parameter will be ignored if outside that range, if it is not a number, if geo_enabled is disabled, or if there not a corresponding lat parameter.' />");
            arr.Cn("<input name='place_id' desc='A place in the world. These IDs can be retrieved from geo/reverse_geocode. ' />");
            arr.Cn("<input name='display_coordinates' desc='Whether or not to put a pin on the exact coordinates a tweet has been sent from. ' values='true,false' default='false' />");
            arr.Cn(ConnectionInputSchema);
            arr.Cn(StatusOutputs(""));
            arr.Cn("</rsb:info>");

            string info = arr.ToString();
            return info;
        }

    }
}
