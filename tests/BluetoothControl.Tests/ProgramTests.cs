/*
 * Runs the BluetoothControl program's entry point in-process against a temporary state file that
 * the BLUETOOTHCONTROL_STATE environment variable points to, capturing everything it writes to the
 * console. Each test then checks the printed radio lines and the state file as the program rewrote
 * it, once with access allowed and once with it denied by the user.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace BluetoothControl.Tests
{
    // One class: every test sets BLUETOOTHCONTROL_STATE and Console.Out, so they must not run in parallel.
    public class ProgramTests
    {
        // Runs the program's Main on a state file with both radios Off and bthserv Stopped.
        static (string Output, string State) Run(string access)
        {
            var path = Path.GetTempFileName();
            File.WriteAllLines(path, new[] { "access=" + access, "service bthserv=Stopped", "radio Bluetooth=Bluetooth Off", "radio Wi-Fi=WiFi Off" });
            var output = new StringWriter();
            var console = Console.Out;
            Environment.SetEnvironmentVariable("BLUETOOTHCONTROL_STATE", path);
            Console.SetOut(output);
            try
            {
                // Main is static, so the target is null; its single string[] argument is wrapped
                // in an object array, as a bare string[] would be taken as the whole argument
                // list.
                Assembly.Load("BluetoothControl").EntryPoint.Invoke(null, new object[] { Array.Empty<string>() });
            }
            finally
            {
                // Restored in finally so that a Main that throws does not leave later tests
                // writing into this StringWriter or reading a state file that is about to be
                // deleted.
                Console.SetOut(console);
                Environment.SetEnvironmentVariable("BLUETOOTHCONTROL_STATE", null);
            }
            var state = File.ReadAllText(path);
            File.Delete(path);
            return (output.ToString(), state);
        }

        [Fact]
        public void Main_StartsServicePrintsRadiosAndTurnsBluetoothOn()
        {
            var (output, state) = Run("Allowed");

            Assert.Contains("Bluetooth: Bluetooth, Off", output);
            Assert.Contains("Wi-Fi: WiFi, Off", output);
            Assert.Contains("service bthserv=Running", state);
            Assert.Contains("radio Bluetooth=Bluetooth On", state);
            Assert.Contains("radio Wi-Fi=WiFi Off", state);
        }

        [Fact]
        public void Main_AccessDenied_StartsServiceAndLeavesRadios()
        {
            var (output, state) = Run("DeniedByUser");

            // With access denied nothing at all is printed, not even the radio lines that the
            // allowed case expects.
            Assert.Equal("", output);
            Assert.Contains("service bthserv=Running", state);
            Assert.Contains("radio Bluetooth=Bluetooth Off", state);
            Assert.Contains("radio Wi-Fi=WiFi Off", state);
        }
    }
}
