/*
 * Runs the built client program under dotnet with broker, user, password and entitlement
 * arguments, and puts the stubs bin directory first on its PATH so the tools it calls resolve
 * there. The test reads its output line by line and closes its input once the session reports
 * connected. It then checks the exit code and the sign-in, entitlement, launch and logout lines.
 */
using System.Diagnostics;

namespace EvteTo.Horizon.Client.Tests
{
    public class StartTest
    {
        /// <summary>
        /// The program itself, from the command line: it signs in, launches the named entitlement and
        /// quits with 0 at the end of its input.
        /// </summary>
        [Fact]
        public void ProgramLaunchesTheNamedEntitlementAndQuitsAtEndOfInput()
        {
            var start = new ProcessStartInfo("dotnet", [Path.Combine(AppContext.BaseDirectory, "EvteTo.Horizon.Client.dll"),
                "--serverURL=https://broker.example", "--userName=bob", "--password=Passw0rd", "--entitlement=Engineering Desktop"])
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["PATH"] = TestClient.StubsBin + ":" + start.Environment["PATH"];
            using var program = Process.Start(start);
            using var timeout = new CancellationTokenSource(30000);
            // If the program hangs, killing it after 30 seconds ends its output, so the read loop
            // below stops instead of blocking forever.
            timeout.Token.Register(() => program.Kill());
            var lines = new List<string>();
            string line;
            while ((line = program.StandardOutput.ReadLine()) != null)
            {
                lines.Add(line);
                if (line == "Session Engineering Desktop connected")
                {
                    // Closing input gives the program end of input, which makes it quit, so this
                    // waits until the connect line has been printed.
                    program.StandardInput.Close();
                }
            }

            Assert.True(program.WaitForExit(30000));
            Assert.Equal(0, program.ExitCode);
            Assert.Contains("Logged in to https://broker.example/", lines);
            Assert.Contains(lines, l => l.StartsWith("Entitlements: Engineering Desktop (desktop)"));
            Assert.Contains("Launching Engineering Desktop", lines);
            // The logout line is second to last, so exactly one more line follows it before the
            // program exits.
            Assert.Equal("Logging out of https://broker.example/", lines[^2]);
        }
    }
}
