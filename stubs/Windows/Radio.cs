// Stands in for Windows' radio API (Windows.Devices.Radios): the device's radios and the access answer
// are lines of the state file (see StateFile.cs); SetStateAsync writes the radio's new state back.
// A Bluetooth radio is found only while the Bluetooth service (bthserv) is Running.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.Devices.Radios
{
    public enum RadioAccessStatus { Unspecified, Allowed, DeniedByUser, DeniedBySystem }

    public enum RadioKind { Other, WiFi, MobileBroadband, Bluetooth, FM }

    public enum RadioState { Unknown, On, Off, Disabled }

    public sealed class Radio
    {
        readonly string name;
        RadioState state;

        Radio(string name, RadioKind kind, RadioState state)
        {
            this.name = name;
            Kind = kind;
            this.state = state;
        }

        public RadioKind Kind { get; }

        public static Task<RadioAccessStatus> RequestAccessAsync() =>
            Task.FromResult(Enum.Parse<RadioAccessStatus>(StateFile.Value("access") ?? nameof(RadioAccessStatus.Unspecified)));

        public static Task<IReadOnlyList<Radio>> GetRadiosAsync() =>
            Task.FromResult<IReadOnlyList<Radio>>(StateFile.Entries("radio ").Select(e =>
            {
                var v = e.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                return new Radio(e.Key["radio ".Length..], Enum.Parse<RadioKind>(v[0]), Enum.Parse<RadioState>(v[1]));
            }).Where(r => r.Kind != RadioKind.Bluetooth
                || new System.ServiceProcess.ServiceController("bthserv").Status == System.ServiceProcess.ServiceControllerStatus.Running).ToList());

        public async Task<RadioAccessStatus> SetStateAsync(RadioState value)
        {
            var access = await RequestAccessAsync();
            if (access == RadioAccessStatus.Allowed)
            {
                StateFile.Set("radio " + name, $"{Kind} {value}");
                state = value;
            }
            return access;
        }

        public override string ToString() => $"{name}: {Kind}, {state}";
    }
}
