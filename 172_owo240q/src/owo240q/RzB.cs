using System;
using EvdeFen.Core;

namespace owo240q {
internal class RzB : GQ {  

    public RzB(RRk iop) : base(iop) {}

    public override void QW(string str) {

        int num = 0;
        if (!ajo.X()) {
            string value = j.ToString();
            if (value.Equals("/json/success")){
                successValue = ajp;    
            } else if (value.Equals("/json/code")) {
                errorCode = ajp;
                try {
                    num = JQ.AB(errorCode ,0);
                    if (num == 2003) {
                        errorCode = "404";
                    } // end of if [well its a 404]
                } catch (fL) {   
                }    
            } else if (value.Equals("/json/message")) {
                errorMessage = ajp;
            } else if (value.Equals("/json/data/getResultUrl")) { // Used for Queries
                resultUrl = ajp;
            } // end of if - else
        } // End of if (!ajo.X())

        if (ajy.R()-1 == 0) {
            bool isSuccess = JQ.Ae(successValue, true);
            if (isSuccess == false) { // if this was a failed request
                if (!JQ.Wx(errorCode)) {
                    try {
                        num = JQ.AB(errorCode ,0);
                    } catch (fL) {
                    }
                }
                if (num == 390110 ||  num == 390111 || 
                    num == 390113 || num == 390114 || 
                    num == 390115 || num == 390112) {
                    ajc = new uN(errorCode, errorMessage);
                } else {
                    ajc = new fL(!JQ.Wx(errorCode) ? errorCode : "CoreException", JQ.Wg("[{0}] {1}", errorCode, errorMessage));
                }
            } // end of if [request failed]
        } // This block of logic at "end responses only"
        base.QW(str);
    } // End of QW
    private string successValue;
    private string errorCode;
    private string errorMessage;
    private string resultUrl;
}
}
