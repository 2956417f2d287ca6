/*
 * Fills an employee-update request and describes its inputs. FillRequest runs xC on an
 * EmployeeDeleter and adds IncludeRetElements when given. It then requires an id and runs b, U,
 * the builder call Sx, e and c in that order. Every exception in this sequence, including the
 * missing-id error, is rethrown wrapped in a HandlerException.
 */
using System;
namespace QbXmlRequests
{
    class EmployeeUpdate : DeleteEmployeeBase, IRequestProcessor
    {
        public void FillRequest(RequestContext context)
        {
            EmployeeDeleter input = new EmployeeDeleter();
            try
            {
                // xC runs before the id is checked, so it has already acted on the builder even
                // when the request is later rejected.
                this.xC(context, input);
                if (!FlagHelper.rW(context.TF("includeretelements")))
                {
                    input.qq("IncludeRetElements=" + context.TF("includeretelements"));
                }
                // The id is set only when rW is false for it. Otherwise the 500 error naming
                // Employee is thrown, and the catch below wraps it.
                if (!FlagHelper.rW(context.TF("id")))
                {
                    input.qf(context.TF("id"));
                }
                else
                    throw ErrorFactory.b("500", "Please enter the ID of the {0} you want to update.", "Employee");
                this.b(context, input);
                this.U(context, input);
                // Sx sits between the U step and the e step, so b and U act before it and e and c
                // act after it.
                input.Sx();
                e(context, input);
                c(context, input);
            }
            catch (Exception ex)
            {
                throw new HandlerException(ex);
            }
        }
        public string GetInfoXml()
        {
            InfoBuilder info = new InfoBuilder();
            info.MP("<rsb:info            desc='Updates a Employee in QuickBooks.'>");
            // The inherited fragments I, h(), dmq and i surround the explicit id and outputitem
            // inputs.
            info.MP(I);
            info.MP("<input name=id       desc='The Employee ID. The employee must exist in QuickBooks Employee list.' required=true/>");
            info.MP("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be an entity.' default='entity' values='entity,earnings'/>");
            info.MP(h());
            info.MP(dmq);
            info.MP(i);
            info.MP("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        protected override internal int ProcessingPriority()
        {
            return 1;
        }
    }
}
