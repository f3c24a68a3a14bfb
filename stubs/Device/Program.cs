// Stand-in for an ISAPI access-control device, used for tries and tests on this machine.
// Run: dotnet run --project stubs/Device -- --address 127.0.0.2 --port 8081 (or --settings device.json).
stubs.Device.DeviceApp.Build(args).Run();
