/*
 * Runs the NavFinderGen console program under mono as a separate process and checks what it prints
 * and writes. Run quotes each argument, closes standard input, and returns all of standard output
 * once the process exits. One test converts a small caption export into finder lines, and the
 * other checks the messages for a wrong argument count and for a missing source file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace NavFinderTests
{
    public class NavFinderGenTests
    {
        private static string Run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NavFinderGen.exe");
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + String.Join("\" \"", args) + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // Closing standard input means any read returns end of stream at once, so the
                // process cannot wait for input.
                process.StandardInput.Close();
                // Output is read to the end before WaitForExit, since a process blocked on a full
                // output pipe would never exit.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void Generate_WritesOneLinePerTypeAndIdInTheChosenLanguage()
        {
            string source = Path.GetTempFileName();
            string destination = Path.GetTempFileName();
            string[] export = {
                "  CaptionML=[ENU=Chart of Accounts;",
                "    DEU=Kontenplan];",
                "  RunObjectType=Form;",
                "  RunObjectID=16;",
                "  CaptionML=[ENU=Trial Balance;",
                "    DEU=Saldenübersicht];",
                "  RunObjectType=Report;",
                "  RunObjectID=6;",
                "  CaptionML=[ENU=Import Budget;",
                "    DEU=Budget importieren];",
                "  RunObjectType=Dataport;",
                "  RunObjectID=81;",
                "  CaptionML=[ENU=Accounts;",
                "    DEU=Konten];",
                "  RunObjectType=Form;",
                "  RunObjectID=16;" };
            // The export is written in code page 850, so the umlaut only matches if the generator
            // decodes that code page.
            File.WriteAllText(source, String.Join("\r\n", export) + "\r\n", Encoding.GetEncoding(850));

            string output = Run(source, destination, "DEU");

            // The fourth block repeats Form 16, so only three items are written and the first
            // caption is kept; Form, Report and Dataport become types 2, 3 and 4.
            Assert.Contains("File successfully generated with 3 items.", output);
            Assert.Equal(new[] { "2;16;Kontenplan", "3;6;Saldenübersicht", "4;81;Budget importieren" }, File.ReadAllLines(destination));
            File.Delete(source);
            File.Delete(destination);
        }

        [Fact]
        public void Refuse_PrintsSyntaxOrFileNotFound()
        {
            // With two arguments instead of three, only the syntax line is printed.
            Assert.Contains("NavFinderGen SOURCEFILE DESTINATIONFILE LANGUAGECODE", Run("only", "two"));

            string destination = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
            Assert.Contains("File not found.", Run(Path.Combine(Path.GetTempPath(), "missing.txt"), destination, "DEU"));
            // A missing source file must not leave an empty destination behind.
            Assert.False(File.Exists(destination));
        }
    }
}
