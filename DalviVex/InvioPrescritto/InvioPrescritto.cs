/*
 * Sends an InvioPrescrittoRichiesta, with its dettaglioPrescrizioneType items, as a SOAP request
 * and returns the InvioPrescrittoRicevuta from the reply. The client object carries only the
 * binding and address it was built with; each call wraps the request in invioPrescrittoRequest,
 * lets the XmlSerializer write and read the bodies, and unwraps the reply member.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.InvioPrescritto
{
    // Service reference of demInvioPrescritto: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
    public interface demInvioPrescrittoPortType
    {
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        invioPrescrittoResponse invioPrescritto(invioPrescrittoRequest request);
    }

    /// <summary>
    /// IsWrapped = false: the request element is the direct child of the SOAP Body.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class invioPrescrittoRequest
    {
        [MessageBodyMember(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
        public InvioPrescrittoRichiesta InvioPrescrittoRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class invioPrescrittoResponse
    {
        [MessageBodyMember(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
        public InvioPrescrittoRicevuta InvioPrescrittoRicevuta;
    }

    public class demInvioPrescrittoPortTypeClient : ClientBase<demInvioPrescrittoPortType>
    {
        /// <summary>
        /// No configuration section is read: the binding and endpoint address passed here are the
        /// whole channel setup.
        /// </summary>
        public demInvioPrescrittoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public InvioPrescrittoRicevuta invioPrescritto(InvioPrescrittoRichiesta richiesta)
        {
            // Returns null if the reply carries no InvioPrescrittoRicevuta element; communication
            // errors and faults propagate to the caller.
            return Channel.invioPrescritto(new invioPrescrittoRequest { InvioPrescrittoRichiesta = richiesta }).InvioPrescrittoRicevuta;
        }
    }

    [XmlType(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
    public class InvioPrescrittoRichiesta
    {
        /// <summary>
        /// Element names come from the field names, case included, so a renamed field sends a
        /// different element; null fields are omitted and empty strings are sent as empty elements.
        /// </summary>
        public string pinCode, cfMedico1, cfMedico2, codRegione, codASLAo, codStruttura,
            codSpecializzazione, testata1, testata2, nre, tipoRic, codiceAss, cognNome, indirizzo,
            oscuramDati, numTessSasn, socNavigaz, tipoPrescrizione, ricettaInterna, codEsenzione,
            nonEsente, reddito, codDiagnosi, descrizioneDiagnosi, dataCompilazione, tipoVisita,
            dispReg, provAssistito, aslAssistito, indicazionePrescr, altro, classePriorita,
            statoEstero, istituzCompetente, numIdentPers, numIdentTess, dataNascitaEstero,
            dataScadTessera;
        /// <summary>
        /// Written as one wrapper element with a child per item; on the reply side the arrays below
        /// stay null when their wrapper is absent.
        /// </summary>
        public dettaglioPrescrizioneType[] ElencoDettagliPrescrizioni;
    }

    [XmlType(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
    public class InvioPrescrittoRicevuta
    {
        public string nre, codAutenticazione, dataInserimento, codEsitoInserimento;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
    public class dettaglioPrescrizioneType
    {
        /// <summary>
        /// Only strings, no numeric types: quantita, for example, goes out exactly as the caller
        /// wrote it.
        /// </summary>
        public string codProdPrest, descrProdPrest, codGruppoEquival, descrGruppoEquival,
            testoLibero, descrTestoLiberoNote, nonSost, motivazNote, codMotivazione, notaProd,
            quantita, prescrizione1, prescrizione2, codCatalogoPrescr, tipoAccesso, numeroNota,
            condErogabilita, approprPrescrittiva, patologia;
    }

    [XmlType(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://invioprescritto.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
