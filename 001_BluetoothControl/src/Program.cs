/*
 * Tries to turn on every Bluetooth radio: Main blocks on an async helper that starts the Windows
 * service "bthserv" if needed, requests radio access, prints each radio, then sets the Bluetooth
 * ones to the given state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Devices.Radios;
using System.ServiceProcess;
using System.Collections.Generic;

namespace BluetoothControl
{
    class Program
    {

        static void Main(string[] args)
        {
             // Main cannot await, so the work runs on the thread pool and Wait keeps the process
             // alive until it ends; the helper's result is ignored.
             Task.Run(async () =>
             {
                 await ChangeRadioState(RadioState.On);
                 
             }).Wait();
        
        }

        /// <summary>
        /// Returns false when access is not Allowed, silently, or when any step throws, after
        /// printing the message.
        /// </summary>
        private static async Task<bool> ChangeRadioState(RadioState state)
        {
            try
            {
                var bluetoothService = new ServiceController("bthserv");
                if (bluetoothService.Status != ServiceControllerStatus.Running)
                {
                    // Start only issues the request: wait for Running, so radio enumeration
                    // sees the Bluetooth radio.
                    bluetoothService.Start();
                    bluetoothService.WaitForStatus(ServiceControllerStatus.Running);
                }

                var access = await Radio.RequestAccessAsync(); 
                if (access == RadioAccessStatus.Allowed)
                {
                    IReadOnlyList<Radio> radios = await Radio.GetRadiosAsync();

                    foreach (var radioItem in radios)
                    {
                        Console.WriteLine(radioItem.ToString());
                    }

                    // Bluetooth Only
                    var bluetoothRadios = radios.Where(r => r.Kind == RadioKind.Bluetooth).ToList();
                    foreach (var bluetoothRadio in bluetoothRadios)
                    {
                        await bluetoothRadio.SetStateAsync(state);
                    }
                            
                    // Also true when no radio is Bluetooth, since the loop then runs zero times.
                    return true;
                }            
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }

            return false;
            
        }

    }
}
