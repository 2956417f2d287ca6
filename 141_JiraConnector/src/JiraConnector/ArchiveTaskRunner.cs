/*
 * Submits a Jira Cloud task request, then polls that task until it reaches a terminal status or
 * the timeout runs out. The URL, HTTP method and body arrive as the taskUrl, requesttype and
 * postdata inputs. Execute calls SubmitTask to send the request and GetTaskUrl to turn the reply
 * into a status URL. Each poll then runs through a TaskPoller that has this object as its
 * callback, and OnResponse records the status that IsFinished tests. WaitOrCancel runs before
 * every poll and every resubmission: it pauses half a second, or, once the timeout is spent, posts
 * a cancel and throws.
 */
using System;

namespace JiraConnector
{
    internal class ArchiveTaskRunner : ExecutableOperation, IBatchItem
    {
        private OperationRequest request;
        /// <summary>
        /// IsFinished compares the latest reported status against this list; any of these values
        /// ends the polling loop in Execute.
        /// </summary>
        private static string[] TerminalStatuses = new string[]
        {
            "COMPLETE",
            "FAILED",
            "CANCEL_REQUESTED",
            "CANCELLED",
            "DEAD"
        };
        private string operationName;
        /// <summary>
        /// Latest status written by OnResponse; it is null until the first poll response arrives.
        /// </summary>
        private string status;
        /// <summary>
        /// When set, IsFinished is true whatever the status, so the do-while loop in Execute stops
        /// after its first poll.
        /// </summary>
        private bool ignoreTaskResult;
        public void Execute(OperationRequest request)
        {
            // The IsCloudInstance check runs before any field is stored or any request is sent, so
            // a rejected call has no side effects.
            bool flag = !ConnectionStringParser.tn(request.NT("IsCloudInstance"), false);
            if (flag)
            {
                throw JiraErrors.CreateError(0, "The '{0}' operation is supported only in the {1} version.", new object[]
                {
                    request.NT("operationName"),
                    "Jira Cloud"
                });
            }
            this.request = request;
            this.operationName = request.NT("operationName");
            this.ignoreTaskResult = ConnectionStringParser.tn(request.NT("IgnoreTaskResult"), false);
            ResultRow parameters = request.TP();
            ConnectionStringParser.mt(request.Tj(), parameters, false);
            // Timeout is multiplied by 1000 before use; an input of 30 becomes 30000. WaitOrCancel
            // treats a value of 0 or less as no limit, and 0 is the fallback passed here.
            long num = ConnectionStringParser.tM(request.NT("Timeout"), 0L) * 1000L;
            // Start reading taken before the first submission. WaitOrCancel subtracts it from a
            // fresh reading, so the timeout also covers time spent waiting for another archival
            // task to finish.
            long num2 = nki.Au();
            string text = request.NT("taskUrl");
            string text2 = request.NT("requesttype");
            string text3 = request.NT("postdata");
            // SubmitTask may wait and resubmit while another task is running; it returns null when
            // HandleSubmitError turns the failure into a result row.
            string text4 = this.SubmitTask(text3, text2, text, num2, num);
            string text5 = this.GetTaskUrl(text4);
            // If GetTaskUrl yields no URL, polling is skipped and Execute returns.
            flag = !ConnectionStringParser.Kp(text5);
            if (flag)
            {
                // The poll reuses the request parameters but points them at the task status URL
                // with a GET, with /json as the repeat element path.
                parameters.Iz("repeatelementxpath", "/json");
                parameters.Iz("url", text5);
                parameters.Iz("requesttype", "get");
                TaskPoller poller = new TaskPoller(request, new JiraRestRequest(), parameters, this);
                // Because this is a do-while, at least one wait and one poll always happen. The
                // wait comes first in each pass (or cancels and throws on timeout), and OnResponse
                // updates status before the loop test.
                do
                {
                    this.WaitOrCancel(num2, num, text5);
                    poller.Start();

                }
                while (!this.IsFinished());
            }
        }

        /// <summary>
        /// Sends the task request. If the server replies that an issue archival task is already
        /// running, it waits one interval and calls itself again, so these retries are bounded only
        /// when a timeout is set. Other BatchExceptions go to HandleSubmitError, and null is
        /// returned when that handler does not throw.
        /// </summary>
        private string SubmitTask(string postData, string requestType, string taskUrl, long startTime, long timeout)
        {
            JiraRestRequest restRequest = new JiraRestRequest(this.request);
            restRequest.sd(postData, taskUrl);
            try
            {
                return restRequest.S(requestType);
            }
            catch (BatchException ex)
            {
                if (ConnectionStringParser.UD(ex.L(), "An issue archival task is already running with ID", true))
                {
                    // taskUrl is null here, so on timeout there is nothing to cancel and only the
                    // timed-out error is thrown.
                    this.WaitOrCancel(startTime, timeout, null);
                    return this.SubmitTask(postData, requestType, taskUrl, startTime, timeout);
                }
                this.HandleSubmitError(ex);
            }
            return null;
        }

