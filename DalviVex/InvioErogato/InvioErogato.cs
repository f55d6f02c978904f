/*
 * Sends an InvioErogatoRichiesta with its list of dettaglioPrescrizioneInvioErogatoType items over
 * SOAP and returns the InvioErogatoRicevuta from the reply. demInvioErogatoPortTypeClient wraps
 * the request into invioErogatoRequest, the XmlSerializer writes it under the SOAP Body with no
 * operation wrapper, and the reply member is unwrapped and returned, or null if the reply lacks
 * it.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.InvioErogato
{
    // Service reference of demInvioErogato: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
    public interface demInvioErogatoPortType
    {
        /// <summary>
        /// A SOAP fault in the reply is thrown by the call as a FaultException; ReplyAction "*"
        /// accepts whatever action the reply carries.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        invioErogatoResponse invioErogato(invioErogatoRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class invioErogatoRequest
    {
        [MessageBodyMember(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
        public InvioErogatoRichiesta InvioErogatoRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class invioErogatoResponse
    {
        [MessageBodyMember(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
        public InvioErogatoRicevuta InvioErogatoRicevuta;
    }

    public class demInvioErogatoPortTypeClient : ClientBase<demInvioErogatoPortType>
    {
        public demInvioErogatoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Synchronous: the call returns only once the reply has been read; Channel is the proxy
        /// ClientBase opens on first use.
        /// </summary>
        public InvioErogatoRicevuta invioErogato(InvioErogatoRichiesta richiesta)
        {
            return Channel.invioErogato(new invioErogatoRequest { InvioErogatoRichiesta = richiesta }).InvioErogatoRicevuta;
        }
    }

    [XmlType(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
    public class InvioErogatoRichiesta
    {
        /// <summary>
        /// Amounts, dates and flags are strings written as given; a null field sends no element and
        /// "" sends an empty one, so ticket = null drops ticket from the request entirely.
        /// </summary>
        public string pinCode, codiceRegioneErogatore, codiceAslErogatore, codiceSsaErogatore, pwd,
            nre, cfAssistito, tipoOperazione, prescrizioneFruita, tipoErogazioneSpec, ticket,
            quotaFissa, franchigia, galDirChiamAltro, reddito, dataSpedizione, dispRic1, dispRic2,
            dispRic3;
        /// <summary>
        /// Serialized as one ElencoDettagliPrescrInviiErogato element with a child per item; null
        /// leaves the element out, an empty array writes it with no children.
        /// </summary>
        public dettaglioPrescrizioneInvioErogatoType[] ElencoDettagliPrescrInviiErogato;
    }

    [XmlType(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
    public class InvioErogatoRicevuta
    {
        public string nre, dataRicezione, codAutenticazione, codEsitoInserimento;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
    public class dettaglioPrescrizioneInvioErogatoType
    {
        /// <summary>
        /// Like the request fields, these are raw strings; the serializer neither checks nor
        /// formats prezzo or the dates.
        /// </summary>
        public string codProdPrest, codGruppoEquival, descrTestoLiberoNote, codProdPrestErog,
            descrProdPrestErog, flagErog, motivazSostProd, targa, dichTargaDoppia, codBranca,
            tipoErogazioneFarm, prezzo, ticketConfezione, diffGenerico, quantitaErogata,
            dataIniErog, dataFineErog, prezzoRimborso, onereProd, scontoSSN, extraScontoIndustria,
            extraScontoPayback, extraScontoDL31052010, codPresidio, codReparto, codCatalogoPrescr,
            codCatalogoErog, garanziaTempiMax, dataPrenotazione, dispFust1, dispFust2, dispFust3;
    }

    [XmlType(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://invioerogato.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
