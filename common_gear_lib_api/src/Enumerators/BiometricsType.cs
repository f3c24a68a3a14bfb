/*
 * Two biometric type values, numbered 0 and 1 by default.
 */
namespace common_gear_lib_api.src.Enumerators;

public enum BiometricsType
{
    Hikvision,
    HikvisionD
}