        /// <summary>
        /// Any of three filter-validation messages is reported as a result row instead of an
        /// exception: the row is cleared, status is set to Failed, the processed message is stored
        /// as result, and Tb is called. Every other error is rethrown unchanged.
        /// </summary>
        private void HandleSubmitError(BatchException error)
        {
            bool flag = !ConnectionStringParser.UD(error.L(), "The specified filter is invalid", true) && !ConnectionStringParser.UD(error.L(), "Filter has invalid values", true) && !ConnectionStringParser.UD(error.L(), "filter contains invalid values", true);
            if (!flag)
            {
                this.request.TM().gr(true);
                this.request.TM().Tv().Clear();
                this.request.TM().TF().Clear();
                this.request.TM().Iz("status", "Failed");
                this.request.TM().Iz("result", ConnectionStringParser.Cr(ConnectionStringParser.Ur(error.L(), "\"", "")));
                this.request.Tb();
                return;
            }
            throw error;
        }

        /// <summary>
        /// Derives the status URL from the submit reply. taskId is read from the JSON root and
        /// appended to the url input as /rest/api/3/task/{id}; for taskId 10001 that gives url +
        /// /rest/api/3/task/10001. JSON without a taskId throws, and a reply rejected by Kp yields
        /// null, so Execute skips polling.
        /// </summary>
        private string GetTaskUrl(string response)
        {
            if (ConnectionStringParser.UU(response, "", true))
            {
                return response;
            }
            string result;
            if (!ConnectionStringParser.Kp(response))
            {
                JsonPathReader reader = new JsonPathReader(this.request);
                UserInputStore mappings = new UserInputStore();
                mappings.t("/json/taskId", "taskId");
                reader.t(mappings, "/json", false);
                reader.W(response);
                BatchList<ResultRow> rows = reader.J();
                string text = null;
                bool flag2 = rows != null && rows.IN() > 0;
                if (flag2)
                {
                    text = rows.Ik(0).gk("taskId");
                }
                bool flag = !ConnectionStringParser.Kp(text);
                if (flag)
                {
                    result = this.request.NT("url") + "/rest/api/3/task/" + text;
                    return result;
                }
                throw JiraErrors.CreateError(0, "Could not find the Jira task Id.", new object[0]);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// While the timeout is 0 or less, or the elapsed time is still below it, this sleeps 500
        /// and returns; with a timeout of 30000 and 12000 elapsed, it sleeps. Once elapsed reaches
        /// the timeout and a task URL is known, it POSTs to taskUrl + /cancel and ignores any
        /// BatchException from that call. It then always throws the timed-out error naming the
        /// operation.
        /// </summary>
        private void WaitOrCancel(long startTime, long timeout, string taskUrl)
        {
            long num = nki.Au() - startTime;
            bool flag = timeout <= 0L || timeout > num;
            if (flag)
            {
                try
                {
                    System.Threading.Thread.Sleep(500);
                }
                catch (System.Exception)
                {
                }
                return;
            }
            try
            {
                flag = !ConnectionStringParser.Kp(taskUrl);
                if (flag)
                {
                    ResultRow parameters = this.request.TP();
                    ConnectionStringParser.mt(this.request.Tj(), parameters, false);
                    parameters.Iz("url", taskUrl + "/cancel");
                    parameters.Iz("requesttype", "post");
                    TaskPoller poller = new TaskPoller(this.request, new JiraRestRequest(), parameters, this);
                    poller.Start();
                }
            }
            catch (BatchException)
            {
            }
            throw JiraErrors.CreateError(0, "The '{0}' operation timed out.", new object[]
            {
                this.operationName
            });
        }

        /// <summary>
        /// Polling ends when task results are ignored or the last status is one of
        /// TerminalStatuses.
        /// </summary>
        private bool IsFinished()
        {
            bool result = this.ignoreTaskResult || ConnectionStringParser.Un(TerminalStatuses, this.status, true);
            return result;
        }

        /// <summary>
        /// Poll callback: stores the row's status and, once IsFinished holds, calls Tb on the
        /// request. Execute's loop ends on the same test.
        /// </summary>
        public void OnResponse(ResultRow row)
        {
            this.status = row.gk("status");
            bool flag = IsFinished();
            if (flag)
            {
                this.request.Tb();
            }

        }

        public string GetDefaultValue()
        {
            string result = null;
            return result;
        }
    }
}
