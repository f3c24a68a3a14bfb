/*
 * Starting Access at 1 makes the following members 2 through 9; None stays 99.
 */
namespace common_gear_lib_api.src.Enumerators;

public enum DeviceType
{
    Access = 1, // 1
    Point, // 2
    Cafeteria, // 3
    Reserve, // 4
    CafeteriaOptions, // 5
    Transport, // 6
    Material, // 7
    Vehicle, // 8
    Parking, // 9
    None = 99
}
