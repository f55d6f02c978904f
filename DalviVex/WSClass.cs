/*
 * Wraps a set of SOAP prescription services behind parameterless methods that talk to the caller
 * through two INI files placed beside the assembly. Most operations work the same way. They delete
 * WsLibOutput.ini and read their fields from WsLibInput.ini. Short sensitive values are replaced
 * by RSA-encrypted Base64 through GetCertificateFromFile and SignP7M. They then build the
 * generated request type and call the service through a client carrying the credentials held in
 * the instance fields. Results go to a numbered output section, and reportAnomalie adds the
 * service's errors and messages. Any exception ends in reportBlocco, which wipes the output and
 * leaves one BLOCCO message, and every public operation finishes with reportInfo.
 */
using System;
using System.ServiceModel;
using INI;
using DalviVex.VisualizzaErogato;
using DalviVex.InvioErogato;
using DalviVex.AnnullaErogato;
using DalviVex.SospendiErogato;
using DalviVex.VisualizzaPrescritto;
using DalviVex.InvioPrescritto;
using DalviVex.AnnullaPrescritto;
using DalviVex.InterrogaAssEseRed;
using DalviVex.InterrogaNreUtilizzati;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;

namespace DalviVex
{
    public class WSClass
    {
        /// <summary>
        /// Public flag initialised to true. The static reportInfo cannot read it; the Tipologia
        /// value it writes comes from reportInfo's own local variable of the same name.
        /// </summary>
        public bool LIBOnly = true;
        /// <summary>
        /// Compile-time false. Each operation hands it to the CustomEndpointBehavior it attaches to
        /// the client, so every call in this class gets the same value.
        /// </summary>
        private const bool DEBUG = false;
        /// <summary>
        /// Written as the Versione key of the info section by reportInfo at the end of every
        /// operation.
        /// </summary>
        private const string versione_lib = "1.0.1";

        /// <summary>
        /// Static, so it is shared by every WSClass instance and by the static reportInfo. It
        /// starts as true, so the test host is used until setParameter is called with a non-zero
        /// ProdTest. Each operation reads it when building its endpoint address and passes it to
        /// the endpoint behavior.
        /// </summary>
        private static bool AmbienteTest = true;

        /// <summary>
        /// Operator credentials, null until setParameter or direct assignment. Nothing here
        /// validates them. Each operation copies their current references into a fresh
        /// CustomEndpointBehavior just before the call, so later changes only affect later calls.
        /// </summary>
        public string CFOperatore = null;
        public string PasswordCohesion = null;
        public string PINCohesion = null;
        public string OTPCohesion = null;

        /// <summary>
        /// Computed once when the type is first used: the folder of the executing assembly plus a
        /// trailing backslash. Input, output and the default reportInfo/reportBlocco paths are all
        /// combined with it. For example, a DLL loaded from folder X makes every operation read
        /// X\WsLibInput.ini, whatever the process's current directory is.
        /// </summary>
        private static string INIBasePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";

        // client initialization
        public void setParameter(string CFOperatore, int ProdTest, string PasswordCohesion, string PINCohesion, string OTPCohesion)
        {
            // Only 0 selects the test environment; any other value, such as 1 or -1, selects
            // production. Because AmbienteTest is static, this call switches the environment for
            // every instance, not only this one.
            AmbienteTest = ProdTest == 0;
            this.CFOperatore = CFOperatore;
            this.PasswordCohesion = PasswordCohesion;
            this.PINCohesion = PINCohesion;
            this.OTPCohesion = OTPCohesion;
        }

