namespace DalviVex.WSSoap {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WSSoapClient : System.ServiceModel.ClientBase<WSSoap>, WSSoap {
        
        public WSSoapClient() {
        }
        
        public WSSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WSSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WSSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getCohesionProfileResponse DalviVex.WSSoap.WSSoap.getCohesionProfile(getCohesionProfileRequest request) {
            return base.Channel.getCohesionProfile(request);
        }
        
        public string getCohesionProfile(string cf, string password, string pin, string otp) {
            getCohesionProfileRequest inValue = new getCohesionProfileRequest();
            inValue.Body = new getCohesionProfileRequestBody();
            inValue.Body.cf = cf;
            inValue.Body.password = password;
            inValue.Body.pin = pin;
            inValue.Body.otp = otp;
            getCohesionProfileResponse retVal = ((WSSoap)(this)).getCohesionProfile(inValue);
            return retVal.Body.getCohesionProfileResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getCohesionProfileResponse> DalviVex.WSSoap.WSSoap.getCohesionProfileAsync(getCohesionProfileRequest request) {
            return base.Channel.getCohesionProfileAsync(request);
        }
        
        public System.Threading.Tasks.Task<getCohesionProfileResponse> getCohesionProfileAsync(string cf, string password, string pin, string otp) {
            getCohesionProfileRequest inValue = new getCohesionProfileRequest();
            inValue.Body = new getCohesionProfileRequestBody();
            inValue.Body.cf = cf;
            inValue.Body.password = password;
            inValue.Body.pin = pin;
            inValue.Body.otp = otp;
            return ((WSSoap)(this)).getCohesionProfileAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getSAMLResponseResponse DalviVex.WSSoap.WSSoap.getSAMLResponse(getSAMLResponseRequest request) {
            return base.Channel.getSAMLResponse(request);
        }
        
        public string getSAMLResponse(string cf, string password, string pin, string otp, string samlRequestBase64) {
            getSAMLResponseRequest inValue = new getSAMLResponseRequest();
            inValue.Body = new getSAMLResponseRequestBody();
            inValue.Body.cf = cf;
            inValue.Body.password = password;
            inValue.Body.pin = pin;
            inValue.Body.otp = otp;
            inValue.Body.samlRequestBase64 = samlRequestBase64;
            getSAMLResponseResponse retVal = ((WSSoap)(this)).getSAMLResponse(inValue);
            return retVal.Body.getSAMLResponseResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getSAMLResponseResponse> DalviVex.WSSoap.WSSoap.getSAMLResponseAsync(getSAMLResponseRequest request) {
            return base.Channel.getSAMLResponseAsync(request);
        }
        
        public System.Threading.Tasks.Task<getSAMLResponseResponse> getSAMLResponseAsync(string cf, string password, string pin, string otp, string samlRequestBase64) {
            getSAMLResponseRequest inValue = new getSAMLResponseRequest();
            inValue.Body = new getSAMLResponseRequestBody();
            inValue.Body.cf = cf;
            inValue.Body.password = password;
            inValue.Body.pin = pin;
            inValue.Body.otp = otp;
            inValue.Body.samlRequestBase64 = samlRequestBase64;
            return ((WSSoap)(this)).getSAMLResponseAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        getSAMLAssertionResponse DalviVex.WSSoap.WSSoap.getSAMLAssertion(getSAMLAssertionRequest request) {
            return base.Channel.getSAMLAssertion(request);
        }
        
        public string getSAMLAssertion(string cf, string password, string pin, string otp) {
            getSAMLAssertionRequest inValue = new getSAMLAssertionRequest();
            inValue.Body = new getSAMLAssertionRequestBody();
            inValue.Body.cf = cf;
            inValue.Body.password = password;
            inValue.Body.pin = pin;
            inValue.Body.otp = otp;
            getSAMLAssertionResponse retVal = ((WSSoap)(this)).getSAMLAssertion(inValue);
            return retVal.Body.getSAMLAssertionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<getSAMLAssertionResponse> DalviVex.WSSoap.WSSoap.getSAMLAssertionAsync(getSAMLAssertionRequest request) {
            return base.Channel.getSAMLAssertionAsync(request);
        }
        
        public System.Threading.Tasks.Task<getSAMLAssertionResponse> getSAMLAssertionAsync(string cf, string password, string pin, string otp) {
            getSAMLAssertionRequest inValue = new getSAMLAssertionRequest();
            inValue.Body = new getSAMLAssertionRequestBody();
            inValue.Body.cf = cf;
            inValue.Body.password = password;
            inValue.Body.pin = pin;
            inValue.Body.otp = otp;
            return ((WSSoap)(this)).getSAMLAssertionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        validateSAMLAssertionResponse DalviVex.WSSoap.WSSoap.validateSAMLAssertion(validateSAMLAssertionRequest request) {
            return base.Channel.validateSAMLAssertion(request);
        }
        
        public bool validateSAMLAssertion(string samlAssertionBase64) {
            validateSAMLAssertionRequest inValue = new validateSAMLAssertionRequest();
            inValue.Body = new validateSAMLAssertionRequestBody();
            inValue.Body.samlAssertionBase64 = samlAssertionBase64;
            validateSAMLAssertionResponse retVal = ((WSSoap)(this)).validateSAMLAssertion(inValue);
            return retVal.Body.validateSAMLAssertionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<validateSAMLAssertionResponse> DalviVex.WSSoap.WSSoap.validateSAMLAssertionAsync(validateSAMLAssertionRequest request) {
            return base.Channel.validateSAMLAssertionAsync(request);
        }
        
        public System.Threading.Tasks.Task<validateSAMLAssertionResponse> validateSAMLAssertionAsync(string samlAssertionBase64) {
            validateSAMLAssertionRequest inValue = new validateSAMLAssertionRequest();
            inValue.Body = new validateSAMLAssertionRequestBody();
            inValue.Body.samlAssertionBase64 = samlAssertionBase64;
            return ((WSSoap)(this)).validateSAMLAssertionAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        renewSAMLAssertionResponse DalviVex.WSSoap.WSSoap.renewSAMLAssertion(renewSAMLAssertionRequest request) {
            return base.Channel.renewSAMLAssertion(request);
        }
        
        public string renewSAMLAssertion(string samlAssertionBase64) {
            renewSAMLAssertionRequest inValue = new renewSAMLAssertionRequest();
            inValue.Body = new renewSAMLAssertionRequestBody();
            inValue.Body.samlAssertionBase64 = samlAssertionBase64;
            renewSAMLAssertionResponse retVal = ((WSSoap)(this)).renewSAMLAssertion(inValue);
            return retVal.Body.renewSAMLAssertionResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<renewSAMLAssertionResponse> DalviVex.WSSoap.WSSoap.renewSAMLAssertionAsync(renewSAMLAssertionRequest request) {
            return base.Channel.renewSAMLAssertionAsync(request);
        }
        
        public System.Threading.Tasks.Task<renewSAMLAssertionResponse> renewSAMLAssertionAsync(string samlAssertionBase64) {
            renewSAMLAssertionRequest inValue = new renewSAMLAssertionRequest();
            inValue.Body = new renewSAMLAssertionRequestBody();
            inValue.Body.samlAssertionBase64 = samlAssertionBase64;
            return ((WSSoap)(this)).renewSAMLAssertionAsync(inValue);
        }
    }
}
