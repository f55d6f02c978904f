/*
 * Sends a VisualizzaErogatoRichiesta as a SOAP request and returns the VisualizzaErogatoRicevuta
 * read from the reply, which carries header fields, one dettaglioPrescrizioneVisualErogatoType per
 * detail line and the error and message lists. The client wraps the request in
 * visualizzaErogatoRequest, the XmlSerializer writes it directly under the SOAP Body and reads the
 * reply, and the reply member is unwrapped for the caller.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace DalviVex.VisualizzaErogato
{
    // Service reference of demVisualizzaErogato: SOAP 1.1 document/literal through the
    // XmlSerializer, with the members that WSClass uses. [XmlElement] stands beside each
    // [MessageBodyMember] so that Mono, too, writes and reads the body part in the service's
    // namespace.
    [ServiceContract(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
    public interface demVisualizzaErogatoPortType
    {
        /// <summary>
        /// Empty action out, any reply action accepted; a SOAP fault becomes a FaultException
        /// thrown from the call.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*"), XmlSerializerFormat]
        visualizzaErogatoResponse visualizzaErogato(visualizzaErogatoRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public class visualizzaErogatoRequest
    {
        [MessageBodyMember(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
        public VisualizzaErogatoRichiesta VisualizzaErogatoRichiesta;
    }

    /// <summary>
    /// The reply element is read straight from the SOAP Body, with no operation wrapper around it.
    /// </summary>
    [MessageContract(IsWrapped = false)]
    public class visualizzaErogatoResponse
    {
        [MessageBodyMember(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it"), XmlElement(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
        public VisualizzaErogatoRicevuta VisualizzaErogatoRicevuta;
    }

    public class demVisualizzaErogatoPortTypeClient : ClientBase<demVisualizzaErogatoPortType>
    {
        public demVisualizzaErogatoPortTypeClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public VisualizzaErogatoRicevuta visualizzaErogato(VisualizzaErogatoRichiesta richiesta)
        {
            // Null when the reply lacks the VisualizzaErogatoRicevuta element; the call blocks
            // until the reply has been read.
            return Channel.visualizzaErogato(new visualizzaErogatoRequest { VisualizzaErogatoRichiesta = richiesta }).VisualizzaErogatoRicevuta;
        }
    }

    [XmlType(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
    public class VisualizzaErogatoRichiesta
    {
        /// <summary>
        /// Same fields as the SospendiErogato request, but a separate type in this namespace; null
        /// fields are left out of the request.
        /// </summary>
        public string pinCode, codiceRegioneErogatore, codiceAslErogatore, codiceSsaErogatore, pwd,
            nre, cfAssistito, tipoOperazione;
    }

    [XmlType(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
    public class VisualizzaErogatoRicevuta
    {
        /// <summary>
        /// Every value, dates and amounts included, is read as raw text; an element absent from the
        /// reply leaves its field null, and elements with no matching field are skipped by the
        /// XmlSerializer.
        /// </summary>
        public string nre, cfMedico1, cfMedico2, codRegione, codASLAo, codStruttura,
            codSpecializzazione, tipoRic, codiceAss, testata1, testata2, cognNome, indirizzo,
            oscuramDati, numTessSasn, socNavigaz, tipoPrescrizione, ricettaInterna, codEsenzione,
            codEseNaz, nonEsente, reddito, codDiagnosi, descrizioneDiagnosi, dataCompilazione,
            tipoVisita, dispReg, provAssistito, aslAssistito, indicazionePrescr, altro,
            classePriorita, statoEstero, istituzCompetente, numIdentPers, numIdentTess,
            dataNascitaEstero, dataScadTessera, statoProcesso, chiusuraDiff, chiusuraForzata,
            prescrizioneFruita, tipoErogazioneSpec, ticket, quotaFissa, franchigia,
            galDirChiamAltro, dataSpedizione, dispRic1, dispRic2, dispRic3, codAutenticazioneMedico,
            codAutenticazioneErogatore, codEsitoVisualizzazione;
        /// <summary>
        /// Filled from one wrapper element with a child per detail; it is null, not empty, when the
        /// reply omits the wrapper, so test it before looping.
        /// </summary>
        public dettaglioPrescrizioneVisualErogatoType[] ElencoDettagliPrescrVisualErogato;
        public erroreRicettaType[] ElencoErroriRicette;
        public comunicazioneType[] ElencoComunicazioni;
    }

    [XmlType(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
    public class dettaglioPrescrizioneVisualErogatoType
    {
        /// <summary>
        /// Per-detail values, also plain strings with no parsing.
        /// </summary>
        public string statoPresc, codProdPrest, descrProdPrest, descrTestoLiberoNote, quantita,
            quantitaErogata, codGruppoEquival, descrGruppoEquival, nonSost, motivazNote, prezzo,
            prezzoRimborso, codCatalogoPrescr, codNomenclNaz, codCatalogoErog, codBranca,
            tipoAccesso, dataPrenotazione, numeroNota, condErogabilita, approprPrescrittiva,
            patologia, tipoAmbulatorio;
    }

    [XmlType(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
    public class erroreRicettaType
    {
        public string codEsito, esito, progPresc, tipoErrore;
    }

    [XmlType(Namespace = "http://visualizzaerogato.xsd.dem.sanita.finanze.it")]
    public class comunicazioneType
    {
        public string codice, messaggio;
    }
}
