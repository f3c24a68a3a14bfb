/*
 * Reader, AccessController and LprVehicle are 0 to 2; None is fixed at 99.
 */
namespace common_gear_lib_api.src.Enumerators;

public enum DeviceOperationType
{
    Reader,
    AccessController,
    LprVehicle,
    None = 99, // -> Nenhum
}
