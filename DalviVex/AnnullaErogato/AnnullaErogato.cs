/*
 * Sends one SOAP request holding an AnnullaErogatoRichiesta and hands back the
 * AnnullaErogatoRicevuta from the reply. The caller fills the request fields, the client wraps
 * them in annullaErogatoRequest, WCF writes that body with the XmlSerializer, and the call blocks
 * until the reply is read into annullaErogatoResponse and unwrapped.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.AnnullaErogato
{
    // Service reference of demAnnullaErogato: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
    public interface demAnnullaErogatoPortType
    {
        /// <summary>
        /// Action "" sends an empty action and ReplyAction "*" takes a reply whatever action it
        /// carries; a SOAP fault in the reply is thrown from the call as a FaultException.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        annullaErogatoResponse annullaErogato(annullaErogatoRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class annullaErogatoRequest
    {
        [MessageBodyMember(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
        public AnnullaErogatoRichiesta AnnullaErogatoRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class annullaErogatoResponse
    {
        [MessageBodyMember(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
        public AnnullaErogatoRicevuta AnnullaErogatoRicevuta;
    }

    public class demAnnullaErogatoPortTypeClient : ClientBase<demAnnullaErogatoPortType>
    {
        public demAnnullaErogatoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public AnnullaErogatoRicevuta annullaErogato(AnnullaErogatoRichiesta richiesta)
        {
            // The result is null when the reply body has no AnnullaErogatoRicevuta element;
            // transport errors and fault exceptions from Channel pass through to the caller
            // unhandled.
            return Channel.annullaErogato(new annullaErogatoRequest { AnnullaErogatoRichiesta = richiesta }).AnnullaErogatoRicevuta;
        }
    }

    [XmlType(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
    public class AnnullaErogatoRichiesta
    {
        /// <summary>
        /// Each field becomes an element named exactly after it, case included; a null field is
        /// left out, while "" sends an empty element, so null and empty are not the same here.
        /// </summary>
        public string pinCode, codiceRegioneErogatore, codiceAslErogatore, codiceSsaErogatore, pwd,
            nre, cfAssistito, codAnnullamento;
    }

    [XmlType(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
    public class AnnullaErogatoRicevuta
    {
        public string nre, dataRicezione, codAutenticazione, codEsitoAnnullamento;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://annullaerogato.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
