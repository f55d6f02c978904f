// Stand-in for the SAR e-prescription services (/services/...). It answers in the namespace of
// the request, dispatching on the body's first element, and keeps prescriptions in memory, keyed
// by NRE, for the life of the process. A call needs the wss:Security header with an assertion
// the STS stand-in issued, and pinCode, cfAssistito and codiceAss encrypted with SanitelCF.cer,
// which it decrypts with its own key.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

static class Sar
{
    public static RSA Key;
    static readonly XNamespace Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";

    // statoProcesso of a prescription
    const string Prescritta = "Prescritta", InCarico = "In carico", Erogata = "Erogata", Sospesa = "Sospesa", Annullata = "Annullata";

    class Ricetta
    {
        public XElement Dati;
        public List<XElement> Righe;
        public string CodiceAss, CodAutenticazione, DataInserimento, Stato = Prescritta, CodAutenticazioneErogatore;
        public XElement Erogazione;
    }

    class Rifiuto : Exception
    {
        public readonly string Codice;
        public Rifiuto(string codice, string esito) : base(esito) { Codice = codice; }
    }

    static readonly Dictionary<string, Ricetta> Ricette = new();

    // request element -> (response element, its outcome field, handler)
    static readonly Dictionary<string, (string Ricevuta, string Esito, Func<XElement, XNamespace, IEnumerable<object>> Esegui)> Operazioni = new()
    {
        ["InvioPrescrittoRichiesta"] = ("InvioPrescrittoRicevuta", "codEsitoInserimento", InvioPrescritto),
        ["VisualizzaPrescrittoRichiesta"] = ("VisualizzaPrescrittoRicevuta", "codEsitoVisualizzazione", VisualizzaPrescritto),
        ["AnnullaPrescrittoRichiesta"] = ("AnnullaPrescrittoRicevuta", "codEsitoAnnullamento", AnnullaPrescritto),
        ["VisualizzaErogatoRichiesta"] = ("VisualizzaErogatoRicevuta", "codEsitoVisualizzazione", VisualizzaErogato),
        ["InvioErogatoRichiesta"] = ("InvioErogatoRicevuta", "codEsitoInserimento", InvioErogato),
        ["AnnullaErogatoRichiesta"] = ("AnnullaErogatoRicevuta", "codEsitoAnnullamento", AnnullaErogato),
        ["SospendiErogatoRichiesta"] = ("SospendiErogatoRicevuta", "codEsitoSospensione", SospendiErogato),
        ["InterrogaNreUtilRichiesta"] = ("InterrogaNreUtilRicevuta", "codEsitoInterrogaNreUtilizzati", InterrogaNreUtilizzati),
    };

    public static XElement Answer(XElement header, XElement richiesta)
    {
        if (Sts.Subject(header?.Element(Wsse + "Security")?.Element(Sts.Saml + "Assertion"), false) == null)
            throw new InvalidOperationException("Asserzione SAML mancante o non valida.");
        if (richiesta == null || richiesta.Name.LocalName == "interrogaAssEseReddito")
            return new XElement(XNamespace.Get("http://interrogaassesered.xsd.dem.sanita.finanze.it") + "return");
        if (!Operazioni.TryGetValue(richiesta.Name.LocalName, out var op))
            throw new InvalidOperationException("Operazione sconosciuta: " + richiesta.Name.LocalName);
        XNamespace ns = richiesta.Name.Namespace;
        try
        {
            Decifra(richiesta, "pinCode");
            lock (Ricette)
                return new XElement(ns + op.Ricevuta, new XElement(ns + op.Esito, "0000"), op.Esegui(richiesta, ns));
        }
        catch (Rifiuto r)
        {
            return new XElement(ns + op.Ricevuta, new XElement(ns + op.Esito, r.Codice), new XElement(ns + "ElencoErroriRicette",
                new XElement(ns + "erroreRicettaType", new XElement(ns + "codEsito", r.Codice), new XElement(ns + "esito", r.Message), new XElement(ns + "tipoErrore", "Bloccante"))));
        }
    }

    static IEnumerable<object> InvioPrescritto(XElement r, XNamespace ns)
    {
        string nre = Valore(r, "nre");
        if (nre == "")
            throw new Rifiuto("9001", "Nre mancante.");
        if (Ricette.ContainsKey(nre))
            throw new Rifiuto("9002", "Nre " + nre + " già utilizzato.");
        Ricetta ricetta = Ricette[nre] = new Ricetta
        {
            Dati = r,
            Righe = r.Element(ns + "ElencoDettagliPrescrizioni")?.Elements().ToList() ?? new List<XElement>(),
            CodiceAss = Decifra(r, "codiceAss"),
            CodAutenticazione = NuovoCodice(),
            DataInserimento = Adesso(),
        };
        return Campi(ns, ("nre", nre), ("codAutenticazione", ricetta.CodAutenticazione), ("dataInserimento", ricetta.DataInserimento));
    }

