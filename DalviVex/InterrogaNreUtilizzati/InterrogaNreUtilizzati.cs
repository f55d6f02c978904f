/*
 * Queries a SOAP operation with an InterrogaNreUtilRichiesta and returns the
 * InterrogaNreUtilRicevuta from the reply, whose ElencoNreUtilRecord array holds one
 * nreUtilRecordType per returned record. The client builds the unwrapped request message, the
 * XmlSerializer writes and reads the bodies, and the reply member is unwrapped for the caller.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.InterrogaNreUtilizzati
{
    // Service reference of demInterrogaNreUtilizzati: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
    public interface demInterrogaNreUtilizzatiPortType
    {
        /// <summary>
        /// An empty action is sent and replies with any action are accepted; a SOAP fault is thrown
        /// from the call as a FaultException.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        interrogaNreUtilizzatiResponse interrogaNreUtilizzati(interrogaNreUtilizzatiRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class interrogaNreUtilizzatiRequest
    {
        [MessageBodyMember(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
        public InterrogaNreUtilRichiesta InterrogaNreUtilRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class interrogaNreUtilizzatiResponse
    {
        [MessageBodyMember(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
        public InterrogaNreUtilRicevuta InterrogaNreUtilRicevuta;
    }

    public class demInterrogaNreUtilizzatiPortTypeClient : ClientBase<demInterrogaNreUtilizzatiPortType>
    {
        public demInterrogaNreUtilizzatiPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public InterrogaNreUtilRicevuta interrogaNreUtilizzati(InterrogaNreUtilRichiesta richiesta)
        {
            return Channel.interrogaNreUtilizzati(new interrogaNreUtilizzatiRequest { InterrogaNreUtilRichiesta = richiesta }).InterrogaNreUtilRicevuta;
        }
    }

    [XmlType(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
    public class InterrogaNreUtilRichiesta
    {
        /// <summary>
        /// All values, the two dataCompilazioneRicetta bounds included, are plain strings sent
        /// unchanged, so their format is up to the caller; a null field produces no element, "" an
        /// empty one.
        /// </summary>
        public string pinCode, nre, codLotto, cfAssistito, cfMedico, codRegione, tipoPrescr,
            dataCompilazioneRicettaDal, dataCompilazioneRicettaAl;
    }

    [XmlType(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
    public class InterrogaNreUtilRicevuta
    {
        public string codEsitoInterrogaNreUtilizzati;
        /// <summary>
        /// One wrapper element named after the field holds a child per record; when the reply omits
        /// it the field stays null rather than becoming an empty array.
        /// </summary>
        public nreUtilRecordType[] ElencoNreUtilRecord;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
    public class nreUtilRecordType
    {
        /// <summary>
        /// Every record field is text too; an element missing from a record leaves its field null.
        /// </summary>
        public string nre, cfMedico, tipoPrescrizione, dataCompilazioneRicetta, cfAssistito,
            provenienza, lotto, codAutenticazione;
    }

    /// <summary>
    /// Each service declares its own erroreRicettaType and comunicazioneType in its own namespace,
    /// so these are distinct from the same-named types of the other clients and cannot be passed
    /// between them.
    /// </summary>
    [XmlType(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://interroganreutilizzati.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
