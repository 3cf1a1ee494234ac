using System;
using GardeZo;

// The caller's part: read SERVER:, DB: and AUTHENTICATION: from the command line, set up the
// environment with them and show its connection strings and whether the server answers.
// mono GardeZo.Example.exe SERVER:db.local DB:Main,Archive AUTHENTICATION:SQL
class Program
{
    static void Main(string[] args)
    {
        CommandLineArguments arguments = new CommandLineArguments(args);
        AdminConsoleCE environment = new AdminConsoleCE
        {
            ServerName = arguments.Server,
            DatabaseName = arguments.DBs?[0] ?? "",
            LoginAuthenticationType = arguments.Authentication == 0 ? ControlEnvironment.AuthenticationType.Windows : ControlEnvironment.AuthenticationType.SQLServer,
            UserName = Environment.GetEnvironmentVariable("DB_USER") ?? "",
            Password = Environment.GetEnvironmentVariable("DB_PASSWORD") ?? ""
        };

        Console.WriteLine("Databases:         " + string.Join(", ", arguments.DBs ?? new string[0]));
        Console.WriteLine("ConnectionString:  " + environment.ConnectionString);
        Console.WriteLine("ConnString:        " + environment.ConnString);
        Console.WriteLine("TestConnection:    " + environment.TestConnection(false));
    }
}
