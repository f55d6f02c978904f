// Stand-in for System.ServiceModel.Description.MustUnderstandBehavior, whose methods Mono leaves
// unimplemented. WSLib.csproj compiles it in where the framework's class doesn't work (not on
// Windows); the code's own calls then bind to this class.
namespace System.ServiceModel.Description
{
    using System.ServiceModel.Channels;
    using System.ServiceModel.Dispatcher;

    public class MustUnderstandBehavior : IEndpointBehavior
    {
        private readonly bool validate;

        public MustUnderstandBehavior(bool validate)
        {
            this.validate = validate;
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.ValidateMustUnderstand = validate;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
