// Stand-in for the central server, used for tries and tests on this machine.
// Usage: dotnet run --project stubs/CentralServer [--urls http://127.0.0.1:5080] [--data path/to/data.json]
stubs.CentralServer.CentralServerApp.Build(args).Run();
