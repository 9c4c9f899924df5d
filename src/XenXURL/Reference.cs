/*
 * Calls five remote SOAP operations over HTTP through the SoapHttpClientProtocol base class, with
 * Xen as the client and Result as the reply that F1 to F4 return. Each operation has a blocking
 * form that puts its arguments in an object array, passes them to Invoke and casts the first
 * element of the returned array. Each also has a Begin/End pair that does the same through
 * BeginInvoke and EndInvoke. The attributes tie each method to a SOAP action using
 * document/literal wrapped messages, so parameter names and Result field names become element
 * names on the wire. Warning 1591, for missing XML doc comments, is turned off for the file and
 * restored at its end.
 */
#pragma warning disable 1591

namespace MailRadar.XenXURL {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    /// Takes the URL, timeouts, credentials and the Invoke machinery from SoapHttpClientProtocol;
    /// the binding attribute names the SOAP binding and the namespace its operations belong to.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="XenSoap", Namespace="http://selnoro.com/webservices/")]
    public class Xen : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public Xen() {
            // Sets the default endpoint; callers can assign Url afterwards to send the same calls
            // to another server.
            this.Url = "http://service-host.example/XenX.asmx";
        }
        
        /// <summary>
        /// Sends l as the only child of the wrapped request element; if the server answers with a
        /// fault, Invoke throws a SoapException, so a Result is returned only on success.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/F1", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result F1(string l) {
            object[] results = this.Invoke("F1", new object[] {
                        l});
            // results holds the return value first and any out values after it, so index 0 is the
            // deserialized Result.
            return ((Result)(results[0]));
        }
        
        /// <summary>
        /// Starts the same call without blocking; callback is raised when it completes and
        /// asyncState is handed back through the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginF1(string l, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("F1", new object[] {
                        l}, callback, asyncState);
        }
        
        /// <summary>
        /// Needs the IAsyncResult that BeginF1 returned; EndInvoke blocks until the reply arrives
        /// and rethrows any fault or transport error raised by the call.
        /// </summary>
        public Result EndF1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Result)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/F2", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result F2(string l, string e) {
            // The array order must match the parameter order, l then e, because Invoke maps the
            // values to request elements by position.
            object[] results = this.Invoke("F2", new object[] {
                        l,
                        e});
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginF2(string l, string e, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("F2", new object[] {
                        l,
                        e}, callback, asyncState);
        }
        
        public Result EndF2(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Result)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/F3", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result F3(string l, int o) {
            // o is boxed into the array and serialized as an integer element after l.
            object[] results = this.Invoke("F3", new object[] {
                        l,
                        o});
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginF3(string l, int o, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("F3", new object[] {
                        l,
                        o}, callback, asyncState);
        }
        
        public Result EndF3(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Result)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/F4", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Result F4(string l) {
            object[] results = this.Invoke("F4", new object[] {
                        l});
            return ((Result)(results[0]));
        }
        
        public System.IAsyncResult BeginF4(string l, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("F4", new object[] {
                        l}, callback, asyncState);
        }
        
        public Result EndF4(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Result)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/F5", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void F5() {
            // Sends an empty argument array and ignores the reply array, but it still waits for
            // the response and still throws if the server returns a fault.
            this.Invoke("F5", new object[0]);
        }
        
        public System.IAsyncResult BeginF5(System.AsyncCallback callback, object asyncState) {
            // Completing this call still requires EndF5, which is the point where any fault from
            // the call is rethrown.
            return this.BeginInvoke("F5", new object[0], callback, asyncState);
        }
        
        public void EndF5(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
    
    /// <summary>
    /// XmlSerializer fills the public fields of this reply from child elements with the same names
    /// in the service namespace. A field whose element is absent keeps its default value: 0 for the
    /// ints and null for the string.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://selnoro.com/webservices/")]
    public class Result {
        
        public int result;
        
        public string error_string;
        
        public int days;
    }
}

#pragma warning restore 1591
