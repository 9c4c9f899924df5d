/*
 * Client for a remote license service reached over SOAP through SoapHttpClientProtocol.
 * ValidateLicense and UpdateOnlineStatus send the license string, plus an int for
 * UpdateOnlineStatus, and return the int the service replies with; PingLicense returns nothing.
 * Each call blocks until the reply arrives and also has a Begin/End pair that runs it without
 * blocking. Server faults surface as exceptions from Invoke or EndInvoke. Warning 1591 is turned
 * off for the file and restored at its end.
 */
#pragma warning disable 1591

namespace MailRadar.localhost {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LicenseSoap", Namespace="http://selnoro.com/webservices/")]
    public class License : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public License() {
            // The default endpoint is on the local machine; assign Url before calling to reach
            // another host.
            this.Url = "http://localhost/ServiceLicenseCheck/ServiceLicenseCheck.asmx";
        }
        
        /// <summary>
        /// Uses the wrapped document/literal style, so the string is sent as an element named
        /// license and the int reply is taken from results[0]. A SOAP fault throws a SoapException
        /// instead of returning.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/ValidateLicense", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ValidateLicense(string license) {
            object[] results = this.Invoke("ValidateLicense", new object[] {
                        license});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginValidateLicense(string license, System.AsyncCallback callback, object asyncState) {
            // callback runs when the reply arrives; pass the returned IAsyncResult to
            // EndValidateLicense to get the value.
            return this.BeginInvoke("ValidateLicense", new object[] {
                        license}, callback, asyncState);
        }
        
        public int EndValidateLicense(System.IAsyncResult asyncResult) {
            // Blocks until the call completes and rethrows any fault or transport error it raised.
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/UpdateOnlineStatus", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int UpdateOnlineStatus(string license, int online) {
            // license and online are sent in that order as two child elements of the request.
            object[] results = this.Invoke("UpdateOnlineStatus", new object[] {
                        license,
                        online});
            return ((int)(results[0]));
        }
        
        public System.IAsyncResult BeginUpdateOnlineStatus(string license, int online, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateOnlineStatus", new object[] {
                        license,
                        online}, callback, asyncState);
        }
        
        public int EndUpdateOnlineStatus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((int)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://selnoro.com/webservices/PingLicense", RequestNamespace="http://selnoro.com/webservices/", ResponseNamespace="http://selnoro.com/webservices/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void PingLicense(string license) {
            // No reply value is read, but Invoke still waits for the response and throws on a
            // fault.
            this.Invoke("PingLicense", new object[] {
                        license});
        }
        
        public System.IAsyncResult BeginPingLicense(string license, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("PingLicense", new object[] {
                        license}, callback, asyncState);
        }
        
        public void EndPingLicense(System.IAsyncResult asyncResult) {
            // Needs the IAsyncResult from BeginPingLicense; it returns nothing but still rethrows
            // errors from the call.
            this.EndInvoke(asyncResult);
        }
    }
}

#pragma warning restore 1591
