namespace ZenvoRix.InstallKey.ClientSide.InstallKeyValidator {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ValidatorSoap", Namespace="http://tempuri.org/")]
    public partial class Validator : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public Validator() {
            this.Url = global::ZenvoRix.InstallKey.ClientSide.Properties.Settings.Default.ZenvoRix_InstallKey_ClientSide_InstallKeyValidator_Validator;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ValidateSurety", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateSurety(string suretyXml) {
            object[] results = this.Invoke("ValidateSurety", new object[] {
                        suretyXml});
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetUtcTime", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUtcTime(string keysetName) {
            object[] results = this.Invoke("GetUtcTime", new object[] {
                        keysetName});
            return ((string)(results[0]));
        }
    }
}
