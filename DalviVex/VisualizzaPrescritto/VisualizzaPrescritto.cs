/*
 * Sends a VisualizzaPrescrittoRichiesta of three strings over SOAP and returns the
 * VisualizzaPrescrittoRicevuta from the reply, with its header fields, dettaglioPrescrizioneType
 * lines and error and message lists. demVisualizzaPrescrittoPortTypeClient builds the unwrapped
 * request message, the XmlSerializer handles both bodies, and the reply member is unwrapped and
 * returned.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.VisualizzaPrescritto
{
    // Service reference of demVisualizzaPrescritto: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
    public interface demVisualizzaPrescrittoPortType
    {
        /// <summary>
        /// ReplyAction "*" accepts a reply with any action; a fault reply surfaces as a
        /// FaultException rather than as a result.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        visualizzaPrescrittoResponse visualizzaPrescritto(visualizzaPrescrittoRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class visualizzaPrescrittoRequest
    {
        [MessageBodyMember(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
        public VisualizzaPrescrittoRichiesta VisualizzaPrescrittoRichiesta;
    }

    [MessageContract(IsWrapped = false)]
    public class visualizzaPrescrittoResponse
    {
        [MessageBodyMember(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
        public VisualizzaPrescrittoRicevuta VisualizzaPrescrittoRicevuta;
    }

    public class demVisualizzaPrescrittoPortTypeClient : ClientBase<demVisualizzaPrescrittoPortType>
    {
        /// <summary>
        /// The binding and address given here are used as they are; no endpoint is looked up in
        /// configuration.
        /// </summary>
        public demVisualizzaPrescrittoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public VisualizzaPrescrittoRicevuta visualizzaPrescritto(VisualizzaPrescrittoRichiesta richiesta)
        {
            // Null is returned when the reply has no VisualizzaPrescrittoRicevuta element.
            return Channel.visualizzaPrescritto(new visualizzaPrescrittoRequest { VisualizzaPrescrittoRichiesta = richiesta }).VisualizzaPrescrittoRicevuta;
        }
    }

    [XmlType(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
    public class VisualizzaPrescrittoRichiesta
    {
        public string pinCode, nre, cfMedico;
    }

    [XmlType(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
    public class VisualizzaPrescrittoRicevuta
    {
        /// <summary>
        /// All read as text; an element the reply leaves out keeps its field null, and an element
        /// with no matching field here is ignored by the XmlSerializer rather than failing the
        /// read.
        /// </summary>
        public string cfMedico1, cfMedico2, codRegione, codASLAo, codStruttura, codSpecializzazione,
            testata1, testata2, tipoRic, codiceAss, cognNome, indirizzo, oscuramDati, numTessSasn,
            socNavigaz, tipoPrescrizione, ricettaInterna, codEsenzione, nonEsente, reddito,
            codDiagnosi, descrizioneDiagnosi, dataCompilazione, tipoVisita, dispReg, provAssistito,
            aslAssistito, indicazionePrescr, altro, classePriorita, statoEstero, istituzCompetente,
            numIdentPers, numIdentTess, dataNascitaEstero, dataScadTessera, statoProcesso,
            codAutenticazione, dataInserimento, codEsitoVisualizzazione;
        /// <summary>
        /// Each list is read from a wrapper element named after its field; a missing wrapper leaves
        /// the array null.
        /// </summary>
        public dettaglioPrescrizioneType[] ElencoDettagliPrescrizioni;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
    public class dettaglioPrescrizioneType
    {
        /// <summary>
        /// Fewer fields than the InvioPrescritto detail type of the same name: the two are separate
        /// types in separate namespaces and cannot be swapped.
        /// </summary>
        public string codProdPrest, descrProdPrest, codGruppoEquival, descrGruppoEquival,
            testoLibero, descrTestoLiberoNote, nonSost, motivazNote, codMotivazione, notaProd,
            quantita, prescrizione1, prescrizione2, codCatalogoPrescr, tipoAccesso;
    }

    [XmlType(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://visualizzaprescritto.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
