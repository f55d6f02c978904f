/*
 * Checks the rules the jobs rest on: the argument checks in CallWS, key lookup in IniFile, how the
 * private reportAnomalie turns service results into sections, PIN encryption in SignP7M, and the
 * refusal of a call made without a SAML assertion. reportAnomalie is reached by reflection because
 * it is not public.
 */
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using DalviVex;
using INI;
using Xunit;
using static CallWS.Tests.Harness;

namespace CallWS.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Each case pairs a bad argument list with the message printed first: no arguments, a
        /// 14-character operator code, a non-numeric job number, or a PIN given as two quote
        /// characters.
        /// </summary>
        [Theory]
        [InlineData("Necessari argomenti.", new string[0])]
        [InlineData("<CodiceFiscaleOperatore> non valido.", new[] { "RSSMRA80A01H50", "10", "pin", "pwd" })]
        [InlineData("<WSDaRichiamare> deve essere un numero.", new[] { Operatore, "dieci", "pin", "pwd" })]
        [InlineData("<PINCohesion> non valido.", new[] { Operatore, "10", "\"\"", "pwd" })]
        public void CallWS_RefusesBadArgumentsWithItsUsage(string message, string[] args)
        {
            // Deleting the output first lets the final File.Exists check show that a refused run
            // writes no file.
            OutputFile.deleteFile();
            string printed = Run(args);
            Assert.StartsWith(message, printed);
            Assert.Contains("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]", printed);
            Assert.False(File.Exists(OutputPath));
        }

        [Fact]
        public void IniFile_ReadsKeysWhateverTheirSection()
        {
            // Nre sits before any section, CodProdPrest and Targa appear in two sections, and
            // PinCode has spaces around its '=' and '=' signs inside its value.
            Input("Nre=A1\n[Uno]\nPinCode = abc==\nCodProdPrest=89.7\nTarga=\n[Due]\nCodProdPrest=88.01\nTarga=T2\n");
            IniFile ini = new IniFile(Path.Combine(BinDir, "WsLibInput.ini"));
            Assert.Equal("A1", ini.IniReadWithoutSections("Nre"));
            // A single read returns the first match across sections with the spaces trimmed; a
            // missing key gives the default, or an empty string when none is passed.
            Assert.Equal("89.7", ini.IniReadWithoutSections("CodProdPrest"));
            Assert.Equal("0", ini.IniReadWithoutSections("Ticket", "0"));
            Assert.Equal("", ini.IniReadWithoutSections("Ticket"));
            // Multiple reads return every match in file order, with empty values included.
            Assert.Equal(new[] { "89.7", "88.01" }, ini.IniReadWithoutSectionsMultiple("CodProdPrest"));
            Assert.Equal(new[] { "", "T2" }, ini.IniReadWithoutSectionsMultiple("Targa"));
            // The trailing Base64 padding survives the split between key and value.
            Assert.Equal("abc==", ini.IniReadBase64("PinCode"));
        }

        [Fact]
        public void ReportAnomalie_BlockingErrorLeavesOnlyBlocco()
        {
            var output = Job(10, "PinCode=12345678\nNre=SCONOSCIUTA\nCfMedico=" + Medico + "\n");
            Assert.Equal("Ricetta SCONOSCIUTA non trovata.", output["BLOCCO"]["Messaggio"]);
            Assert.Equal(new[] { "BLOCCO", "Informazioni sulla Libreria WSLib.dll" }, output.Keys);
        }

        [Fact]
        public void ReportAnomalie_CodeOtherThan0000IsAFailure()
        {
            OutputFile.deleteFile();
            // The exact parameter list picks the variant that takes InvioErogato error and message
            // arrays, an IniFile and an int.
            MethodInfo report = typeof(WSClass).GetMethod("reportAnomalie", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(DalviVex.InvioErogato.erroreRicettaType[]), typeof(DalviVex.InvioErogato.comunicazioneType[]), typeof(IniFile), typeof(int) }, null);
            var errors = new[] { new DalviVex.InvioErogato.erroreRicettaType { codEsito = "0000", esito = "ok" }, new DalviVex.InvioErogato.erroreRicettaType { codEsito = "5012", esito = "riga\nnon valida", progPresc = "2", tipoErrore = "Segnalazione" } };
            var messages = new[] { new DalviVex.InvioErogato.comunicazioneType { codice = "C1", messaggio = "avviso" } };
            // One entry with code 5012 is enough for a false result; that entry is the second in
            // the array and is written as ERRORI1, with its newline turned into a space.
            Assert.False((bool)report.Invoke(new WSClass(), new object[] { errors, messages, OutputFile, 3 }));
            var output = Output();
            Assert.Equal("riga non valida", output["ERRORI1"]["Esito"]);
            Assert.Equal("2", output["ERRORI1"]["ProgrPrescr"]);
            Assert.Equal("avviso", output["COMUNICAZIONI0"]["Messaggio"]);
            // A lone 0000 entry with null messages returns true, so a null message array is
            // accepted.
            Assert.True((bool)report.Invoke(new WSClass(), new object[] { new[] { errors[0] }, null, OutputFile, 3 }));
        }

        [Fact]
        public void SignP7M_EncryptsShortValuesAndLongOnesGoAsRead()
        {
            WSClass c = new WSClass();
            X509Certificate2 sanitel = WSClass.GetCertificateFromFile(null);
            // The PIN comes back as Base64 of an RSA block that the private key in sanitel.pfx
            // decrypts with PKCS#1 v1.5 padding, which is what false selects in Decrypt.
            string pin = c.SignP7M("12345678", sanitel, true);
            // IsBase64Encoded rejects the plain eight-digit PIN, even though those characters also
            // form valid Base64.
            Assert.False(c.IsBase64Encoded("12345678"));
            var key = (RSACryptoServiceProvider)new X509Certificate2(Path.Combine(StubDir, "sanitel.pfx"), "").PrivateKey;
            Assert.Equal("12345678", Encoding.ASCII.GetString(key.Decrypt(System.Convert.FromBase64String(pin), false)));

            string nre = NewNre();
            Prescribe(nre);
            // A CfAssistito that is already encrypted is accepted by job 1 from the input as read
            // and still finds the prescription.
            string cfAssistito = c.SignP7M(Assistito, sanitel, true);
            Assert.True(c.IsBase64Encoded(cfAssistito));
            var output = Job(1, Dispensing(nre, "TipoOperazione=0\n").Replace("CfAssistito=" + Assistito, "CfAssistito=" + cfAssistito));
            Assert.Equal("Prescritta", output["1"]["StatoProcesso"]);
        }

        [Fact]
        public void ClientMessageInspector_WithoutAssertionSendsNoSecurityHeader()
        {
            string nre = NewNre();
            Prescribe(nre);
            Input("PinCode=12345678\nNre=" + nre + "\nCfMedico=" + Medico + "\n");
            WSClass c = new WSClass();
            // The fourth argument is empty here while other tests pass a PIN; the refusal comes
            // back as the BLOCCO message about a missing or invalid SAML assertion, and section 10
            // is never written.
            c.setParameter(Operatore, 0, "pwd", "", null);
            c.WSVisualizzaPrescritto();
            var output = Output();
            Assert.Equal("Asserzione SAML mancante o non valida.", output["BLOCCO"]["Messaggio"]);
            Assert.False(output.ContainsKey("10"));
        }
    }
}
