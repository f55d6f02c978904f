namespace DalviVex.WSSoap {
    // Message contracts of the STS's ASMX service: each body is a DataContract at http://tempuri.org/.

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCohesionProfileRequest {
        
        /// <summary>
        /// Because IsWrapped=false, no wrapper element is added around the body. The Name here,
        /// getCohesionProfile, becomes the Body's child element and is the operation name the
        /// service dispatches on.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getCohesionProfile", Namespace="http://tempuri.org/", Order=0)]
        public getCohesionProfileRequestBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class getCohesionProfileRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string cf;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string pin;
        
        /// <summary>
        /// Order fixes the element sequence as cf, password, pin, otp. The same four members in the
        /// same order recur in getSAMLResponse and getSAMLAssertion.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string otp;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCohesionProfileResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getCohesionProfileResponse", Namespace="http://tempuri.org/", Order=0)]
        public getCohesionProfileResponseBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class getCohesionProfileResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string getCohesionProfileResult;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getSAMLResponseRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getSAMLResponse", Namespace="http://tempuri.org/", Order=0)]
        public getSAMLResponseRequestBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class getSAMLResponseRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string cf;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string pin;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string otp;
        
        /// <summary>
        /// Order=4 places the base64 SAML request after the four credential members.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string samlRequestBase64;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getSAMLResponseResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getSAMLResponseResponse", Namespace="http://tempuri.org/", Order=0)]
        public getSAMLResponseResponseBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class getSAMLResponseResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string getSAMLResponseResult;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getSAMLAssertionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getSAMLAssertion", Namespace="http://tempuri.org/", Order=0)]
        public getSAMLAssertionRequestBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class getSAMLAssertionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string cf;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string password;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string pin;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string otp;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getSAMLAssertionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="getSAMLAssertionResponse", Namespace="http://tempuri.org/", Order=0)]
        public getSAMLAssertionResponseBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class getSAMLAssertionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string getSAMLAssertionResult;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class validateSAMLAssertionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="validateSAMLAssertion", Namespace="http://tempuri.org/", Order=0)]
        public validateSAMLAssertionRequestBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class validateSAMLAssertionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string samlAssertionBase64;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class validateSAMLAssertionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="validateSAMLAssertionResponse", Namespace="http://tempuri.org/", Order=0)]
        public validateSAMLAssertionResponseBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class validateSAMLAssertionResponseBody {
        
        /// <summary>
        /// This bool lacks EmitDefaultValue=false, so false is written as an element too. A missing
        /// element leaves the member false.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(Order=0)]
        public bool validateSAMLAssertionResult;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class renewSAMLAssertionRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="renewSAMLAssertion", Namespace="http://tempuri.org/", Order=0)]
        public renewSAMLAssertionRequestBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class renewSAMLAssertionRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string samlAssertionBase64;
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class renewSAMLAssertionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="renewSAMLAssertionResponse", Namespace="http://tempuri.org/", Order=0)]
        public renewSAMLAssertionResponseBody Body;
    }

    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://tempuri.org/")]
    public partial class renewSAMLAssertionResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string renewSAMLAssertionResult;
    }
}
