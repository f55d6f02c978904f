namespace DalviVex.WSSoap {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WSSoap.WSSoap")]
    public interface WSSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getCohesionProfile", ReplyAction="*")]
        getCohesionProfileResponse getCohesionProfile(getCohesionProfileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getCohesionProfile", ReplyAction="*")]
        System.Threading.Tasks.Task<getCohesionProfileResponse> getCohesionProfileAsync(getCohesionProfileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSAMLResponse", ReplyAction="*")]
        getSAMLResponseResponse getSAMLResponse(getSAMLResponseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSAMLResponse", ReplyAction="*")]
        System.Threading.Tasks.Task<getSAMLResponseResponse> getSAMLResponseAsync(getSAMLResponseRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSAMLAssertion", ReplyAction="*")]
        getSAMLAssertionResponse getSAMLAssertion(getSAMLAssertionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/getSAMLAssertion", ReplyAction="*")]
        System.Threading.Tasks.Task<getSAMLAssertionResponse> getSAMLAssertionAsync(getSAMLAssertionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/validateSAMLAssertion", ReplyAction="*")]
        validateSAMLAssertionResponse validateSAMLAssertion(validateSAMLAssertionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/validateSAMLAssertion", ReplyAction="*")]
        System.Threading.Tasks.Task<validateSAMLAssertionResponse> validateSAMLAssertionAsync(validateSAMLAssertionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/renewSAMLAssertion", ReplyAction="*")]
        renewSAMLAssertionResponse renewSAMLAssertion(renewSAMLAssertionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/renewSAMLAssertion", ReplyAction="*")]
        System.Threading.Tasks.Task<renewSAMLAssertionResponse> renewSAMLAssertionAsync(renewSAMLAssertionRequest request);
    }
}
