/*
 * Runs each CallWS job end to end through the Harness helpers and reads back what it writes as
 * sections of key/value pairs. Most tests take a new NRE, prescribe it, then chain jobs on that
 * same NRE so each later job sees the state left by the earlier ones: taken in charge, dispensed,
 * released, suspended or cancelled. The state is then checked by running job 10 or job 1 again and
 * reading StatoProcesso. Dispense builds the full row that job 3 needs, and the last tests call
 * WSClass directly.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using DalviVex;
using Xunit;
using static CallWS.Tests.Harness;

namespace CallWS.Tests
{
    /// <summary>One test a CallWS job, each against the stand-ins.</summary>
    public class JobTests
    {
        [Fact]
        public void InvioPrescritto_SendsThePrescription()
        {
            // A new NRE in each test keeps the prescription states of different tests apart.
            string nre = NewNre();
            string code = Prescribe(nre);
            var output = Output();
            Assert.Equal(nre, output["11"]["Nre"]);
            Assert.Equal("0000", output["11"]["CodEsitoInserimento"]);
            // The code returned by Prescribe must be exactly 16 upper-case hex digits, and a
            // successful send writes no BLOCCO section.
            Assert.Matches("^[0-9A-F]{16}$", code);
            Assert.False(output.ContainsKey("BLOCCO"));
        }

        [Fact]
        public void VisualizzaPrescritto_ShowsWhatWasSentWithItsRows()
        {
            string nre = NewNre();
            string code = Prescribe(nre);
            // Job 10 is driven by the NRE and CfMedico and reports the prescription with its
            // detail rows.
            var output = Job(10, "PinCode=12345678\nNre=" + nre + "\nCfMedico=" + Medico + "\n");
            Assert.Equal(nre, output["10"]["Nre"]);
            Assert.Equal(Assistito, output["10"]["CodiceAss"]);
            Assert.Equal(code, output["10"]["CodAutenticazione"]);
            Assert.Equal("Prescritta", output["10"]["StatoProcesso"]);
            Assert.Equal("ECOGRAFIA", output["DETTAGLI1"]["DescrProdPrest"]);
            Assert.Equal("2", output["DETTAGLI1"]["Quantita"]);
        }

        [Fact]
        public void InterrogaNreUtilizzati_ListsTheMatchingPrescriptions()
        {
            string nre = NewNre();
            string code = Prescribe(nre);
            var output = Job(13, "PinCode=12345678\nNre=" + nre + "\nCfAssistito=" + Assistito + "\nCfMedico=" + Medico
                + "\nDataCompilazioneRicettaDal=2026-12-10\nDataCompilazioneRicettaAl=2026-12-10\n");
            Assert.Equal("0000", output["13"]["CodEsitoInterrogaNreUtilizzati"]);
            Assert.Equal(nre, output["ELENCONRE0"]["Nre"]);
            Assert.Equal(code, output["ELENCONRE0"]["CodAutenticazione"]);
            // With the filters narrowed to this NRE, exactly one entry is expected, so ELENCONRE1
            // must be absent.
            Assert.False(output.ContainsKey("ELENCONRE1"));
        }

        [Fact]
        public void AnnullaPrescritto_CancelsIt()
        {
            string nre = NewNre();
            Prescribe(nre);
            var output = Job(12, "PinCode=12345678\nNre=" + nre + "\nCfMedico=" + Medico + "\n");
            Assert.Equal(nre, output["12"]["Nre"]);
            Assert.Equal("0000", output["12"]["CodEsitoAnnullamento"]);
            // Running job 10 again after job 12 shows that the cancellation was kept.
            Assert.Equal("Annullata", Job(10, "PinCode=12345678\nNre=" + nre + "\nCfMedico=" + Medico + "\n")["10"]["StatoProcesso"]);
        }

        [Fact]
        public void VisualizzaErogatoRicetta_TakesItInCharge()
        {
            string nre = NewNre();
            string code = Prescribe(nre);
            // After taking it in charge, job 1 output keeps the prescriber's code and adds a
            // separate 16-hex-digit code for the dispenser.
            var output = TakeInCharge(nre);
            Assert.Equal("In carico", output["1"]["StatoProcesso"]);
            Assert.Equal(code, output["1"]["CodAutenticazioneMedico"]);
            Assert.Matches("^[0-9A-F]{16}$", output["1"]["CodAutenticazioneErogatore"]);
            Assert.Equal(Assistito, output["1"]["CodiceAss"]);
            Assert.Equal("89.7", output["DETTAGLIO0"]["CodProdPrest"]);

            // Only the PinCode value is emptied, and that alone makes job 1 write the BLOCCO
            // message and nothing but the library section.
            var blankPin = Job(1, Dispensing(nre, "TipoOperazione=0\n").Replace("PinCode=12345678", "PinCode="));
            Assert.Equal("E' necessario inserire un certificato e un codice PIN", blankPin["BLOCCO"]["Messaggio"]);
            // Comparing with Keys checks the order too, so BLOCCO must come first and the library
            // section last.
            Assert.Equal(new[] { "BLOCCO", "Informazioni sulla Libreria WSLib.dll" }, blankPin.Keys);
        }

        [Fact]
        public void RilascioErogatoRichiesta_ReleasesIt()
        {
            string nre = NewNre();
            string code = Prescribe(nre);
            TakeInCharge(nre);
            // TipoOperazione=2 on job 2 releases the prescription, and the later job 1 view shows
            // it back as Prescritta rather than In carico.
            var output = Job(2, Dispensing(nre, "TipoOperazione=2\n"));
            Assert.Equal(nre, output["2"]["Nre"]);
            Assert.Equal(code, output["2"]["CodAutenticazioneMedico"]);
            Assert.Equal("0000", output["2"]["CodEsitoVisualizzazione"]);
            Assert.Equal("Prescritta", Job(1, Dispensing(nre, "TipoOperazione=0\n"))["1"]["StatoProcesso"]);
        }

        /// <summary>
        /// Builds the job 3 input from TipoOperazione=1, a shipping date and one [Riga] section
        /// listing every key in rowKeys, with CodProdPrest and QuantitaErogata set; the missing-key
        /// test relies on DichTargaDoppia being written with an empty value.
        /// </summary>
        static string Dispense(string nre)
        {
            string[] rowKeys = { "CodProdPrest", "CodGruppoEquival", "DescrTestoLiberoNote", "CodProdPrestErog", "DescrProdPrestErog", "FlagErog", "MotivazSostProd", "Targa", "DichTargaDoppia", "CodBranca", "TipoErogazioneFarm", "Prezzo", "TicketConfezione", "DiffGenerico", "QuantitaErogata", "DataIniErog", "DataFineErog", "PrezzoRimborso", "OnereProd", "ScontoSSN", "ExtraScontoIndustria", "ExtraScontoPayback", "ExtraScontoDL31052010", "CodPresidio", "CodReparto", "CodCatalogoPrescr", "CodCatalogoErog", "GaranziaTempiMax", "DataPrenotazione", "DispFust1", "DispFust2", "DispFust3" };
            return Dispensing(nre, "TipoOperazione=1\nDataSpedizione=2026-12-11\n[Riga]\n" + Row(rowKeys, "CodProdPrest=88.01", "QuantitaErogata=2"));
        }

        [Fact]
        public void InviaErogato_RecordsTheDispensing()
        {
            string nre = NewNre();
            Prescribe(nre);
            TakeInCharge(nre);
            // Dropping just the empty DichTargaDoppia line makes job 3 write only BLOCCO and the
            // library section, so the row must carry that key even when it is blank.
            var rowKeyMissing = Job(3, Dispense(nre).Replace("DichTargaDoppia=\n", ""));
            Assert.Equal(new[] { "BLOCCO", "Informazioni sulla Libreria WSLib.dll" }, rowKeyMissing.Keys);
            var output = Job(3, Dispense(nre));
            Assert.Equal(nre, output["3"]["Nre"]);
            Assert.Equal("0000", output["3"]["CodEsitoInserimento"]);
            Assert.Matches("^[0-9A-F]{16}$", output["3"]["CodAutenticazione"]);
            // Job 1 with TipoOperazione=0 reads the state without taking the prescription in
            // charge again, as the release test shows when it still sees Prescritta.
            var view = Job(1, Dispensing(nre, "TipoOperazione=0\n"));
            Assert.Equal("Erogata", view["1"]["StatoProcesso"]);
            Assert.Equal("2", view["DETTAGLIO1"]["QuantitaErogata"]);
        }

        [Fact]
        public void AnnullaErogatoRichiesta_CancelsTheDispensing()
        {
            string nre = NewNre();
            Prescribe(nre);
            TakeInCharge(nre);
            Job(3, Dispense(nre));
            // Cancelling the dispensing with job 4 brings the prescription back to In carico, not
            // to Prescritta.
            var output = Job(4, Dispensing(nre, "CodiceAnnullamento=1\n"));
            Assert.Equal(nre, output["4"]["Nre"]);
            Assert.Equal("0000", output["4"]["CodEsitoAnnullamento"]);
            Assert.Equal("In carico", Job(1, Dispensing(nre, "TipoOperazione=0\n"))["1"]["StatoProcesso"]);
        }

        [Fact]
        public void SospendiErogato_SuspendsAPrescriptionInCharge()
        {
            string nre = NewNre();
            Prescribe(nre);
            TakeInCharge(nre);
            // TipoOperazione=1 on job 7 suspends a prescription that is already in charge.
            var output = Job(7, Dispensing(nre, "TipoOperazione=1\n"));
            Assert.Equal("0000", output["7"]["CodEsitoSospensione"]);
            Assert.Equal("Sospesa", Job(1, Dispensing(nre, "TipoOperazione=0\n"))["1"]["StatoProcesso"]);
        }

        [Theory]
        [InlineData(5)]
        [InlineData(6)]
        [InlineData(8)]
        [InlineData(9)]
        public void UnavailableJobs_WriteBlocco(int job)
        {
            // Even with empty input these jobs write the fixed BLOCCO message and then the library
            // section.
            var output = Job(job, "");
            Assert.Equal("Funzione non disponibile.", output["BLOCCO"]["Messaggio"]);
            Assert.Equal(new[] { "BLOCCO", "Informazioni sulla Libreria WSLib.dll" }, output.Keys);
        }

        [Fact]
        public void WSInterrogaAssEseRed_WritesTheLibrarySection()
        {
            // A direct WSInterrogaAssEseRed call with empty input writes only the library section,
            // and its Ambiente is Test.
            Input("");
            WSClass c = new WSClass();
            c.setParameter(Operatore, 0, "pwd", "pin", null);
            c.WSInterrogaAssEseRed();
            var output = Output();
            Assert.Equal(new[] { "Informazioni sulla Libreria WSLib.dll" }, output.Keys);
            Assert.Equal("Test", output["Informazioni sulla Libreria WSLib.dll"]["Ambiente"]);
        }

        [Fact]
        public void GetCertificateFromStore_FindsBySerialNumber()
        {
            // The certificate is added to the CurrentUser store so that the lookup by serial
            // number has an entry to find.
            X509Certificate2 cert = new X509Certificate2(Path.Combine(StubDir, "SanitelCF.cer"));
            X509Store store = new X509Store(StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            try
            {
                Assert.Equal(cert.Thumbprint, WSClass.GetCertificateFromStore(cert.SerialNumber).Thumbprint);
                // An unknown serial number yields null, not an exception.
                Assert.Null(WSClass.GetCertificateFromStore("0123456789ABCDEF"));
            }
            finally
            {
                // Removing it in finally leaves the user store as it was, even when an assertion
                // fails.
                store.Remove(cert);
                store.Close();
            }
        }
    }
}
