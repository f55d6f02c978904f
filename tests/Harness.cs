using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using INI;

namespace CallWS.Tests
{
    /// <summary>
    /// Runs CallWS.exe as its user would: under mono with MONO_IOMAP=all, WsLibInput.ini beside it
    /// and SanitelCF.cer of the stand-in (stubs/out) in the working directory, which library calls
    /// share.
    /// </summary>
    static class Harness
    {
        public const string Operatore = "OPRTST80A01H501Z", Medico = "MDCRSS70A01H501X", Assistito = "RSSMRA80A01H501U";
        public static readonly string BinDir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string StubDir = FindStubDir();

        static string FindStubDir()
        {
            string dir = BinDir;
            // This walks up one parent folder at a time from BinDir. At the filesystem root
            // GetDirectoryName returns null, which throws, so stubs/start.sh must have created
            // stubs/out first.
            while (!File.Exists(Path.Combine(dir, "stubs", "out", "SanitelCF.cer")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar)) ?? throw new InvalidOperationException("stubs/out/SanitelCF.cer not found: run stubs/start.sh");
            // This changes the working directory for the entire test process, not only for the
            // child processes.
            Directory.SetCurrentDirectory(Path.Combine(dir, "stubs", "out"));
            return Path.Combine(dir, "stubs", "out");
        }

        public static string Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, "CallWS.exe") + "\" " + string.Join(" ", args))
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = StubDir,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(start))
            {
                // Closing stdin makes any read of standard input by CallWS.exe see end of stream
                // instead of waiting. Reading all output before WaitForExit keeps a full pipe from
                // blocking the child.
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>Writes WsLibInput.ini, runs the job and returns WsLibOutput.ini by section.</summary>
        public static Dictionary<string, Dictionary<string, string>> Job(int job, string input)
        {
            Input(input);
            // The arguments go in the order operator, job, pin, password. Standard output is
            // discarded, and results come only from the output file.
            Run(Operatore, job.ToString(), "pin", "pwd");
            return Output();
        }

        public static void Input(string input) => File.WriteAllText(Path.Combine(BinDir, "WsLibInput.ini"), input);

        public static readonly string OutputPath = Path.Combine(BinDir, "WsLibOutput.ini");

        public static IniFile OutputFile => new IniFile(OutputPath);

        public static Dictionary<string, Dictionary<string, string>> Output()
        {
            var sections = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            // A missing file gives an empty result. Every other line must contain '=' and follow a
            // section header. The value is everything after the first '=', so "A=b=c" gives key A
            // with value "b=c".
            foreach (string line in File.Exists(OutputPath) ? File.ReadAllLines(OutputPath) : new string[0])
                if (line.StartsWith("["))
                    sections[line.Trim('[', ']')] = current = new Dictionary<string, string>();
                else
                    current[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            return sections;
        }

        public static string NewNre() => "1100A" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();

        /// <summary>One row of an input file: every key the job reads for a row, empty unless given.</summary>
        public static string Row(string[] keys, params string[] given) =>
            string.Concat(keys.Select(k => (given.FirstOrDefault(g => g.StartsWith(k + "=")) ?? k + "=") + "\n"));

        /// <summary>Sends a two-row prescription (job 11) and returns its codAutenticazione.</summary>
        public static string Prescribe(string nre)
        {
            // Row emits every key, filling in only the given values. For example,
            // Row(new[]{"A","B"}, "B=1") yields "A=\nB=1\n".
            string[] rowKeys = { "CodProdPrest", "DescrProdPrest", "CodGruppoEquival", "DescrGruppoEquival", "TestoLibero", "DescrTestoLiberoNote", "NonSost", "MotivazNote", "CodMotivazione", "NotaProd", "Quantita", "Prescrizione1", "Prescrizione2", "CodCatalogoPrescr", "TipoAccesso", "NumeroNota", "CondErogabilita", "ApproprPrescrittiva", "Patologia" };
            var output = Job(11, "[Ricetta]\nPinCode=12345678\nCfMedico1=" + Medico + "\nCodRegione=110\nNre=" + nre + "\nTipoRic=ER\nCodiceAss=" + Assistito
                + "\nCognNome=ROSSI MARIO\nTipoPrescrizione=P\nDataCompilazione=2026-12-10 09:30:00\n[Riga1]\n" + Row(rowKeys, "CodProdPrest=89.7", "DescrProdPrest=VISITA GENERALE", "Quantita=1")
                + "[Riga2]\n" + Row(rowKeys, "CodProdPrest=88.01", "DescrProdPrest=ECOGRAFIA", "Quantita=2"));
            // If job 11 did not write CodAutenticazione under section 11, the indexer throws.
            return output["11"]["CodAutenticazione"];
        }

        /// <summary>The input of the dispensing jobs (1, 2, 3, 4, 7) for a prescription.</summary>
        public static string Dispensing(string nre, string more) =>
            "PinCode=12345678\nCodiceRegioneErogatore=110\nCodiceAslErogatore=201\nCodiceSsaErogatore=000999\nPwd=pwd\nNre=" + nre + "\nCfAssistito=" + Assistito + "\n" + more;

        /// <summary>Takes the prescription in charge (job 1, TipoOperazione 1).</summary>
        public static Dictionary<string, Dictionary<string, string>> TakeInCharge(string nre) => Job(1, Dispensing(nre, "TipoOperazione=1\n"));
    }
}
