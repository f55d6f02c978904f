/*
 * Sends one SOAP request whose body is an empty interrogaAssEseReddito element and returns the
 * InterrogaAssEseRedRicevuta found under the reply's return element.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.InterrogaAssEseRed
{
    // Service reference of demInterrogaAssEseRed: SOAP 1.1 document/literal through the
    // XmlSerializer. WSClass sends the request part as it is constructed and reads no member of
    // the result.
    [ServiceContract(Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it")]
    public interface InterrogaAssEseRedPortType
    {
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        interrogaAssEseRedditoResponse interrogaAssEseReddito(interrogaAssEseRedditoRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class interrogaAssEseRedditoRequest
    {
        [MessageBodyMember(Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it")]
        public interrogaAssEseReddito interrogaAssEseReddito;
    }

    [MessageContract(IsWrapped = false)]
    public class interrogaAssEseRedditoResponse
    {
        [MessageBodyMember(Name = "return", Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it"), XmlElement("return", Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it")]
        public InterrogaAssEseRedRicevuta @return;
    }

    public class InterrogaAssEseRedPortTypeClient : ClientBase<InterrogaAssEseRedPortType>
    {
        public InterrogaAssEseRedPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public InterrogaAssEseRedRicevuta interrogaAssEseReddito(interrogaAssEseReddito richiesta)
        {
            // Yields null when the reply has no return element; a SOAP fault comes out of the
            // Channel call as a FaultException.
            return Channel.interrogaAssEseReddito(new interrogaAssEseRedditoRequest { interrogaAssEseReddito = richiesta }).@return;
        }
    }

    /// <summary>
    /// Having no fields, the request body is a single empty element in the service namespace.
    /// </summary>
    [XmlType(Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it")]
    public class interrogaAssEseReddito
    {
    }

    /// <summary>
    /// The XmlSerializer skips child elements it has no field for, so the content of the return
    /// element is read without error and dropped.
    /// </summary>
    [XmlType(Namespace = "http://interrogaassesered.xsd.dem.sanita.finanze.it")]
    public class InterrogaAssEseRedRicevuta
    {
    }
}
