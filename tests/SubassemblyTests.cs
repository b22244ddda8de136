/*
 * The tests copy the host executable, the subassembly DLL and the proxy template into a fresh
 * temporary folder and run the host there under mono. The host loads the subassembly and invokes
 * GetLogicalNames, GetInputParameters, GetOutputParameters and Draw on it. The tests then check
 * the exit code, the combined output and the proxy DLL left in the folder. One test moves the
 * template's write time around the proxy's to check when the proxy is rebuilt; another supplies a
 * template that cannot compile.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Subassembly.Tests
{
    // Each case starts the stand-in host in a fresh folder as its own process, since the
    // subassembly's static constructor runs once a process.
    public class SubassemblyTests
    {
        /// <summary>
        /// Each expected output fragment is a call name followed directly by this text, which is
        /// why it starts with a space.
        /// </summary>
        private const string Values = " RStO12_Tafel_3_Zeile_5_V2020 d413fc4eaece4305a355df20920181eb 13.0.613.0";

        private static string NewHostFolder()
        {
            // A random name keeps each test's proxy DLL out of the other tests' folders.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "Civil3D.exe", "RStO12_Tafel_3_Zeile_5_V2020.dll", "ProxyDllTemplate.tpl" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            return folder;
        }

        private static int RunHost(string folder, out string output)
        {
            var start = new ProcessStartInfo("mono", "Civil3D.exe RStO12_Tafel_3_Zeile_5_V2020.dll Subassembly.RStO12_Tafel_3_Zeile_5_V2020")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process host = Process.Start(start))
            {
                // Stderr is read asynchronously while stdout is read to the end, so a full stderr
                // pipe cannot stall the child. Stderr text is appended after stdout, not
                // interleaved with it.
                var error = host.StandardError.ReadToEndAsync();
                output = host.StandardOutput.ReadToEnd() + error.Result;
                // ExitCode throws if the process has not exited.
                host.WaitForExit();
                return host.ExitCode;
            }
        }

        [Fact]
        public void BuildsTheProxyAndForwardsTheFourCallsToIt()
        {
            string folder = NewHostFolder();
            Assert.Equal(0, RunHost(folder, out string output));
            Assert.True(File.Exists(Path.Combine(folder, "d413fc4eaece4305a355df20920181eb_Proxy.dll")));
            foreach (string call in new[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
                Assert.Contains(call + Values, output);
        }

        [Fact]
        public void RebuildsAProxyOlderThanTheTemplateOnly()
        {
            string folder = NewHostFolder();
            string template = Path.Combine(folder, "ProxyDllTemplate.tpl");
            string proxy = Path.Combine(folder, "d413fc4eaece4305a355df20920181eb_Proxy.dll");
            Assert.Equal(0, RunHost(folder, out string output));
            // Only a rebuilt proxy would print "Redraw"; the proxy from the first run still prints
            // "Draw".
            File.WriteAllText(template, File.ReadAllText(template).Replace("Print(\"Draw\")", "Print(\"Redraw\")"));

            // With the template an hour older than the proxy, the existing proxy must be reused.
            File.SetLastWriteTime(template, File.GetLastWriteTime(proxy).AddHours(-1));
            Assert.Equal(0, RunHost(folder, out output));
            Assert.DoesNotContain("Redraw", output);

            File.SetLastWriteTime(template, File.GetLastWriteTime(proxy).AddHours(1));
            Assert.Equal(0, RunHost(folder, out output));
            Assert.Contains("Redraw" + Values, output);

            // With no template, the run must fail before any call output appears, even though a
            // proxy exists.
            File.Delete(template);
            Assert.NotEqual(0, RunHost(folder, out output));
            Assert.DoesNotContain(Values, output);
        }

        [Fact]
        public void FailsOnATemplateThatDoesNotCompile()
        {
            string folder = NewHostFolder();
            File.WriteAllText(Path.Combine(folder, "ProxyDllTemplate.tpl"), "public class %SubassemblyClassName_Proxy% {");
            Assert.NotEqual(0, RunHost(folder, out string output));
            Assert.Contains("Failed to compile assembly from source!", output);
        }
    }
}