        /// <summary>
        /// Adapts the InterrogaNreUtilizzati proxy's error and message arrays to the
        /// VisualizzaPrescritto types. Each service proxy generates its own distinct classes even
        /// for identical shapes, so the core overload can only accept one of them. Null arrays
        /// become zero-length arrays, so the core sees an empty list instead of null.
        /// </summary>
        bool reportAnomalie(InterrogaNreUtilizzati.erroreRicettaType[] ea, InterrogaNreUtilizzati.comunicazioneType[] ec, IniFile outini, int key)
        {
            // A null input gives a zero-length array; three errors give a three-slot array filled
            // below. The four carried fields are the only ones the core overload reads.
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    // A new target object is built per element and the four string fields are
                    // assigned across. Nothing else from the source element survives the
                    // conversion.
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            // Messages are converted the same way, carrying only codice and messaggio, which are
            // the two fields the core writes to COMUNICAZIONI sections.
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            // The converted arrays go to the VisualizzaPrescritto overload, whose boolean result
            // is returned unchanged.
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Same conversion for the AnnullaPrescritto proxy's types: error fields codEsito, esito,
        /// progPresc and tipoErrore, and message fields codice and messaggio. Null inputs become
        /// empty arrays.
        /// </summary>
        bool reportAnomalie(AnnullaPrescritto.erroreRicettaType[] ea, AnnullaPrescritto.comunicazioneType[] ec, IniFile outini, int key)
        {
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Same conversion for the InvioPrescritto proxy's types. This lets WSInvioPrescritto pass
        /// its response lists straight to reportAnomalie.
        /// </summary>
        bool reportAnomalie(InvioPrescritto.erroreRicettaType[] ea, InvioPrescritto.comunicazioneType[] ec, IniFile outini, int key)
        {
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Same conversion for the InvioErogato proxy's types, used by WSInviaErogato with the
        /// section key 3 or 5.
        /// </summary>
        bool reportAnomalie(InvioErogato.erroreRicettaType[] ea, InvioErogato.comunicazioneType[] ec, IniFile outini, int key)
        {
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Same conversion for the SospendiErogato proxy's types, used by WSSospendiErogato.
        /// </summary>
        bool reportAnomalie(SospendiErogato.erroreRicettaType[] ea, SospendiErogato.comunicazioneType[] ec, IniFile outini, int key)
        {
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Same conversion for the VisualizzaErogato proxy's types. Both WSVisualizzaErogatoRicetta
        /// and WSRilascioErogatoRichiesta reach the core through here.
        /// </summary>
        bool reportAnomalie(VisualizzaErogato.erroreRicettaType[] ea, VisualizzaErogato.comunicazioneType[] ec, IniFile outini, int key)
        {
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Same conversion for the AnnullaErogato proxy's types, used by WSAnnullaErogatoRichiesta.
        /// </summary>
        bool reportAnomalie(AnnullaErogato.erroreRicettaType[] ea, AnnullaErogato.comunicazioneType[] ec, IniFile outini, int key)
        {
            VisualizzaPrescritto.erroreRicettaType[] ea0 = new VisualizzaPrescritto.erroreRicettaType[ea == null ? 0 : ea.Count()];
            if (ea != null)
                for (int i = 0; i < ea.Count(); i++)
                {
                    ea0[i] = new VisualizzaPrescritto.erroreRicettaType();
                    ea0[i].codEsito = ea[i].codEsito;
                    ea0[i].esito = ea[i].esito;
                    ea0[i].progPresc = ea[i].progPresc;
                    ea0[i].tipoErrore = ea[i].tipoErrore;
                }
            VisualizzaPrescritto.comunicazioneType[] ec0 = new VisualizzaPrescritto.comunicazioneType[ec == null ? 0 : ec.Count()];
            if (ec != null)
                for (int i = 0; i < ec.Count(); i++)
                {
                    ec0[i] = new VisualizzaPrescritto.comunicazioneType();
                    ec0[i].codice = ec[i].codice;
                    ec0[i].messaggio = ec[i].messaggio;
                }
            return reportAnomalie(ea0, ec0, outini, key);
        }
        /// <summary>
        /// Core reporting routine that every other overload funnels into. Errors are written to
        /// sections ERRORI0, ERRORI1 and so on, and messages to COMUNICAZIONI0 and onward. It
        /// returns true when no error code differs from "0000". An error whose tipoErrore is
        /// exactly "Bloccante" stops processing at once: the output is replaced by a BLOCCO message
        /// and false is returned.
        /// </summary>
        bool reportAnomalie(VisualizzaPrescritto.erroreRicettaType[] ea, VisualizzaPrescritto.comunicazioneType[] ec, IniFile outini, int key)
        {
            // Starts as true, so an empty or null error list yields true.
            bool ritorno = true;
            // The null check comes first, so a null list is skipped without calling Count().
            if (ea != null && ea.Count() > 0)
                for (int i = 0; i < ea.Count(); i++)
                {
                    // Section names are indexed from 0 by position in the array. Two errors
                    // produce ERRORI0 and ERRORI1, each with the four keys below.
                    outini.IniWriteValue("ERRORI" + i.ToString(), "CodEsito", ea[i].codEsito);
                    // A null esito is written as an empty string. Line feeds become spaces so the
                    // value stays on one INI line.
                    outini.IniWriteValue("ERRORI" + i.ToString(), "Esito", ea[i].esito != null ? ea[i].esito.Replace("\n", " ") : "");
                    outini.IniWriteValue("ERRORI" + i.ToString(), "ProgrPrescr", ea[i].progPresc);
                    outini.IniWriteValue("ERRORI" + i.ToString(), "TipoErrore", ea[i].tipoErrore);
                    // The comparison is exact and case-sensitive, so "bloccante" does not stop
                    // processing. The error's own keys were written just above, but reportBlocco
                    // deletes the file. This discards them together with the operation's result
                    // section, and any later errors and every message are not written.
                    if (ea[i].tipoErrore != null && ea[i].tipoErrore.Equals("Bloccante"))
                    {
                        reportBlocco(outini, new System.InvalidOperationException(ea[i].esito.Replace("\n", " ")));
                        return false;
                    }
                    // Any other code only clears the result and the loop continues, so every error
                    // is still written. Example: codes "0000", "0000", "9001" produce three ERRORI
                    // sections and a false result.
                    if (!ea[i].codEsito.Equals("0000"))
                        ritorno = false;
                }
            // This point is reached only when no Bloccante error occurred. Each message becomes
            // COMUNICAZIONI{i} with null codice or messaggio written as an empty string.
            if (ec != null && ec.Count() > 0)
                for (int i = 0; i < ec.Count(); i++)
                {
                    outini.IniWriteValue("COMUNICAZIONI" + i.ToString(), "Codice", ec[i].codice != null ? ec[i].codice : "");
                    outini.IniWriteValue("COMUNICAZIONI" + i.ToString(), "Messaggio", ec[i].messaggio != null ? ec[i].messaggio.Replace("\n", " ") : "");
                }
            // True only when the list was empty or every code was "0000".
            return ritorno;
        }
        /// <summary>
        /// Writes the library information section. It is static and falls back to the default
        /// output path when passed null. Every operation calls it last, after results or after a
        /// BLOCCO, so the info section is present in every output file produced by a public
        /// operation.
        /// </summary>
        public static void reportInfo(IniFile outini)
        {
            if (outini == null)
                outini = new IniFile(Path.Combine(INIBasePath, "WsLibOutput.ini"));
            // A local variable that hides the instance field. Since it is always true, Tipologia
            // is always written as "Specialistica".
            bool LIBOnly = true;
            outini.IniWriteValue("Informazioni sulla Libreria WSLib.dll", "Versione", versione_lib);
            // Reflects the static AmbienteTest at the moment of writing, which is the same value
            // the just-finished call used for its endpoint.
            outini.IniWriteValue("Informazioni sulla Libreria WSLib.dll", "Ambiente", AmbienteTest ? "Test" : "Produzione");
            outini.IniWriteValue("Informazioni sulla Libreria WSLib.dll", "Tipologia", LIBOnly ? "Specialistica" : "Farmaceutica");
            outini.IniWriteValue("Informazioni sulla Libreria WSLib.dll", "Autore", "Luca Bianchi");
        }
        /// <summary>
        /// Reports a fatal condition. It falls back to the default output path when outini is null,
        /// deletes the output file, and writes a single BLOCCO/Messaggio key. Callers run
        /// reportInfo afterwards, so the final file holds BLOCCO plus the info section.
        /// </summary>
        public static void reportBlocco(IniFile outini, Exception e)
        {
            if (outini == null)
                outini = new IniFile(Path.Combine(INIBasePath, "WsLibOutput.ini"));
            // Deleting first guarantees the caller finds only the failure message, with no
            // half-written results from before the exception.
            outini.deleteFile();
            // Only one level of InnerException is unwrapped, because a wrapped fault usually
            // carries the useful text there. CRLF is replaced before LF, so "a\r\nb" becomes "a b"
            // and not "a  b". A lone CR is left in place.
            outini.IniWriteValue("BLOCCO", "Messaggio", e.InnerException == null ? e.Message.Replace("\r\n", " ").Replace("\n", " ") : e.InnerException.Message.Replace("\r\n", " ").Replace("\n", " "));
            // The console copy keeps the original line breaks, since only the INI value needs to
            // fit on one line.
            Console.WriteLine("Errore: " + (e.InnerException == null ? e.Message : e.InnerException.Message)); 
        }
        /// <summary>
        /// Decides whether an input value is already encoded purely by length: anything longer than
        /// 16 characters counts as encoded, and the characters are not inspected. A 16-character
        /// value returns false and gets encrypted by the caller, while a 344-character Base64
        /// cipher text returns true and is sent as is. A null value throws NullReferenceException,
        /// which callers catch as BLOCCO.
        /// </summary>
        public Boolean IsBase64Encoded(String str)
        {
            return str.Length > 16;
        }

        /// <summary>
        /// Reads a dispensing record by NRE. It sends the provider codes, password, NRE,
        /// assisted-person value and operation type, then writes the response header under section
        /// "1", one DETTAGLIO{i} section per detail line, and the error and message sections.
        /// </summary>
        public void WSVisualizzaErogatoRicetta()
        {
            // The output is removed before anything else so a stale result from an earlier call
            // can never be mistaken for this call's result, even if the input file cannot be
            // opened.
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            // Failures while opening the input file are caught here. Exceptions from the reads and
            // encryption below fall into the try around the service call and are written as BLOCCO.
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                // The input-file failure path writes this fixed message, not the exception text,
                // then adds the info section and returns without contacting the service.
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                // A value of 16 characters or fewer is treated as plain text and replaced by its
                // RSA-encrypted Base64 form, using the default certificate file. A missing
                // certificate or an empty value throws here and becomes BLOCCO.
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string codiceRegioneErogatore = ini.IniReadWithoutSections("CodiceRegioneErogatore");
                string codiceAslErogatore = ini.IniReadWithoutSections("CodiceAslErogatore");
                string codiceSsaErogatore = ini.IniReadWithoutSections("CodiceSsaErogatore");
                string pwd = ini.IniReadWithoutSections("Pwd");
                string nre = ini.IniReadWithoutSections("Nre");
                string cfAssistito = ini.IniReadBase64("CfAssistito");
                if (!IsBase64Encoded(cfAssistito))
                    cfAssistito = SignP7M(cfAssistito, GetCertificateFromFile(null), true);
                string tipoOperazione = ini.IniReadWithoutSections("TipoOperazione");

                // This initial instance is discarded: the service call below replaces it with the
                // deserialized response.
                VisualizzaErogatoRicevuta ricevuta = new VisualizzaErogatoRicevuta();
                VisualizzaErogatoRichiesta richiesta = new VisualizzaErogatoRichiesta();

                richiesta.pinCode = pinCode;
                richiesta.codiceRegioneErogatore = codiceRegioneErogatore;
                richiesta.codiceAslErogatore = codiceAslErogatore;
                richiesta.codiceSsaErogatore = codiceSsaErogatore;
                richiesta.pwd = pwd;
                richiesta.nre = nre;
                richiesta.cfAssistito = cfAssistito;
                richiesta.tipoOperazione = tipoOperazione;

                // BasicHttpSecurityMode.Transport requires an https address, which is why the
                // address is built with that scheme. The host gets a "test" suffix when
                // AmbienteTest is true, so the same code reaches either the test or the production
                // service.
                demVisualizzaErogatoPortTypeClient wsService = new demVisualizzaErogatoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demVisualizzaErogato"));
                // With MustUnderstandBehavior(false), WCF does not raise a fault when a response
                // carries mustUnderstand SOAP headers that the client does not process.
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                // The custom behavior receives the current credentials, environment flag, debug
                // flag and base path. The fields are assigned now, so a later setParameter does
                // not change this client.
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                // Both behaviors must be on the endpoint before the first operation opens the
                // channel; WCF does not accept behavior changes after the factory opens.
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                // A synchronous call. SOAP faults, TLS errors and timeouts all throw and go to the
                // catch below, which turns them into BLOCCO.
                ricevuta = wsService.visualizzaErogato(richiesta);

                // "" + 1 builds the section name "1". Nre is echoed from the input, not taken from
                // the response, unlike the other operations that write an Nre.
                outini.IniWriteValue("" + 1, "Nre", nre);
                outini.IniWriteValue("" + 1, "CfMedico1", ricevuta.cfMedico1);
                outini.IniWriteValue("" + 1, "CfMedico2", ricevuta.cfMedico2);
                outini.IniWriteValue("" + 1, "CodRegione", ricevuta.codRegione);
                outini.IniWriteValue("" + 1, "CodASLAo", ricevuta.codASLAo);
                outini.IniWriteValue("" + 1, "CodStruttura", ricevuta.codStruttura);
                outini.IniWriteValue("" + 1, "CodSpecializzazione", ricevuta.codSpecializzazione); 
                outini.IniWriteValue("" + 1, "TipoRic", ricevuta.tipoRic);
                outini.IniWriteValue("" + 1, "CodiceAss", ricevuta.codiceAss);
                outini.IniWriteValue("" + 1, "Testata1", ricevuta.testata1);
                outini.IniWriteValue("" + 1, "Testata2", ricevuta.testata2);
                outini.IniWriteValue("" + 1, "CognNome", ricevuta.cognNome);
                outini.IniWriteValue("" + 1, "Indirizzo", ricevuta.indirizzo);
                outini.IniWriteValue("" + 1, "OscuramDati", ricevuta.oscuramDati);
                outini.IniWriteValue("" + 1, "NumTessSasn", ricevuta.numTessSasn);
                outini.IniWriteValue("" + 1, "SocNavigaz", ricevuta.socNavigaz);
                outini.IniWriteValue("" + 1, "TipoPrescrizione", ricevuta.tipoPrescrizione);
                outini.IniWriteValue("" + 1, "RicettaInterna", ricevuta.ricettaInterna);
                outini.IniWriteValue("" + 1, "CodEsenzione", ricevuta.codEsenzione);
                outini.IniWriteValue("" + 1, "CodEseNaz", ricevuta.codEseNaz);
                outini.IniWriteValue("" + 1, "NonEsente", ricevuta.nonEsente);
                outini.IniWriteValue("" + 1, "Reddito", ricevuta.reddito);
                outini.IniWriteValue("" + 1, "CodDiagnosi", ricevuta.codDiagnosi);
                outini.IniWriteValue("" + 1, "DescrizioneDiagnosi", ricevuta.descrizioneDiagnosi);
                outini.IniWriteValue("" + 1, "DataCompilazione", ricevuta.dataCompilazione);
                outini.IniWriteValue("" + 1, "TipoVisita", ricevuta.tipoVisita);
                outini.IniWriteValue("" + 1, "DispReg", ricevuta.dispReg);
                outini.IniWriteValue("" + 1, "ProvAssistito", ricevuta.provAssistito);
                outini.IniWriteValue("" + 1, "AslAssistito", ricevuta.aslAssistito);
                outini.IniWriteValue("" + 1, "IndicazionePrescr", ricevuta.indicazionePrescr);
                outini.IniWriteValue("" + 1, "Altro", ricevuta.altro);
                outini.IniWriteValue("" + 1, "ClassePriorita", ricevuta.classePriorita);
                outini.IniWriteValue("" + 1, "StatoEstero", ricevuta.statoEstero);
                outini.IniWriteValue("" + 1, "IstituzCompetente", ricevuta.istituzCompetente);
                outini.IniWriteValue("" + 1, "NumIdentPers", ricevuta.numIdentPers);
                outini.IniWriteValue("" + 1, "NumIdentTess", ricevuta.numIdentTess);
                outini.IniWriteValue("" + 1, "DataNascitaEstero", ricevuta.dataNascitaEstero);
                outini.IniWriteValue("" + 1, "DataScadTessera", ricevuta.dataScadTessera);
                outini.IniWriteValue("" + 1, "StatoProcesso", ricevuta.statoProcesso); 
                outini.IniWriteValue("" + 1, "ChiusuraDiff", ricevuta.chiusuraDiff);
                outini.IniWriteValue("" + 1, "ChiusuraForzata", ricevuta.chiusuraForzata);
                outini.IniWriteValue("" + 1, "PrescrizioneFruita", ricevuta.prescrizioneFruita);
                outini.IniWriteValue("" + 1, "TipoErogazioneSpec", ricevuta.tipoErogazioneSpec);
                outini.IniWriteValue("" + 1, "Ticket", ricevuta.ticket);
                outini.IniWriteValue("" + 1, "QuotaFissa", ricevuta.quotaFissa);
                outini.IniWriteValue("" + 1, "Franchigia", ricevuta.franchigia);
                outini.IniWriteValue("" + 1, "GalDirChiamAltro", ricevuta.galDirChiamAltro);
                outini.IniWriteValue("" + 1, "DataSpedizione", ricevuta.dataSpedizione);
                outini.IniWriteValue("" + 1, "DispRic1", ricevuta.dispRic1);
                outini.IniWriteValue("" + 1, "DispRic2", ricevuta.dispRic2);
                outini.IniWriteValue("" + 1, "DispRic3", ricevuta.dispRic3);   
                outini.IniWriteValue("" + 1, "CodAutenticazioneMedico", ricevuta.codAutenticazioneMedico);
                outini.IniWriteValue("" + 1, "CodAutenticazioneErogatore", ricevuta.codAutenticazioneErogatore);
                outini.IniWriteValue("" + 1, "CodEsitoVisualizzazione", ricevuta.codEsitoVisualizzazione); 
                // A null detail list writes no DETTAGLIO sections. Otherwise there is one section
                // per line, numbered from 0, with the keys below.
                if (ricevuta.ElencoDettagliPrescrVisualErogato != null)
                for (int i = 0; i < ricevuta.ElencoDettagliPrescrVisualErogato.Count(); i++)
                {
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "StatoPresc", ricevuta.ElencoDettagliPrescrVisualErogato[i].statoPresc);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CodProdPrest", ricevuta.ElencoDettagliPrescrVisualErogato[i].codProdPrest);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "DescrProdPrest", ricevuta.ElencoDettagliPrescrVisualErogato[i].descrProdPrest);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "DescrTestoLiberoNote", ricevuta.ElencoDettagliPrescrVisualErogato[i].descrTestoLiberoNote);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "Quantita", ricevuta.ElencoDettagliPrescrVisualErogato[i].quantita);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "QuantitaErogata", ricevuta.ElencoDettagliPrescrVisualErogato[i].quantitaErogata);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CodGruppoEquival", ricevuta.ElencoDettagliPrescrVisualErogato[i].codGruppoEquival);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "DescrGruppoEquival", ricevuta.ElencoDettagliPrescrVisualErogato[i].descrGruppoEquival);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "NonSost", ricevuta.ElencoDettagliPrescrVisualErogato[i].nonSost);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "MotivazNote", ricevuta.ElencoDettagliPrescrVisualErogato[i].motivazNote);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "Prezzo", ricevuta.ElencoDettagliPrescrVisualErogato[i].prezzo);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "PrezzoRimborso", ricevuta.ElencoDettagliPrescrVisualErogato[i].prezzoRimborso);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CodCatalogoPrescr", ricevuta.ElencoDettagliPrescrVisualErogato[i].codCatalogoPrescr);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CodNomenclNaz", ricevuta.ElencoDettagliPrescrVisualErogato[i].codNomenclNaz);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CodCatalogoErog", ricevuta.ElencoDettagliPrescrVisualErogato[i].codCatalogoErog);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CodBranca", ricevuta.ElencoDettagliPrescrVisualErogato[i].codBranca);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "TipoAccesso", ricevuta.ElencoDettagliPrescrVisualErogato[i].tipoAccesso);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "DataPrenotazione", ricevuta.ElencoDettagliPrescrVisualErogato[i].dataPrenotazione);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "NumeroNota", ricevuta.ElencoDettagliPrescrVisualErogato[i].numeroNota);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "CondErogabilita", ricevuta.ElencoDettagliPrescrVisualErogato[i].condErogabilita);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "ApproprPrescrittiva", ricevuta.ElencoDettagliPrescrVisualErogato[i].approprPrescrittiva);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "Patologia", ricevuta.ElencoDettagliPrescrVisualErogato[i].patologia);
                    outini.IniWriteValue("DETTAGLIO" + i.ToString(), "TipoAmbulatorio", ricevuta.ElencoDettagliPrescrVisualErogato[i].tipoAmbulatorio);
                }
                // Written after the result section. A Bloccante error therefore wipes the header
                // and details written above and leaves only BLOCCO.
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 1);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                // Any exception from the input reads, encryption, client setup, call or output
                // writing lands here and replaces the output with its message.
                reportBlocco(outini, e); 
                reportInfo(outini);
            }

        }
        /// <summary>
        /// Sends a dispensing record built from the input file. The result section is "3", or "5"
        /// when a non-empty idTicket is given. The header fields and the parallel per-line lists
        /// become ElencoDettagliPrescrInviiErogato, and the service's answer and anomalies go to
        /// the output.
        /// </summary>
        public void WSInviaErogato(string idTicket = null, bool isDiff = false)
        {
            // Null or "" gives section 3; any other idTicket, for example "A1", gives section 5.
            // idTicket is used only for this choice.
            int key = idTicket == null || idTicket.Equals("") ? 3 : 5;
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                bool isSpecialistica = true;
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string codiceRegioneErogatore = ini.IniReadWithoutSections("CodiceRegioneErogatore");
                string codiceAslErogatore = ini.IniReadWithoutSections("CodiceAslErogatore");
                string codiceSsaErogatore = ini.IniReadWithoutSections("CodiceSsaErogatore");
                string pwd = ini.IniReadWithoutSections("Pwd");
                string nre = ini.IniReadWithoutSections("Nre");
                string cfAssistito = ini.IniReadBase64("CfAssistito");
                if (!IsBase64Encoded(cfAssistito))
                    cfAssistito = SignP7M(cfAssistito, GetCertificateFromFile(null), true);
                string tipoOperazione = ini.IniReadWithoutSections("TipoOperazione");
                string prescrizioneFruita = ini.IniReadWithoutSections("PrescrizioneFruita");
                string tipoErogazioneSpec = ini.IniReadWithoutSections("TipoErogazioneSpec");
                // Ticket, QuotaFissa, Franchigia and GalDirChiamAltro fall back to "0" when absent
                // from the input, according to the default argument passed here.
                string ticket = ini.IniReadWithoutSections("Ticket", "0");
                string quotaFissa = ini.IniReadWithoutSections("QuotaFissa", "0");
                string franchigia = ini.IniReadWithoutSections("Franchigia", "0");
                string galDirChiamAltro = ini.IniReadWithoutSections("GalDirChiamAltro", "0");
                string reddito = ini.IniReadWithoutSections("Reddito");
                string dataSpedizione = ini.IniReadWithoutSections("DataSpedizione");
                string dispRic1 = ini.IniReadWithoutSections("DispRic1");
                string dispRic2 = ini.IniReadWithoutSections("DispRic2");
                string dispRic3 = ini.IniReadWithoutSections("DispRic3");
                // Each key may occur several times; the array index ties the values together, so
                // the i-th CodProdPrest pairs with the i-th entry of every other list.
                string[] codProdPrest = ini.IniReadWithoutSectionsMultiple("CodProdPrest");
                string[] codGruppoEquival = ini.IniReadWithoutSectionsMultiple("CodGruppoEquival");
                string[] descrTestoLiberoNote = ini.IniReadWithoutSectionsMultiple("DescrTestoLiberoNote");
                string[] codProdPrestErog = ini.IniReadWithoutSectionsMultiple("CodProdPrestErog");
                string[] descrProdPrestErog = ini.IniReadWithoutSectionsMultiple("DescrProdPrestErog");
                string[] flagErog = ini.IniReadWithoutSectionsMultiple("FlagErog");
                string[] motivazSostProd = ini.IniReadWithoutSectionsMultiple("MotivazSostProd");
                string[] targa = ini.IniReadWithoutSectionsMultiple("Targa");
                string[] dichTargaDoppia = ini.IniReadWithoutSectionsMultiple("DichTargaDoppia"); 
                string[] codBranca = ini.IniReadWithoutSectionsMultiple("CodBranca");
                string[] tipoErogazioneFarm = ini.IniReadWithoutSectionsMultiple("TipoErogazioneFarm");
                string[] prezzo = ini.IniReadWithoutSectionsMultiple("Prezzo");
                string[] ticketConfezione = ini.IniReadWithoutSectionsMultiple("TicketConfezione");
                string[] diffGenerico = ini.IniReadWithoutSectionsMultiple("DiffGenerico");
                string[] quantitaErogata = ini.IniReadWithoutSectionsMultiple("QuantitaErogata");
                string[] dataIniErog = ini.IniReadWithoutSectionsMultiple("DataIniErog");
                string[] dataFineErog = ini.IniReadWithoutSectionsMultiple("DataFineErog");
                string[] prezzoRimborso = ini.IniReadWithoutSectionsMultiple("PrezzoRimborso");
                string[] onereProd = ini.IniReadWithoutSectionsMultiple("OnereProd");
                string[] scontoSSN = ini.IniReadWithoutSectionsMultiple("ScontoSSN");
                string[] extraScontoIndustria = ini.IniReadWithoutSectionsMultiple("ExtraScontoIndustria");
                string[] extraScontoPayback = ini.IniReadWithoutSectionsMultiple("ExtraScontoPayback");
                string[] extraScontoDL31052010 = ini.IniReadWithoutSectionsMultiple("ExtraScontoDL31052010");
                string[] codPresidio = ini.IniReadWithoutSectionsMultiple("CodPresidio");
                string[] codReparto = ini.IniReadWithoutSectionsMultiple("CodReparto");
                string[] codCatalogoPrescr = ini.IniReadWithoutSectionsMultiple("CodCatalogoPrescr");
                string[] codCatalogoErog = ini.IniReadWithoutSectionsMultiple("CodCatalogoErog");
                string[] garanziaTempiMax = ini.IniReadWithoutSectionsMultiple("GaranziaTempiMax");
                string[] dataPrenotazione = ini.IniReadWithoutSectionsMultiple("DataPrenotazione");
                string[] dispFust1 = ini.IniReadWithoutSectionsMultiple("DispFust1");
                string[] dispFust2 = ini.IniReadWithoutSectionsMultiple("DispFust2");
                string[] dispFust3 = ini.IniReadWithoutSectionsMultiple("DispFust3");

                InvioErogatoRicevuta ricevuta = new InvioErogatoRicevuta();
                InvioErogatoRichiesta richiesta = new InvioErogatoRichiesta();

                richiesta.pinCode = pinCode;
                richiesta.codiceRegioneErogatore = codiceRegioneErogatore;
                richiesta.codiceAslErogatore = codiceAslErogatore;
                richiesta.codiceSsaErogatore = codiceSsaErogatore;
                richiesta.pwd = pwd;
                richiesta.nre = nre;
                richiesta.cfAssistito = cfAssistito;
                richiesta.tipoOperazione = tipoOperazione;
                richiesta.dataSpedizione = dataSpedizione;
                richiesta.dispRic1 = dispRic1;
                richiesta.dispRic2 = dispRic2;
                richiesta.dispRic3 = dispRic3;
                richiesta.franchigia = franchigia;
                richiesta.galDirChiamAltro = galDirChiamAltro;
                richiesta.prescrizioneFruita = prescrizioneFruita;
                richiesta.quotaFissa = quotaFissa;
                richiesta.reddito = reddito;
                // With isSpecialistica fixed at true, the Ticket value read above is never
                // assigned to the request.
                if (!isSpecialistica)
                    richiesta.ticket = ticket;
                richiesta.tipoErogazioneSpec = tipoErogazioneSpec;
                // Every list used in the rows must have at least as many entries as CodProdPrest. A
                // shorter or missing list throws here, and BLOCCO is written.
                if (codProdPrest != null && codProdPrest.Count() > 0) {
                // The detail array size comes from CodProdPrest alone. When CodProdPrest is
                // missing or empty, the request carries no detail array and the other lists are
                // ignored.
                richiesta.ElencoDettagliPrescrInviiErogato = new InvioErogato.dettaglioPrescrizioneInvioErogatoType[codProdPrest.Count()];
                // Example: two CodProdPrest entries and one Prezzo entry makes row 1 read
                // prezzo[1]. That throws IndexOutOfRangeException, and nothing is sent.
                for (int i = 0; i < codProdPrest.Count(); i++)
                    {
                        richiesta.ElencoDettagliPrescrInviiErogato[i] = new InvioErogato.dettaglioPrescrizioneInvioErogatoType();
                        richiesta.ElencoDettagliPrescrInviiErogato[i].codBranca = codBranca[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].codCatalogoPrescr = codCatalogoPrescr[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].codProdPrest = codProdPrest[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].codProdPrestErog = codProdPrestErog[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].dataFineErog = dataFineErog[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].dataIniErog = dataIniErog[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].descrProdPrestErog = descrProdPrestErog[i];
                        // These fields are copied only in the specialistic branch. While
                        // isSpecialistica is true, CodPresidio, DescrTestoLiberoNote,
                        // PrezzoRimborso and the other lists in this block must each cover every
                        // row.
                        if (isSpecialistica)
                        {
                            richiesta.ElencoDettagliPrescrInviiErogato[i].codPresidio = codPresidio[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].descrTestoLiberoNote = descrTestoLiberoNote[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].prezzoRimborso = prezzoRimborso[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].codReparto = codReparto[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].codCatalogoErog = codCatalogoErog[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].garanziaTempiMax = garanziaTempiMax[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].dataPrenotazione = dataPrenotazione[i];
                        }
                        richiesta.ElencoDettagliPrescrInviiErogato[i].dichTargaDoppia = dichTargaDoppia[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].dispFust1 = dispFust1[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].dispFust2 = dispFust2[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].dispFust3 = dispFust3[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].flagErog = flagErog[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].prezzo = prezzo[i];
                        richiesta.ElencoDettagliPrescrInviiErogato[i].quantitaErogata = quantitaErogata[i];
                        // This block does not run while isSpecialistica is true. CodGruppoEquival,
                        // Targa, ScontoSSN and the other lists here are then never indexed, so
                        // their length does not matter.
                        if (!isSpecialistica)
                        {
                            richiesta.ElencoDettagliPrescrInviiErogato[i].codGruppoEquival = codGruppoEquival[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].motivazSostProd = motivazSostProd[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].targa = targa[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].tipoErogazioneFarm = tipoErogazioneFarm[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].ticketConfezione = ticketConfezione[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].diffGenerico = diffGenerico[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].onereProd = onereProd[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].scontoSSN = scontoSSN[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].extraScontoIndustria = extraScontoIndustria[i]; 
                            richiesta.ElencoDettagliPrescrInviiErogato[i].extraScontoDL31052010 = extraScontoDL31052010[i];
                            richiesta.ElencoDettagliPrescrInviiErogato[i].extraScontoPayback = extraScontoPayback[i];
                        }
                    }
                }

                // Same binding, host selection and behavior setup as the other operations, aimed
                // at the service path for sending dispensed data.
                demInvioErogatoPortTypeClient wsService = new demInvioErogatoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demInvioErogato"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                // Sends the request built above; the response replaces the empty ricevuta created
                // earlier.
                ricevuta = wsService.invioErogato(richiesta);

                // The section name is the number chosen from idTicket, e.g. "3" without a ticket.
                // Unlike the display call, Nre here comes from the response.
                outini.IniWriteValue("" + key, "Nre", ricevuta.nre);
                outini.IniWriteValue("" + key, "DataRicezione", ricevuta.dataRicezione);
                outini.IniWriteValue("" + key, "CodAutenticazione", ricevuta.codAutenticazione);
                outini.IniWriteValue("" + key, "CodEsitoInserimento", ricevuta.codEsitoInserimento);
                // The same key is passed to reportAnomalie, but the errors are still written under
                // ERRORI{i}, not under the numbered section.
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, key);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }
        /// <summary>
        /// Does not contact any service. The thrown exception is caught at once, so the output
        /// always ends up with the BLOCCO message "Funzione non disponibile." and the info section.
        /// </summary>
        public void WSInviaErogatoDiff()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();
            try
            {
                throw new System.InvalidOperationException("Funzione non disponibile.");
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }
        /// <summary>
        /// Cancels a dispensing record. It reads the usual provider and assisted-person fields plus
        /// the key CodiceAnnullamento, sends them, and writes the response under section "4".
        /// </summary>
        public void WSAnnullaErogatoRichiesta()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string codiceRegioneErogatore = ini.IniReadWithoutSections("CodiceRegioneErogatore");
                string codiceAslErogatore = ini.IniReadWithoutSections("CodiceAslErogatore");
                string codiceSsaErogatore = ini.IniReadWithoutSections("CodiceSsaErogatore");
                string pwd = ini.IniReadWithoutSections("Pwd");
                string nre = ini.IniReadWithoutSections("Nre");
                string cfAssistito = ini.IniReadBase64("CfAssistito");
                if (!IsBase64Encoded(cfAssistito))
                    cfAssistito = SignP7M(cfAssistito, GetCertificateFromFile(null), true);
                // The input key is CodiceAnnullamento while the request field is codAnnullamento;
                // callers must use the input key name.
                string codAnnullamento = ini.IniReadWithoutSections("CodiceAnnullamento");

                AnnullaErogatoRicevuta ricevuta = new AnnullaErogatoRicevuta();
                AnnullaErogatoRichiesta richiesta = new AnnullaErogatoRichiesta();

                richiesta.pinCode = pinCode;
                richiesta.codiceRegioneErogatore = codiceRegioneErogatore;
                richiesta.codiceAslErogatore = codiceAslErogatore;
                richiesta.codiceSsaErogatore = codiceSsaErogatore;
                richiesta.pwd = pwd;
                richiesta.nre = nre;
                richiesta.cfAssistito = cfAssistito;
                richiesta.codAnnullamento = codAnnullamento;

                // Same client configuration as the other operations, pointed at the cancellation
                // service path.
                demAnnullaErogatoPortTypeClient wsService = new demAnnullaErogatoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demAnnullaErogato"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.annullaErogato(richiesta);

                // Section "4" receives the four response fields, with Nre taken from the response,
                // before the anomaly sections are added.
                outini.IniWriteValue("" + 4, "Nre", ricevuta.nre);
                outini.IniWriteValue("" + 4, "DataRicezione", ricevuta.dataRicezione);
                outini.IniWriteValue("" + 4, "CodAutenticazione", ricevuta.codAutenticazione);
                outini.IniWriteValue("" + 4, "CodEsitoAnnullamento", ricevuta.codEsitoAnnullamento);
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 4);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }
        /// <summary>
        /// Does not contact any service: the caught exception always leaves the "Funzione non
        /// disponibile." BLOCCO and the info section.
        /// </summary>
        public void WSAnnullaErogatoDiffRichiesta()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();
            try
            {
                throw new System.InvalidOperationException("Funzione non disponibile.");
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }
        /// <summary>
        /// Builds exactly the same request as WSVisualizzaErogatoRicetta and calls the same
        /// visualizzaErogato operation. It writes only the Nre, the two authentication codes and
        /// the outcome code, under section "2", and no DETTAGLIO sections.
        /// </summary>
        public void WSRilascioErogatoRichiesta()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string codiceRegioneErogatore = ini.IniReadWithoutSections("CodiceRegioneErogatore");
                string codiceAslErogatore = ini.IniReadWithoutSections("CodiceAslErogatore");
                string codiceSsaErogatore = ini.IniReadWithoutSections("CodiceSsaErogatore");
                string pwd = ini.IniReadWithoutSections("Pwd");
                string nre = ini.IniReadWithoutSections("Nre");
                string cfAssistito = ini.IniReadBase64("CfAssistito");
                if (!IsBase64Encoded(cfAssistito))
                    cfAssistito = SignP7M(cfAssistito, GetCertificateFromFile(null), true);
                string tipoOperazione = ini.IniReadWithoutSections("TipoOperazione");

                VisualizzaErogatoRicevuta ricevuta = new VisualizzaErogatoRicevuta();
                VisualizzaErogatoRichiesta richiesta = new VisualizzaErogatoRichiesta();

                richiesta.pinCode = pinCode;
                richiesta.codiceRegioneErogatore = codiceRegioneErogatore;
                richiesta.codiceAslErogatore = codiceAslErogatore;
                richiesta.codiceSsaErogatore = codiceSsaErogatore;
                richiesta.pwd = pwd;
                richiesta.nre = nre;
                richiesta.cfAssistito = cfAssistito;
                richiesta.tipoOperazione = tipoOperazione;

                // Uses the display service's client and path, not a separate service.
                demVisualizzaErogatoPortTypeClient wsService = new demVisualizzaErogatoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demVisualizzaErogato"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.visualizzaErogato(richiesta);

                // Section "2" distinguishes this output from the full display, which uses "1".
                // Here Nre comes from the response rather than from the input.
                outini.IniWriteValue("" + 2, "Nre", ricevuta.nre);
                outini.IniWriteValue("" + 2, "CodAutenticazioneMedico", ricevuta.codAutenticazioneMedico);
                outini.IniWriteValue("" + 2, "CodAutenticazioneErogatore", ricevuta.codAutenticazioneErogatore);
                outini.IniWriteValue("" + 2, "CodEsitoVisualizzazione", ricevuta.codEsitoVisualizzazione);
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 2);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }


        /// <summary>
        /// Does not contact any service: the caught exception always leaves the "Funzione non
        /// disponibile." BLOCCO and the info section.
        /// </summary>
        public void WSElencoRicette()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();
            try
            {
                throw new System.InvalidOperationException("Funzione non disponibile.");
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }


        /// <summary>
        /// Suspends a dispensing record using the same input fields as the display call. It then
        /// writes only the suspension outcome code under section "7", followed by the anomaly
        /// sections.
        /// </summary>
        public void WSSospendiErogato()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string codiceRegioneErogatore = ini.IniReadWithoutSections("CodiceRegioneErogatore");
                string codiceAslErogatore = ini.IniReadWithoutSections("CodiceAslErogatore");
                string codiceSsaErogatore = ini.IniReadWithoutSections("CodiceSsaErogatore");
                string pwd = ini.IniReadWithoutSections("Pwd");
                string nre = ini.IniReadWithoutSections("Nre");
                string cfAssistito = ini.IniReadBase64("CfAssistito");
                if (!IsBase64Encoded(cfAssistito))
                    cfAssistito = SignP7M(cfAssistito, GetCertificateFromFile(null), true);
                string tipoOperazione = ini.IniReadWithoutSections("TipoOperazione");

                SospendiErogatoRicevuta ricevuta = new SospendiErogatoRicevuta();
                SospendiErogatoRichiesta richiesta = new SospendiErogatoRichiesta();

                richiesta.pinCode = pinCode;
                richiesta.codiceRegioneErogatore = codiceRegioneErogatore;
                richiesta.codiceAslErogatore = codiceAslErogatore;
                richiesta.codiceSsaErogatore = codiceSsaErogatore;
                richiesta.pwd = pwd;
                richiesta.nre = nre;
                richiesta.cfAssistito = cfAssistito;
                richiesta.tipoOperazione = tipoOperazione;

                // Same client configuration as the other operations, pointed at the suspension
                // service path.
                demSospendiErogatoPortTypeClient wsService = new demSospendiErogatoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demSospendiErogato"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.sospendiErogato(richiesta);

                // Only the outcome code is written. Any detail of a rejection appears in the
                // ERRORI sections added next.
                outini.IniWriteValue("" + 7, "CodEsitoSospensione", ricevuta.codEsitoSospensione);                
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 7);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }


        /// <summary>
        /// Does not contact any service: the caught exception always leaves the "Funzione non
        /// disponibile." BLOCCO and the info section.
        /// </summary>
        public void WSReportErogatoMensile()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();
            try
            {
                throw new System.InvalidOperationException("Funzione non disponibile.");
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }
        /// <summary>
        /// Reads a prescription by NRE and prescriber code. It writes the header under section "10"
        /// and each detail line under DETTAGLI{i}, which is spelled without the O used by the
        /// dispensing display's DETTAGLIO sections.
        /// </summary>
        public void WSVisualizzaPrescritto()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string nre = ini.IniReadWithoutSections("Nre");
                // CfMedico is sent as read; only PinCode goes through the length check and
                // encryption.
                string cfMedico = ini.IniReadWithoutSections("CfMedico");
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);

                VisualizzaPrescrittoRicevuta ricevuta = new VisualizzaPrescrittoRicevuta();
                VisualizzaPrescrittoRichiesta richiesta = new VisualizzaPrescrittoRichiesta();
                richiesta.cfMedico = cfMedico;
                richiesta.nre = nre;
                richiesta.pinCode = pinCode;
                // Same client configuration as the other operations, pointed at the prescription
                // display service.
                demVisualizzaPrescrittoPortTypeClient wsService = new demVisualizzaPrescrittoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demVisualizzaPrescritto"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.visualizzaPrescritto(richiesta);

                // Nre is echoed from the input, as in the dispensing display; the remaining keys
                // come from the response.
                outini.IniWriteValue("" + 10, "Nre", nre);
                outini.IniWriteValue("" + 10, "CfMedico1", ricevuta.cfMedico1);
                outini.IniWriteValue("" + 10, "CfMedico2", ricevuta.cfMedico2);
                outini.IniWriteValue("" + 10, "CodRegione", ricevuta.codRegione);
                outini.IniWriteValue("" + 10, "CodASLAo", ricevuta.codASLAo);
                outini.IniWriteValue("" + 10, "CodStruttura", ricevuta.codStruttura);
                outini.IniWriteValue("" + 10, "CodSpecializzazione", ricevuta.codSpecializzazione);
                outini.IniWriteValue("" + 10, "Testata1", ricevuta.testata1);
                outini.IniWriteValue("" + 10, "Testata2", ricevuta.testata2);
                outini.IniWriteValue("" + 10, "TipoRic", ricevuta.tipoRic);
                outini.IniWriteValue("" + 10, "CodiceAss", ricevuta.codiceAss);
                outini.IniWriteValue("" + 10, "CognNome", ricevuta.cognNome);
                outini.IniWriteValue("" + 10, "Indirizzo", ricevuta.indirizzo);
                outini.IniWriteValue("" + 10, "OscuramDati", ricevuta.oscuramDati);
                outini.IniWriteValue("" + 10, "NumTessSasn", ricevuta.numTessSasn);
                outini.IniWriteValue("" + 10, "SocNavigaz", ricevuta.socNavigaz);
                outini.IniWriteValue("" + 10, "TipoPrescrizione", ricevuta.tipoPrescrizione);
                outini.IniWriteValue("" + 10, "RicettaInterna", ricevuta.ricettaInterna); 
                outini.IniWriteValue("" + 10, "CodEsenzione", ricevuta.codEsenzione);
                outini.IniWriteValue("" + 10, "NonEsente", ricevuta.nonEsente);
                outini.IniWriteValue("" + 10, "Reddito", ricevuta.reddito);
                outini.IniWriteValue("" + 10, "CodDiagnosi", ricevuta.codDiagnosi);
                outini.IniWriteValue("" + 10, "DescrizioneDiagnosi", ricevuta.descrizioneDiagnosi);
                outini.IniWriteValue("" + 10, "DataCompilazione", ricevuta.dataCompilazione);
                outini.IniWriteValue("" + 10, "TipoVisita", ricevuta.tipoVisita);
                outini.IniWriteValue("" + 10, "DispReg", ricevuta.dispReg);
                outini.IniWriteValue("" + 10, "ProvAssistito", ricevuta.provAssistito);
                outini.IniWriteValue("" + 10, "AslAssistito", ricevuta.aslAssistito);
                outini.IniWriteValue("" + 10, "IndicazionePrescr", ricevuta.indicazionePrescr);
                outini.IniWriteValue("" + 10, "Altro", ricevuta.altro);
                outini.IniWriteValue("" + 10, "ClassePriorita", ricevuta.classePriorita);
                outini.IniWriteValue("" + 10, "StatoEstero", ricevuta.statoEstero);
                outini.IniWriteValue("" + 10, "IstituzCompetente", ricevuta.istituzCompetente);
                outini.IniWriteValue("" + 10, "NumIdentPers", ricevuta.numIdentPers);
                outini.IniWriteValue("" + 10, "NumIdentTess", ricevuta.numIdentTess);
                outini.IniWriteValue("" + 10, "DataNascitaEstero", ricevuta.dataNascitaEstero);
                outini.IniWriteValue("" + 10, "DataScadTessera", ricevuta.dataScadTessera);
                outini.IniWriteValue("" + 10, "StatoProcesso", ricevuta.statoProcesso); 
                outini.IniWriteValue("" + 10, "CodAutenticazione", ricevuta.codAutenticazione);
                outini.IniWriteValue("" + 10, "DataInserimento", ricevuta.dataInserimento);
                outini.IniWriteValue("" + 10, "CodEsitoVisualizzazione", ricevuta.codEsitoVisualizzazione); 
                // A null detail list writes no DETTAGLI sections. Otherwise the sections are
                // numbered from 0, one per prescribed line.
                if (ricevuta.ElencoDettagliPrescrizioni != null) { 
                for (int i = 0; i < ricevuta.ElencoDettagliPrescrizioni.Count(); i++)
                {
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "CodProdPrest", ricevuta.ElencoDettagliPrescrizioni[i].codProdPrest);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "DescrProdPrest", ricevuta.ElencoDettagliPrescrizioni[i].descrProdPrest);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "CodGruppoEquival", ricevuta.ElencoDettagliPrescrizioni[i].codGruppoEquival);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "DescrGruppoEquival", ricevuta.ElencoDettagliPrescrizioni[i].descrGruppoEquival);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "TestoLibero", ricevuta.ElencoDettagliPrescrizioni[i].testoLibero);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "DescrTestoLiberoNote", ricevuta.ElencoDettagliPrescrizioni[i].descrTestoLiberoNote);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "NonSost", ricevuta.ElencoDettagliPrescrizioni[i].nonSost);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "MotivazNote", ricevuta.ElencoDettagliPrescrizioni[i].motivazNote);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "CodMotivazione", ricevuta.ElencoDettagliPrescrizioni[i].codMotivazione);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "NotaProd", ricevuta.ElencoDettagliPrescrizioni[i].notaProd);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "Quantita", ricevuta.ElencoDettagliPrescrizioni[i].quantita);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "Prescrizione1", ricevuta.ElencoDettagliPrescrizioni[i].prescrizione1);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "Prescrizione2", ricevuta.ElencoDettagliPrescrizioni[i].prescrizione2);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "CodCatalogoPrescr", ricevuta.ElencoDettagliPrescrizioni[i].codCatalogoPrescr);
                    outini.IniWriteValue("DETTAGLI" + i.ToString(), "TipoAccesso", ricevuta.ElencoDettagliPrescrizioni[i].tipoAccesso);
                }
                }
                // Errors are written after header and details, so a Bloccante error discards
                // everything written above.
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 10);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }
        /// <summary>
        /// Sends a new prescription. The header fields are read one by one and the per-line lists
        /// are read as parallel arrays, then combined into ElencoDettagliPrescrizioni. The
        /// response's Nre, authentication code, insertion date and outcome go to section "11".
        /// </summary>
        public void WSInvioPrescritto()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string cfMedico1 = ini.IniReadWithoutSections("CfMedico1");
                string cfMedico2 = ini.IniReadWithoutSections("CfMedico2");
                string codRegione = ini.IniReadWithoutSections("CodRegione");
                string codASLAo = ini.IniReadWithoutSections("CodASLAo");
                string codStruttura = ini.IniReadWithoutSections("CodStruttura");
                string codSpecializzazione = ini.IniReadWithoutSections("CodSpecializzazione");
                string testata1 = ini.IniReadWithoutSections("Testata1");
                string testata2 = ini.IniReadWithoutSections("Testata2");
                string nre = ini.IniReadWithoutSections("Nre");
                string tipoRic = ini.IniReadWithoutSections("TipoRic");
                // CodiceAss is the one header value besides PinCode that goes through the length
                // check: 16 characters or fewer are encrypted, longer values are sent unchanged.
                string codiceAss = ini.IniReadBase64("CodiceAss");
                if (!IsBase64Encoded(codiceAss))
                    codiceAss = SignP7M(codiceAss, GetCertificateFromFile(null), true);
                string cognNome = ini.IniReadWithoutSections("CognNome");
                string indirizzo = ini.IniReadWithoutSections("Indirizzo");
                string oscuramDati = ini.IniReadWithoutSections("OscuramDati");
                string numTessSasn = ini.IniReadWithoutSections("NumTessSasn");
                string socNavigaz = ini.IniReadWithoutSections("SocNavigaz");
                string tipoPrescrizione = ini.IniReadWithoutSections("TipoPrescrizione");
                string ricettaInterna = ini.IniReadWithoutSections("RicettaInterna");
                string codEsenzione = ini.IniReadWithoutSections("CodEsenzione");
                string nonEsente = ini.IniReadWithoutSections("NonEsente");
                string reddito = ini.IniReadWithoutSections("Reddito");
                string codDiagnosi = ini.IniReadWithoutSections("CodDiagnosi");
                string descrizioneDiagnosi = ini.IniReadWithoutSections("DescrizioneDiagnosi");
                string dataCompilazione = ini.IniReadWithoutSections("DataCompilazione");
                string tipoVisita = ini.IniReadWithoutSections("TipoVisita");
                string dispReg = ini.IniReadWithoutSections("DispReg");
                string provAssistito = ini.IniReadWithoutSections("ProvAssistito");
                string aslAssistito = ini.IniReadWithoutSections("AslAssistito");
                string indicazionePrescr = ini.IniReadWithoutSections("IndicazionePrescr");
                string altro = ini.IniReadWithoutSections("Altro");
                string classePriorita = ini.IniReadWithoutSections("ClassePriorita");
                string statoEstero = ini.IniReadWithoutSections("StatoEstero");
                string istituzCompetente = ini.IniReadWithoutSections("IstituzCompetente");
                string numIdentPers = ini.IniReadWithoutSections("NumIdentPers");
                string numIdentTess = ini.IniReadWithoutSections("NumIdentTess");
                string dataNascitaEstero = ini.IniReadWithoutSections("DataNascitaEstero");
                string dataScadTessera = ini.IniReadWithoutSections("DataScadTessera"); 
                // Repeated keys give parallel arrays indexed by line; CodProdPrest decides how
                // many lines are built.
                string[] codProdPrest = ini.IniReadWithoutSectionsMultiple("CodProdPrest");
                string[] descrProdPrest = ini.IniReadWithoutSectionsMultiple("DescrProdPrest");
                string[] codGruppoEquival = ini.IniReadWithoutSectionsMultiple("CodGruppoEquival");
                string[] descrGruppoEquival = ini.IniReadWithoutSectionsMultiple("DescrGruppoEquival");
                string[] testoLibero = ini.IniReadWithoutSectionsMultiple("TestoLibero");
                string[] descrTestoLiberoNote = ini.IniReadWithoutSectionsMultiple("DescrTestoLiberoNote");
                string[] nonSost = ini.IniReadWithoutSectionsMultiple("NonSost");
                string[] motivazNote = ini.IniReadWithoutSectionsMultiple("MotivazNote");
                string[] codMotivazione = ini.IniReadWithoutSectionsMultiple("CodMotivazione");
                string[] notaProd = ini.IniReadWithoutSectionsMultiple("NotaProd");
                string[] quantita = ini.IniReadWithoutSectionsMultiple("Quantita");
                string[] prescrizione1 = ini.IniReadWithoutSectionsMultiple("Prescrizione1");
                string[] prescrizione2 = ini.IniReadWithoutSectionsMultiple("Prescrizione2");
                string[] codCatalogoPrescr = ini.IniReadWithoutSectionsMultiple("CodCatalogoPrescr");
                string[] tipoAccesso = ini.IniReadWithoutSectionsMultiple("TipoAccesso");
                string[] numeroNota = ini.IniReadWithoutSectionsMultiple("NumeroNota");
                string[] condErogabilita = ini.IniReadWithoutSectionsMultiple("CondErogabilita");
                string[] approprPrescrittiva = ini.IniReadWithoutSectionsMultiple("ApproprPrescrittiva");
                string[] patologia = ini.IniReadWithoutSectionsMultiple("Patologia");

                InvioPrescrittoRicevuta ricevuta = new InvioPrescrittoRicevuta();
                InvioPrescrittoRichiesta richiesta = new InvioPrescrittoRichiesta();

                richiesta.pinCode = pinCode;
                richiesta.altro = altro;
                richiesta.aslAssistito = aslAssistito;
                richiesta.cfMedico1 = cfMedico1;
                richiesta.cfMedico2 = cfMedico2;
                richiesta.classePriorita = classePriorita;
                richiesta.codASLAo = codASLAo;
                richiesta.codDiagnosi = codDiagnosi;
                richiesta.codEsenzione = codEsenzione;
                richiesta.codiceAss = codiceAss;
                richiesta.codRegione = codRegione;
                richiesta.codSpecializzazione = codSpecializzazione;
                richiesta.codStruttura = codStruttura;
                richiesta.cognNome = cognNome;
                richiesta.dataCompilazione = dataCompilazione;
                richiesta.dataNascitaEstero = dataNascitaEstero;
                richiesta.dataScadTessera = dataScadTessera;
                richiesta.descrizioneDiagnosi = descrizioneDiagnosi;
                richiesta.dispReg = dispReg;
                richiesta.indicazionePrescr = indicazionePrescr;
                richiesta.indirizzo = indirizzo;
                richiesta.istituzCompetente = istituzCompetente;
                richiesta.nonEsente = nonEsente;
                richiesta.nre = nre;
                richiesta.numIdentPers = numIdentPers;
                richiesta.numIdentTess = numIdentTess;
                richiesta.numTessSasn = numTessSasn;
                richiesta.oscuramDati = oscuramDati;
                richiesta.pinCode = pinCode;
                richiesta.provAssistito = provAssistito;
                richiesta.reddito = reddito;
                richiesta.ricettaInterna = ricettaInterna;
                richiesta.socNavigaz = socNavigaz;
                richiesta.statoEstero = statoEstero;
                richiesta.testata1 = testata1;
                richiesta.testata2 = testata2;
                richiesta.tipoPrescrizione = tipoPrescrizione;
                richiesta.tipoRic = tipoRic;
                richiesta.tipoVisita = tipoVisita; 
                // Every detail list must have at least as many entries as CodProdPrest. A shorter
                // list throws here, and BLOCCO is written.
                if (codProdPrest != null && codProdPrest.Count() > 0)
                {
                    // Sized by CodProdPrest. With no CodProdPrest entries, the request has no
                    // detail array at all and the other lists are not read.
                    richiesta.ElencoDettagliPrescrizioni = new InvioPrescritto.dettaglioPrescrizioneType[codProdPrest.Count()];
                    // Example: three CodProdPrest values with only two Patologia values fails on
                    // line index 2 before the service is called.
                    for (int i = 0; i < codProdPrest.Count(); i++)
                    {
                        richiesta.ElencoDettagliPrescrizioni[i] = new InvioPrescritto.dettaglioPrescrizioneType();
                        richiesta.ElencoDettagliPrescrizioni[i].approprPrescrittiva = approprPrescrittiva[i];
                        richiesta.ElencoDettagliPrescrizioni[i].codCatalogoPrescr = codCatalogoPrescr[i];
                        richiesta.ElencoDettagliPrescrizioni[i].codGruppoEquival = codGruppoEquival[i];
                        richiesta.ElencoDettagliPrescrizioni[i].codMotivazione = codMotivazione[i];
                        richiesta.ElencoDettagliPrescrizioni[i].codProdPrest = codProdPrest[i];
                        richiesta.ElencoDettagliPrescrizioni[i].condErogabilita = condErogabilita[i];
                        richiesta.ElencoDettagliPrescrizioni[i].descrGruppoEquival = descrGruppoEquival[i];
                        richiesta.ElencoDettagliPrescrizioni[i].descrProdPrest = descrProdPrest[i];
                        richiesta.ElencoDettagliPrescrizioni[i].descrTestoLiberoNote = descrTestoLiberoNote[i];
                        richiesta.ElencoDettagliPrescrizioni[i].motivazNote = motivazNote[i];
                        richiesta.ElencoDettagliPrescrizioni[i].nonSost = nonSost[i];
                        richiesta.ElencoDettagliPrescrizioni[i].notaProd = notaProd[i];
                        richiesta.ElencoDettagliPrescrizioni[i].numeroNota = numeroNota[i];
                        richiesta.ElencoDettagliPrescrizioni[i].patologia = patologia[i];
                        richiesta.ElencoDettagliPrescrizioni[i].prescrizione1 = prescrizione1[i];
                        richiesta.ElencoDettagliPrescrizioni[i].prescrizione2 = prescrizione2[i];
                        richiesta.ElencoDettagliPrescrizioni[i].quantita = quantita[i];
                        richiesta.ElencoDettagliPrescrizioni[i].testoLibero = testoLibero[i];
                        richiesta.ElencoDettagliPrescrizioni[i].tipoAccesso = tipoAccesso[i];
                    }
                }
                // Same client configuration as the other operations, pointed at the prescription
                // submission service.
                demInvioPrescrittoPortTypeClient wsService = new demInvioPrescrittoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demInvioPrescritto"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.invioPrescritto(richiesta);

                // Section "11" takes its Nre from the response, which is where a value assigned by
                // the service would appear.
                outini.IniWriteValue("" + 11, "Nre", ricevuta.nre);
                outini.IniWriteValue("" + 11, "CodAutenticazione", ricevuta.codAutenticazione);
                outini.IniWriteValue("" + 11, "DataInserimento", ricevuta.dataInserimento);
                outini.IniWriteValue("" + 11, "CodEsitoInserimento", ricevuta.codEsitoInserimento);
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 11);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }

        /// <summary>
        /// Cancels a prescription using only PinCode, Nre and CfMedico, and writes the response Nre
        /// and outcome under section "12".
        /// </summary>
        public void WSAnnullaPrescritto()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                // Only PinCode is checked and possibly encrypted; Nre and CfMedico are sent as
                // read.
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string nre = ini.IniReadWithoutSections("Nre");
                string cfMedico = ini.IniReadWithoutSections("CfMedico");

                AnnullaPrescrittoRicevuta ricevuta = new AnnullaPrescrittoRicevuta();
                AnnullaPrescrittoRichiesta richiesta = new AnnullaPrescrittoRichiesta();
                richiesta.pinCode = pinCode;
                richiesta.cfMedico = cfMedico;
                richiesta.nre = nre;
                // Same client configuration as the other operations, pointed at the prescription
                // cancellation service.
                demAnnullaPrescrittoPortTypeClient wsService = new demAnnullaPrescrittoPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demAnnullaPrescritto"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.annullaPrescritto(richiesta);

                // Two response fields are written, then the anomaly sections.
                outini.IniWriteValue("" + 12, "Nre", ricevuta.nre);
                outini.IniWriteValue("" + 12, "CodEsitoAnnullamento", ricevuta.codEsitoAnnullamento);
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 12);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }

        /// <summary>
        /// Queries used NRE codes by the filters given in the input: NRE, batch code, assisted
        /// person, prescriber, region, prescription type and a compilation date range. It writes
        /// the outcome under section "13" and one ELENCONRE{i} section per returned record.
        /// </summary>
        public void WSInterrogaNreUtilizzati()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            IniFile ini;
            try { ini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibInput.ini")); }
            catch
            {
                reportBlocco(outini, new System.InvalidOperationException("Errore nel file di input. Si prega di controllare."));
                reportInfo(outini);
                return;
            }

            try
            {
                // input
                string pinCode = ini.IniReadBase64("PinCode");
                if (!IsBase64Encoded(pinCode))
                    pinCode = SignP7M(pinCode, GetCertificateFromFile(null), true);
                string nre = ini.IniReadWithoutSections("Nre");
                string codLotto = ini.IniReadWithoutSections("CodLotto");
                // CfAssistito goes through the length check and encryption as elsewhere, while
                // CfMedico below is sent as read.
                string cfAssistito = ini.IniReadBase64("CfAssistito");
                if (!IsBase64Encoded(cfAssistito))
                    cfAssistito = SignP7M(cfAssistito, GetCertificateFromFile(null), true);
                string cfMedico = ini.IniReadWithoutSections("CfMedico");
                string codRegione = ini.IniReadWithoutSections("CodRegione");
                string tipoPrescr = ini.IniReadWithoutSections("TipoPrescr");
                string dataCompilazioneRicettaDal = ini.IniReadWithoutSections("DataCompilazioneRicettaDal");
                string dataCompilazioneRicettaAl = ini.IniReadWithoutSections("DataCompilazioneRicettaAl");

                InterrogaNreUtilRicevuta ricevuta = new InterrogaNreUtilRicevuta();
                InterrogaNreUtilRichiesta richiesta = new InterrogaNreUtilRichiesta();
                richiesta.cfAssistito = cfAssistito;
                richiesta.cfMedico = cfMedico;
                richiesta.codLotto = codLotto;
                richiesta.codRegione = codRegione;
                richiesta.dataCompilazioneRicettaAl = dataCompilazioneRicettaAl;
                richiesta.dataCompilazioneRicettaDal = dataCompilazioneRicettaDal;
                richiesta.nre = nre;
                richiesta.pinCode = pinCode;
                richiesta.tipoPrescr = tipoPrescr;
                // Same client configuration as the other operations; this service's path ends with
                // a PortType suffix, unlike the others.
                demInterrogaNreUtilizzatiPortTypeClient wsService = new demInterrogaNreUtilizzatiPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demInterrogaNreUtilizzatiPortType"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta = wsService.interrogaNreUtilizzati(richiesta);

                // The outcome code is written before the record list, so it is present even when
                // no records come back.
                outini.IniWriteValue("" + 13, "CodEsitoInterrogaNreUtilizzati", ricevuta.codEsitoInterrogaNreUtilizzati);
                // A null list writes no ELENCONRE sections. Otherwise "ELENCONRE" + i gives
                // ELENCONRE0, ELENCONRE1 and so on, one per record.
                if (ricevuta.ElencoNreUtilRecord != null)
                    for (int i = 0; i < ricevuta.ElencoNreUtilRecord.Count(); i++)
                    {
                        outini.IniWriteValue("ELENCONRE" + i, "Nre", ricevuta.ElencoNreUtilRecord[i].nre);
                        outini.IniWriteValue("ELENCONRE" + i, "CfMedico", ricevuta.ElencoNreUtilRecord[i].cfMedico);
                        outini.IniWriteValue("ELENCONRE" + i, "TipoPrescrizione", ricevuta.ElencoNreUtilRecord[i].tipoPrescrizione);
                        outini.IniWriteValue("ELENCONRE" + i, "DataCompilazioneRicetta", ricevuta.ElencoNreUtilRecord[i].dataCompilazioneRicetta);
                        outini.IniWriteValue("ELENCONRE" + i, "CfAssistito", ricevuta.ElencoNreUtilRecord[i].cfAssistito);
                        outini.IniWriteValue("ELENCONRE" + i, "Provenienza", ricevuta.ElencoNreUtilRecord[i].provenienza);
                        outini.IniWriteValue("ELENCONRE" + i, "Lotto", ricevuta.ElencoNreUtilRecord[i].lotto);
                        outini.IniWriteValue("ELENCONRE" + i, "CodAutenticazione", ricevuta.ElencoNreUtilRecord[i].codAutenticazione);
                    }
                // Errors and messages follow the records, so a Bloccante error wipes the record
                // sections as well.
                reportAnomalie(ricevuta.ElencoErroriRicette, ricevuta.ElencoComunicazioni, outini, 13);
                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }

        /// <summary>
        /// Opens no input file: the request object is default-constructed and sent as is. Any
        /// service or transport failure becomes BLOCCO, and on success the output holds only the
        /// info section.
        /// </summary>
        public void WSInterrogaAssEseRed()
        {
            IniFile outini = new IniFile(Path.Combine(INIBasePath ?? "", "WsLibOutput.ini"));
            outini.deleteFile();

            interrogaAssEseRedditoResponse ricevuta = new interrogaAssEseRedditoResponse();
            interrogaAssEseRedditoRequest richiesta = new interrogaAssEseRedditoRequest();

            try
            {
                // Same client configuration as the other operations, pointed at the
                // assisted-person exemption and income query service.
                InterrogaAssEseRedPortTypeClient wsService = new InterrogaAssEseRedPortTypeClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress("https://sar" + (AmbienteTest ? "test" : "") + ".sanita.marche.it/services/demInterrogaAssEseRedPortType"));
                System.ServiceModel.Description.MustUnderstandBehavior mb = new System.ServiceModel.Description.MustUnderstandBehavior(false);
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(mb);
                CustomEndpointBehavior inspectorBehavior = new CustomEndpointBehavior();
                inspectorBehavior._cfoperatore = CFOperatore;
                inspectorBehavior._passwordcohesion = PasswordCohesion;
                inspectorBehavior._pincohesion = PINCohesion;
                inspectorBehavior._otpcohesion = OTPCohesion;
                inspectorBehavior.AmbienteTest = AmbienteTest;
                inspectorBehavior.DEBUG = DEBUG;
                inspectorBehavior.INIBasePath = INIBasePath;
                wsService.ChannelFactory.Endpoint.EndpointBehaviors.Add(inspectorBehavior);
                ricevuta.@return = wsService.interrogaAssEseReddito(richiesta.interrogaAssEseReddito);

                reportInfo(outini);
            }
            catch (Exception e)
            {
                reportBlocco(outini, e);
                reportInfo(outini);
            }
        }

        /// <summary>
        /// Looks up a certificate in the current user's personal store, the default store name for
        /// this X509Store constructor. It returns the first match that is valid at the current time
        /// and has the given serial number, or null when nothing matches.
        /// </summary>
        public static X509Certificate2 GetCertificateFromStore(string serialNumber)
        {
            //Get the MY ( personal ) cert store
            X509Store certStore = new X509Store(StoreLocation.CurrentUser);
            try
            {
                // Read-only access is enough for searching and does not need rights to change the
                // store.
                certStore.Open(OpenFlags.ReadOnly);
                // The time filter runs first and the serial filter runs on its result. The final
                // false argument means certificates are not chain-validated, so an untrusted but
                // time-valid certificate still matches.
                X509Certificate2Collection certCollection = certStore.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false).Find(X509FindType.FindBySerialNumber, serialNumber, false);
                // No match returns null instead of throwing; the finally block still closes the
                // store.
                if (certCollection.Count == 0)
                {
                    return null;
                }
                // When several certificates share the serial number, the first one in the
                // collection's order is returned.
                return certCollection[0];
            }
            finally
            {
                //Close the certificate store
                certStore.Close();
            }
        }
        /// <summary>
        /// Loads a certificate file. A null path selects "SanitelCF.cer", which is resolved against
        /// the process's current directory, not against INIBasePath. Every encryption in this class
        /// calls it with null, so that file must be reachable from wherever the host process runs.
        /// </summary>
        public static X509Certificate2 GetCertificateFromFile(string filepath)
        {
            if (filepath == null)
                filepath = "SanitelCF.cer";
            // A missing file throws InvalidOperationException. Every caller runs this inside its
            // try block, so the message is written as BLOCCO.
            if (!File.Exists(filepath))
                throw new InvalidOperationException("Certificato non trovato (" + filepath + ")");
            // The certificate is loaded again on every call, so one operation that encrypts two
            // values reads the file twice.
            return new X509Certificate2(filepath);
        }

        /// <summary>
        /// Encrypts a short text with the certificate's RSA public key and returns the cipher text
        /// as Base64. A null certificate or a null or empty text throws before any encryption.
        /// </summary>
        public string SignP7M(String fullMessage, X509Certificate2 x509, bool deAttch)
        {
            if (x509 == null || string.IsNullOrEmpty(fullMessage))
            {
                // Thrown as a plain Exception; callers catch every Exception, so this message
                // becomes the BLOCCO text.
                throw new Exception("E' necessario inserire un certificato e un codice PIN");
            }

            // The cast assumes the certificate holds an RSA key exposed as
            // RSACryptoServiceProvider. Any other key type throws InvalidCastException here, which
            // also ends as BLOCCO.
            var rsaalgoritm = (RSACryptoServiceProvider)x509.PublicKey.Key;

            // ASCII encoding turns each non-ASCII character into '?', so accented input changes
            // before encryption.
            var data = System.Text.Encoding.ASCII.GetBytes(fullMessage);
            // false selects PKCS#1 v1.5 padding. The input is limited to key size in bytes minus
            // 11, e.g. 245 bytes for a 2048-bit key; longer text throws CryptographicException.
            var encryptdata = rsaalgoritm.Encrypt(data, false);
            // The cipher text is as long as the key, e.g. 256 bytes for 2048 bits, which becomes
            // 344 Base64 characters. That length is well over the 16-character limit checked by
            // IsBase64Encoded.
            return Convert.ToBase64String(encryptdata);
        }
    }
}
