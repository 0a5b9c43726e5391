namespace ZenvoRix.InstallKey.ClientSide.ServiceReferenceApi {
    using System.ServiceModel;


    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ApiProcessorClient : System.ServiceModel.ClientBase<IApiProcessor>, IApiProcessor {
        
        public ApiProcessorClient() {
        }

        public ApiProcessorClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ApiProcessorClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ApiProcessorClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ApiProcessorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ZenvoRix.InstallKey.Common.ApiProcessorResponse ApiProcess(ZenvoRix.InstallKey.Common.ApiProcessorRequest request) {
            return base.Channel.ApiProcess(request);
        }
    }
}
