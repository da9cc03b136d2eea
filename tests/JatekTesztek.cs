/*
 * Drives the game end to end: a background thread copies every output character into a shared
 * buffer, Var consumes that buffer from a moving offset, and Ir types keys. Each test calls Indit
 * first to get past the name prompt. Jatszik then plays one game and replays its transcript
 * against the counting rules.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
namespace Mindig_gep_nyer_valtozat.Tests
{
    // Runs the built game in a pseudo-terminal made by util-linux script and answers it as a player would.
    public class JatekTesztek : IDisposable
    {
        const string Nev = "Teszt Elek";
        readonly Process p;
        readonly StringBuilder kimenet = new StringBuilder();
        readonly Random veletlen = new Random();
        /// <summary>
        /// Buffer offset just past the last text Var matched, so each wait sees only newer output.
        /// </summary>
        int olvasva;

        public JatekTesztek()
        {
            // -e makes script exit with the game's exit code, which the last test checks; -f
            // flushes at once so prompts without a line end still arrive.
            var info = new ProcessStartInfo("script", "-qfec \"dotnet Mindig_gep_nyer_valtozat.dll\" /dev/null")
            {
                WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true,
                RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8
            };
            info.Environment["TERM"] = "xterm";
            p = Process.Start(info);
            // Reads single characters rather than lines because prompts end without a line break;
            // the lock is shared with Var on the test thread.
            new Thread(() => { int c; while ((c = p.StandardOutput.Read()) >= 0) lock (kimenet) kimenet.Append((char)c); }) { IsBackground = true }.Start();
        }

        public void Dispose() { if (!p.HasExited) p.Kill(true); }

        void Ir(string s) { p.StandardInput.Write(s); p.StandardInput.Flush(); }

        // Waits for one of the texts and returns the output up to it, a screen clear as a line break,
        // without other terminal codes and carriage returns.
        string Var(params string[] szovegek)
        {
            var minta = new Regex(string.Join("|", szovegek.Select(Regex.Escape)));
            for (var ido = Stopwatch.StartNew(); ido.Elapsed.TotalSeconds < 30; Thread.Sleep(20))
                lock (kimenet)
                {
                    var m = minta.Match(kimenet.ToString(), olvasva);
                    if (!m.Success) continue;
                    // The cursor-home code becomes a line break before the general escape strip
                    // below, which would otherwise drop it.
                    string resz = kimenet.ToString(olvasva, m.Index + m.Length - olvasva).Replace("\x1b[H", "\n");
                    olvasva = m.Index + m.Length;
                    return Regex.Replace(resz, @"\x1b(\[[0-9;?]*[A-Za-z]|=)|\r", "");
                }
            throw new TimeoutException("Nem jött: " + szovegek[0]);
        }

        void Indit()
        {
            Assert.Contains("Mocskosul okos progi vagyok, mindig én győzök!", Var("Kivel játszom? "));
            Ir(Nev + "\n");
            Var("OK " + Nev + ", gombnyomásra kezdünk.");
        }

        // Plays one game up to "Új játék? (i)", the wrong moves first, then 1 or 2 at random,
        // and checks each line of it against the rules.
        void Jatszik(params string[] rosszak)
        {
            string jatek = "";
            for (int r = 0; !jatek.EndsWith("Új játék? (i)");)
            {
                jatek += Var(" lépese: ", "Új játék? (i)");
                // The terminal echoes the typed answer, so it arrives in the next chunk and
                // rejoins the prompt line, e.g. "Teszt Elek lépese: 3".
                if (jatek.EndsWith(" lépese: ")) Ir((r < rosszak.Length ? rosszak[r++] : veletlen.Next(1, 3).ToString()) + "\n");
            }
            var sorok = jatek.Split('\n').Where(s => s != "").ToList();
            int i = sorok.FindIndex(s => s.StartsWith("A játék "));
            int num = int.Parse(Regex.Match(sorok[i], @"^A játék (\d+) karikáról indul\.$").Groups[1].Value);
            Assert.InRange(num, 10, 19);
            Assert.Equal(new string('o', num), sorok[i - 1]);
            // The machine starts unless the count is a multiple of three, and its expected move is
            // num % 3: from 14 it takes 2, leaving 12, so the player only faces multiples of
            // three.
            bool gep = num % 3 > 0;
            Assert.Equal(gep ? "Én kezdek." : "Te kezdesz.", sorok[++i]);
            while (num > 0)
            {
                string sor = sorok[++i];
                int lepes = num % 3;
                if (gep) Assert.Equal("Az én lépesem: " + lepes, sor);
                else
                {
                    // Each rejected answer shows as its echoed prompt line followed by the error
                    // line; such pairs are skipped until a valid 1 or 2.
                    while (sor != Nev + " lépese: 1" && sor != Nev + " lépese: 2")
                    {
                        Assert.StartsWith(Nev + " lépese: ", sor);
                        Assert.Equal("Helytelen lépés! (1/2)", sorok[++i]);
                        sor = sorok[++i];
                    }
                    lepes = sor[^1] - '0';
                }
                num -= lepes;
                Assert.Equal(num + " karika maradt.", sorok[++i]);
                if (num > 0) Assert.Equal(new string('o', num), sorok[++i]);
                gep = !gep;
            }
            // gep flips after every move, so false here means the machine took the last ring.
            Assert.False(gep);
            Assert.Equal(new[] { "Nyertem, bocsi.", "Új játék? (i)" }, sorok.Skip(i + 1));
        }

        [Fact]
        public void Inditas_nevet_ker_udvozol_es_gombra_var()
        {
            Indit();
            // A second with no game line shows the game waits for a key after the name; x is sent
            // without Enter.
            Thread.Sleep(1000);
            lock (kimenet) Assert.DoesNotContain("karika", kimenet.ToString());
            Ir("x");
            Var(" karikáról indul.");
        }

        [Fact]
        public void Egy_jatek_a_szabalyok_szerint_rossz_lepesekkel()
        {
            Indit();
            Ir("x");
            // 3 is out of range and the empty answer is a bare Enter; both must be rejected before
            // random moves follow.
            Jatszik("3", "");
        }

        [Fact]
        public void Uj_jatek_i_re_mas_valaszra_vege()
        {
            Indit();
            Ir("x");
            Jatszik();
            Ir("i\n");
            Jatszik();
            Ir("n\n");
            // n ends the program, and its exit code passes through script.
            Assert.True(p.WaitForExit(30000));
            Assert.Equal(0, p.ExitCode);
        }
    }
}
