/*
 * Sends a SospendiErogatoRichiesta as a SOAP request and returns the SospendiErogatoRicevuta read
 * from the reply; the client wraps and unwraps the single body member and leaves serialization to
 * the XmlSerializer.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.SospendiErogato
{
    // Service reference of demSospendiErogato: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
    public interface demSospendiErogatoPortType
    {
        /// <summary>
        /// An empty action goes out and any reply action is accepted; a fault reply is thrown as a
        /// FaultException.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        sospendiErogatoResponse sospendiErogato(sospendiErogatoRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class sospendiErogatoRequest
    {
        [MessageBodyMember(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
        public SospendiErogatoRichiesta SospendiErogatoRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class sospendiErogatoResponse
    {
        [MessageBodyMember(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
        public SospendiErogatoRicevuta SospendiErogatoRicevuta;
    }

    public class demSospendiErogatoPortTypeClient : ClientBase<demSospendiErogatoPortType>
    {
        public demSospendiErogatoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public SospendiErogatoRicevuta sospendiErogato(SospendiErogatoRichiesta richiesta)
        {
            // Null comes back when the reply body holds no SospendiErogatoRicevuta element.
            return Channel.sospendiErogato(new sospendiErogatoRequest { SospendiErogatoRichiesta = richiesta }).SospendiErogatoRicevuta;
        }
    }

    [XmlType(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
    public class SospendiErogatoRichiesta
    {
        /// <summary>
        /// A null field produces no element and "" an empty one, so leave a field null to omit it
        /// rather than setting it to "".
        /// </summary>
        public string pinCode, codiceRegioneErogatore, codiceAslErogatore, codiceSsaErogatore, pwd,
            nre, cfAssistito, tipoOperazione;
    }

    [XmlType(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
    public class SospendiErogatoRicevuta
    {
        /// <summary>
        /// The reply carries only a result code and the two lists; a field whose element is missing
        /// stays null.
        /// </summary>
        public string codEsitoSospensione;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    /// <summary>
    /// A separate copy in this service's namespace; it is not interchangeable with the same-named
    /// types of the other clients.
    /// </summary>
    [XmlType(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://sospendierogato.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
