/*
 * Reads command-line arguments for an operator code, a service number and Cohesion credentials,
 * hands them to a DalviVex.WSClass instance and then calls one of its service methods. The
 * instance is created first because its LIBOnly flag decides how many arguments are required and
 * where each one sits. Each failed check prints a message and the usage text, waits for a line of
 * input and returns without calling setParameter. Only when every check passes are the values
 * handed to setParameter, followed by the call chosen by the numeric service selector.
 */
using System;
namespace CallWSmr
{
    class Program
    {
        public static void Main(string[] args)
        {
            DalviVex.WSClass c = new DalviVex.WSClass();
            // LIBOnly chooses between two argument layouts. The short one has four required
            // arguments. The long one has six, adding the environment and the LibDEM password at
            // positions 2 and 3.
            bool LIBOnly = c.LIBOnly;
            //Controllo i parametri di input
            if (args.Length < ((LIBOnly) ? 4 : 6))
            {
                // A LIBOnly run with three arguments fails here, and so does a full run with five.
                // The optional OTP is not counted in the minimum.
                Console.WriteLine("Necessari argomenti.");
                if (LIBOnly)
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                else
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                // Reading a line makes the process wait for Enter before it returns, so the
                // message stays visible; every error branch below does the same.
                Console.ReadLine();
                return;
            }

            //Prendo Codice Fiscale Operatore
            string CFOperatore = args[0];
            // Only a minimum length is enforced. A 15-character code is rejected, while 16 or more
            // characters pass unchanged.
            if (CFOperatore.Length < 16)
            {
                Console.WriteLine("<CodiceFiscaleOperatore> non valido.");
                if (LIBOnly)
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                else
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                Console.ReadLine();
                return;
            }
            int WSDaRichiamare;
            // Any integer is accepted here. Whether it names a service is decided only by the
            // switch below.
            if (!Int32.TryParse( args[1], out WSDaRichiamare))
            {
                Console.WriteLine("<WSDaRichiamare> deve essere un numero.");
                if (LIBOnly)
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                else
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                Console.ReadLine();
                return;
            }
            int nAmbienteProduzioneOTest;
            if (LIBOnly)
            {
                // In LIBOnly mode there is no environment argument, so the value given to
                // setParameter is fixed at 0.
                nAmbienteProduzioneOTest = 0;
            }
            else
            {
                // A parse failure and any integer other than 0 or 1 lead to the same error, so "2"
                // or "abc" are both rejected.
                if (!Int32.TryParse(args[2], out nAmbienteProduzioneOTest) || (nAmbienteProduzioneOTest != 0 && nAmbienteProduzioneOTest != 1))
                {
                    Console.WriteLine("<AmbienteProduzioneOTest> deve essere un numero: 0 = Ambiente di Test o 1 = Ambiente di Produzione");
                    if (LIBOnly)
                    {
                        Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                    }
                    else
                    {
                        Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                    }
                    Console.ReadLine();
                    return;
                }
                // The fourth argument must equal this literal exactly, since Equals is an ordinal,
                // case-sensitive comparison. A mismatch prints only the usage text, with no
                // specific error line, and then exits.
                if (!args[3].Equals("<LIBDEM_PASSWORD>"))
                {
                    if (LIBOnly)
                    {
                        Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                    }
                    else
                    {
                        Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                    }
                    Console.ReadLine();
                    return;
                }                
            }
            // Argument positions move with LIBOnly. Without the environment and LibDEM password
            // the Cohesion PIN is at index 2 and the password at 3; with them they are at 4 and 5,
            // as the usage text lists them. The password is checked first.
            string PwdCohesion = args[(LIBOnly) ? 3 : 5];
            // Only an empty value is rejected. Any non-empty string is passed on as the password
            // without further checks.
            if (PwdCohesion == null || PwdCohesion.Equals(""))
            {
                Console.WriteLine("<PasswordCohesion> non valida.");
                if (LIBOnly)
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                else
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                Console.ReadLine();
                return;
            }
            string PINCohesion = args[(LIBOnly) ? 2 : 4];
            if (PINCohesion == null || PINCohesion.Equals(""))
            {
                Console.WriteLine("<PINCohesion> non valido.");
                if (LIBOnly)
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                else
                {
                    Console.WriteLine("Uso: CallWS <CodiceFiscaleOperatore> <WSDaRichiamare> <AmbienteProduzioneOTest> <PasswordLibDEM> <PINCohesion> <PasswordCohesion> [OTPCohesion]");
                }
                Console.ReadLine();
                return;
            }
            string OTPCohesion = null;
            // The OTP is optional and comes right after the password. It is read only when
            // the argument count reaches that index, which is 4 in LIBOnly mode and 6 otherwise.
            // An empty OTP is stored as null, so an empty string and a missing one reach
            // setParameter the same way.
            if ((args.Length > 3 && LIBOnly ) || (args.Length > 5 && !LIBOnly))
            {
                try
                {
                    // The guard lets through an argument count equal to the OTP index, for example
                    // exactly four arguments in LIBOnly mode, where args[4] does not exist. This
                    // read then throws IndexOutOfRangeException, and the catch turns that into
                    // null.
                    OTPCohesion = args[(LIBOnly) ? 4 : 6];
                }
                catch
                {
                    OTPCohesion = null;
                }
                if (OTPCohesion != null && OTPCohesion.Equals(""))
                {
                    OTPCohesion = null;
                }                
            }
            // All parsed values reach setParameter before the switch. Every service method below
            // therefore runs after the parameters have been handed over.
            c.setParameter(CFOperatore, nAmbienteProduzioneOTest, PwdCohesion, PINCohesion, OTPCohesion);
            // Numbers 1 to 13 each select one method. Any other number, such as 0 or 14, matches
            // no case, so the program returns after setParameter without calling a service.
            switch (WSDaRichiamare)
            {
                case (1):
                    c.WSVisualizzaErogatoRicetta();
                    break;
                case (2):
                    c.WSRilascioErogatoRichiesta();
                    break;
                case (3):
                    // This is the only service call that passes arguments, and it always sends
                    // null and false.
                    c.WSInviaErogato(null, false);
                    break;
                case (4):
                    c.WSAnnullaErogatoRichiesta();
                    break;
                case (5):
                    c.WSInviaErogatoDiff();
                    break;
                case (6):
                    c.WSAnnullaErogatoDiffRichiesta();
                    break;
                case (7):
                    c.WSSospendiErogato();
                    break;
                case (8):
                    c.WSReportErogatoMensile();
                    break;
                case (9):
                    //Elenco Ricette
                    c.WSElencoRicette();
                    break;
                case (10):
                    //Visualizza Prescritto
                    c.WSVisualizzaPrescritto();
                    break;
                case (11):
                    c.WSInvioPrescritto();
                    break;
                case (12):
                    c.WSAnnullaPrescritto();
                    break;
                case (13):
                    c.WSInterrogaNreUtilizzati();
                    break;
            }

            // Main returns void, so a successful call and an early validation return end the
            // process in the same way.
            return;
        }
    }
}