    static IEnumerable<object> VisualizzaPrescritto(XElement r, XNamespace ns)
    {
        Ricetta ricetta = DelMedico(r);
        return Prescrizione(ricetta, ns).Concat(Campi(ns, ("statoProcesso", ricetta.Stato), ("codAutenticazione", ricetta.CodAutenticazione), ("dataInserimento", ricetta.DataInserimento)))
            .Append(new XElement(ns + "ElencoDettagliPrescrizioni", ricetta.Righe.Select(riga => Copia(riga, ns + "dettaglioPrescrizioneType"))));
    }

    static IEnumerable<object> AnnullaPrescritto(XElement r, XNamespace ns)
    {
        Ricetta ricetta = DelMedico(r);
        if (ricetta.Stato == Erogata)
            throw new Rifiuto("9005", "Ricetta già erogata: non si può annullare.");
        ricetta.Stato = Annullata;
        return Campi(ns, ("nre", Valore(r, "nre")));
    }

    /// <summary>
    /// tipoOperazione "1" takes the prescription in charge for dispensing, "2" releases it, any
    /// other value only views it.
    /// </summary>
    static IEnumerable<object> VisualizzaErogato(XElement r, XNamespace ns)
    {
        Ricetta ricetta = Attiva(r);
        if (Decifra(r, "cfAssistito") != ricetta.CodiceAss)
            throw new Rifiuto("9007", "CfAssistito diverso da quello della ricetta.");
        string tipoOperazione = Valore(r, "tipoOperazione");
        if (tipoOperazione == "1")
        {
            if (ricetta.Stato != Prescritta && ricetta.Stato != Sospesa)
                throw new Rifiuto("9008", "Ricetta non disponibile per la presa in carico (" + ricetta.Stato + ").");
            ricetta.Stato = InCarico;
            ricetta.CodAutenticazioneErogatore = NuovoCodice();
        }
        else if (tipoOperazione == "2")
        {
            if (ricetta.Stato != InCarico && ricetta.Stato != Sospesa)
                throw new Rifiuto("9009", "Ricetta non in carico: non si può rilasciare.");
            ricetta.Stato = Prescritta;
            ricetta.CodAutenticazioneErogatore = null;
        }
        var erogate = ricetta.Erogazione?.Element(ricetta.Erogazione.Name.Namespace + "ElencoDettagliPrescrInviiErogato")?.Elements().ToList() ?? new List<XElement>();
        return Prescrizione(ricetta, ns).Concat(Campi(ns, ("nre", Valore(r, "nre")), ("statoProcesso", ricetta.Stato),
                ("codAutenticazioneMedico", ricetta.CodAutenticazione), ("codAutenticazioneErogatore", ricetta.CodAutenticazioneErogatore)))
            .Append(new XElement(ns + "ElencoDettagliPrescrVisualErogato", ricetta.Righe.Select(riga => Copia(riga, ns + "dettaglioPrescrizioneVisualErogatoType",
                ("statoPresc", ricetta.Stato), ("quantitaErogata", erogate.Where(e => Valore(e, "codProdPrest") == Valore(riga, "codProdPrest")).Select(e => Valore(e, "quantitaErogata")).FirstOrDefault())))));
    }

    static IEnumerable<object> InvioErogato(XElement r, XNamespace ns)
    {
        Ricetta ricetta = Attiva(r);
        if (ricetta.Stato == Erogata)
            throw new Rifiuto("9010", "Ricetta già erogata.");
        ricetta.Stato = Erogata;
        ricetta.Erogazione = r;
        return Campi(ns, ("nre", Valore(r, "nre")), ("dataRicezione", Adesso()), ("codAutenticazione", NuovoCodice()));
    }

    /// <summary>
    /// Cancels the recorded dispensing: the prescription goes back in charge.
    /// </summary>
    static IEnumerable<object> AnnullaErogato(XElement r, XNamespace ns)
    {
        Ricetta ricetta = Trova(r);
        if (ricetta.Stato != Erogata)
            throw new Rifiuto("9011", "Nessuna erogazione da annullare (" + ricetta.Stato + ").");
        ricetta.Stato = InCarico;
        ricetta.Erogazione = null;
        return Campi(ns, ("nre", Valore(r, "nre")), ("dataRicezione", Adesso()), ("codAutenticazione", NuovoCodice()));
    }

