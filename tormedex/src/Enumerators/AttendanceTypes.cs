/*
 * Numbers six attendance punch kinds from 1, in paired in/out values.
 */
namespace tormedex.src.Enumerators;

public enum AttendanceTypes
{
   checkIn = 1,
   checkOut = 2,
   breakOut = 3,
   breakIn = 4,
   overtimeIn = 5,
   overtimeOut = 6
}
