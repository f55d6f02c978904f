/*
 * Calls a SOAP operation with an AnnullaPrescrittoRichiesta of three strings and returns the
 * AnnullaPrescrittoRicevuta read from the reply. demAnnullaPrescrittoPortTypeClient is the entry
 * point: it wraps the request in an unwrapped message contract, sends it over the binding and
 * address given to its constructor, and unwraps the reply member.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.AnnullaPrescritto
{
    // Service reference of demAnnullaPrescritto: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
    public interface demAnnullaPrescrittoPortType
    {
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        annullaPrescrittoResponse annullaPrescritto(annullaPrescrittoRequest request);
    }

    /// <summary>
    /// With IsWrapped = false the request element sits directly under the SOAP Body, not inside an
    /// element named after the operation.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class annullaPrescrittoRequest
    {
        [MessageBodyMember(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
        public AnnullaPrescrittoRichiesta AnnullaPrescrittoRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class annullaPrescrittoResponse
    {
        [MessageBodyMember(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
        public AnnullaPrescrittoRicevuta AnnullaPrescrittoRicevuta;
    }

    public class demAnnullaPrescrittoPortTypeClient : ClientBase<demAnnullaPrescrittoPortType>
    {
        /// <summary>
        /// Binding and address go straight to ClientBase, so no endpoint is taken from
        /// configuration; opening and closing the channel are left to ClientBase and the caller.
        /// </summary>
        public demAnnullaPrescrittoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public AnnullaPrescrittoRicevuta annullaPrescritto(AnnullaPrescrittoRichiesta richiesta)
        {
            return Channel.annullaPrescritto(new annullaPrescrittoRequest { AnnullaPrescrittoRichiesta = richiesta }).AnnullaPrescrittoRicevuta;
        }
    }

    [XmlType(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
    public class AnnullaPrescrittoRichiesta
    {
        public string pinCode, nre, cfMedico;
    }

    [XmlType(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
    public class AnnullaPrescrittoRicevuta
    {
        public string nre, codEsitoAnnullamento;
        /// <summary>
        /// An array maps to a wrapper element named after the field with one child per item; a
        /// reply without the wrapper leaves the field null, so test it before looping.
        /// </summary>
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://annullaprescritto.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
