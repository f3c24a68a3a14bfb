namespace common_gear_lib_api.src.Enumerators;

public enum ConnectionDeviceStatus
{
    DeviceBusy = 0, // -> Device está ocupado ou um comando está em processamento
    TurnedOff = 1, // -> Device está inacessível no momento (Device Desligado)
    /// <summary>
    /// Only Online is polled; every other value waits 30 seconds.
    /// </summary>
    Online = 2, // -> Device está online
    Offline = 3, // -> Device caiu conexão e está offline
    ALL = 4 // -> Todos os status (sem filtro)
}
