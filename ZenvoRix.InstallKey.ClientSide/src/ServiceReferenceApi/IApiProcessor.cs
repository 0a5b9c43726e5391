namespace ZenvoRix.InstallKey.ClientSide.ServiceReferenceApi {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReferenceApi.IApiProcessor")]
    public interface IApiProcessor {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IApiProcessor/ApiProcess", ReplyAction="http://tempuri.org/IApiProcessor/ApiProcessResponse")]
        ZenvoRix.InstallKey.Common.ApiProcessorResponse ApiProcess(ZenvoRix.InstallKey.Common.ApiProcessorRequest request);
    }
}