    static IEnumerable<object> SospendiErogato(XElement r, XNamespace ns)
    {
        Ricetta ricetta = Trova(r);
        if (ricetta.Stato != InCarico)
            throw new Rifiuto("9012", "Ricetta non in carico: non si può sospendere (" + ricetta.Stato + ").");
        ricetta.Stato = Sospesa;
        return Enumerable.Empty<object>();
    }

    /// <summary>
    /// One record per stored prescription that matches every filter given.
    /// </summary>
    static IEnumerable<object> InterrogaNreUtilizzati(XElement r, XNamespace ns)
    {
        string nre = Valore(r, "nre"), cfMedico = Valore(r, "cfMedico"), cfAssistito = Decifra(r, "cfAssistito"), tipoPrescr = Valore(r, "tipoPrescr");
        string dal = Valore(r, "dataCompilazioneRicettaDal"), al = Valore(r, "dataCompilazioneRicettaAl");
        var trovate = Ricette.Where(p => (nre == "" || p.Key == nre) && (cfMedico == "" || Valore(p.Value.Dati, "cfMedico1") == cfMedico)
            && (cfAssistito == "" || p.Value.CodiceAss == cfAssistito) && (tipoPrescr == "" || Valore(p.Value.Dati, "tipoPrescrizione") == tipoPrescr)
            && (dal == "" || Giorno(Valore(p.Value.Dati, "dataCompilazione")) >= Giorno(dal)) && (al == "" || Giorno(Valore(p.Value.Dati, "dataCompilazione")) <= Giorno(al)));
        return new[] { new XElement(ns + "ElencoNreUtilRecord", trovate.Select(p => new XElement(ns + "nreUtilRecordType", Campi(ns, ("nre", p.Key),
            ("cfMedico", Valore(p.Value.Dati, "cfMedico1")), ("tipoPrescrizione", Valore(p.Value.Dati, "tipoPrescrizione")), ("dataCompilazioneRicetta", Valore(p.Value.Dati, "dataCompilazione")),
            ("cfAssistito", p.Value.CodiceAss), ("codAutenticazione", p.Value.CodAutenticazione))))) };
    }

    static Ricetta Trova(XElement r)
    {
        if (!Ricette.TryGetValue(Valore(r, "nre"), out Ricetta ricetta))
            throw new Rifiuto("9003", "Ricetta " + Valore(r, "nre") + " non trovata.");
        return ricetta;
    }

    static Ricetta Attiva(XElement r)
    {
        Ricetta ricetta = Trova(r);
        if (ricetta.Stato == Annullata)
            throw new Rifiuto("9006", "Ricetta annullata.");
        return ricetta;
    }

    static Ricetta DelMedico(XElement r)
    {
        Ricetta ricetta = Trova(r);
        if (Valore(ricetta.Dati, "cfMedico1") != Valore(r, "cfMedico"))
            throw new Rifiuto("9004", "La ricetta è di un altro medico.");
        return ricetta;
    }

    /// <summary>
    /// The prescription's own fields as sent, the assisted person's fiscal code decrypted.
    /// </summary>
    static IEnumerable<object> Prescrizione(Ricetta ricetta, XNamespace ns)
    {
        return ricetta.Dati.Elements().Where(e => !e.HasElements && e.Name.LocalName != "pinCode" && e.Name.LocalName != "nre" && e.Name.LocalName != "codiceAss")
            .Select(e => new XElement(ns + e.Name.LocalName, e.Value)).Append(new XElement(ns + "codiceAss", ricetta.CodiceAss));
    }

    static XElement Copia(XElement riga, XName nome, params (string, string)[] altri)
    {
        return new XElement(nome, riga.Elements().Select(e => new XElement(nome.Namespace + e.Name.LocalName, e.Value)), Campi(nome.Namespace, altri));
    }

    static IEnumerable<object> Campi(XNamespace ns, params (string Nome, string Valore)[] campi)
    {
        return campi.Where(c => c.Valore != null).Select(c => new XElement(ns + c.Nome, c.Valore));
    }

    static string Valore(XElement e, string nome)
    {
        return e.Element(e.Name.Namespace + nome)?.Value ?? "";
    }

    /// <summary>
    /// A field that comes encrypted with SanitelCF.cer, decrypted; one that doesn't is refused.
    /// </summary>
    static string Decifra(XElement r, string campo)
    {
        try
        {
            return Encoding.ASCII.GetString(Key.Decrypt(Convert.FromBase64String(Valore(r, campo)), RSAEncryptionPadding.Pkcs1));
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException)
        {
            throw new Rifiuto("9013", campo + " non cifrato con SanitelCF.cer.");
        }
    }

    static DateTime Giorno(string data) => DateTime.Parse(data, CultureInfo.InvariantCulture).Date;

    static string NuovoCodice() => Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();

    static string Adesso() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
}
