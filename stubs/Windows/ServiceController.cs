// Stands in for Windows' service manager (System.ServiceProcess.ServiceController): a service's status is
// its "service <name>=<status>" line in the state file (see StateFile.cs). Start asks the host to start the
// service: it writes "StartPending <when>", and the host has the service Running once that time has passed
// (a Status read then writes Running back).
using System.Globalization;
using System.Threading;
using Windows;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }

    public class ServiceController
    {
        // How long the host takes to start a service.
        static readonly TimeSpan StartTime = TimeSpan.FromSeconds(0.5);

        readonly string name;

        public ServiceController(string name) => this.name = name;

        public ServiceControllerStatus Status
        {
            get
            {
                var value = StateFile.Value("service " + name) ?? throw new InvalidOperationException($"Service {name} was not found.");
                var parts = value.Split(' ');
                if (parts.Length == 2 && DateTime.Parse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) <= DateTime.UtcNow)
                {
                    StateFile.Set("service " + name, nameof(ServiceControllerStatus.Running));
                    return ServiceControllerStatus.Running;
                }
                return Enum.Parse<ServiceControllerStatus>(parts[0]);
            }
        }

        public void Start() => StateFile.Set("service " + name, $"{nameof(ServiceControllerStatus.StartPending)} {DateTime.UtcNow.Add(StartTime):o}");

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
                Thread.Sleep(250);
        }
    }
}
