using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;

namespace DalviVex
{
    /// <summary>
    /// Endpoint behaviour that installs a ClientMessageInspector carrying the operator's
    /// credentials and settings.
    /// </summary>
    public class CustomEndpointBehavior : IEndpointBehavior
    {
        public string _cfoperatore;
        public string _pincohesion;
        public string _passwordcohesion;
        public string _otpcohesion;
        public bool AmbienteTest;
        public bool DEBUG;
        public string INIBasePath;

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // The fields are copied when the client runtime is built. Changes made to this
            // behaviour after that point do not reach the inspector. MessageInspectors is the
            // collection ClientMessageInspectors returns on .NET Framework; Mono implements only it.
            clientRuntime.MessageInspectors.Add(new ClientMessageInspector { _cfoperatore = _cfoperatore, _pincohesion = _pincohesion, _passwordcohesion = _passwordcohesion, _otpcohesion = _otpcohesion, AmbienteTest = AmbienteTest, DEBUG = DEBUG, INIBasePath = INIBasePath });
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
