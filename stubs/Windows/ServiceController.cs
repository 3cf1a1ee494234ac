// Stands in for Windows' service manager (System.ServiceProcess.ServiceController): a service's status is
// its "service <name>=<status>" line in the state file (see StateFile.cs); Start writes Running back.
using Windows;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }

    public class ServiceController
    {
        readonly string name;

        public ServiceController(string name) => this.name = name;

        public ServiceControllerStatus Status =>
            Enum.Parse<ServiceControllerStatus>(StateFile.Value("service " + name)
                ?? throw new InvalidOperationException($"Service {name} was not found."));

        public void Start() => StateFile.Set("service " + name, nameof(ServiceControllerStatus.Running));
    }
}
