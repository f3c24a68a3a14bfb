/*
 * One stored registration event, with person, card, plate, access and synchronization fields.
 * Dapper reads and writes it through the column names and handlers in
 * RegistrationEventDapperMappings.
 */
using common_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.Models
{
    public class RegistrationEvent
    {
        public int Id { get; set; }
        public int? DeviceEventId { get; set; }
        public int? PersonId { get; set; }
        public string? Name { get; set; }
        public long? Cpf { get; set; }
        public DateTimeOffset EventDateTime { get; set; }
        public long? CardCode { get; set; }
        public string? LicensePlate { get; set; }
        public string? EventPicturePath { get; set; }
        public string? AccessType { get; set; }
        public string? AccessStatusType { get; set; }
        public string? FunctionType { get; set; }
        public int DeviceId { get; set; }
        public int? AccessSectorId { get; set; }
        public int? UtcOffset { get; set; }
        /// <summary>
        /// Written as offset-free text by SynchronizationDateTimeHandler, or as DBNull when null.
        /// </summary>
        public DateTime? SynchronizationDateTime { get; set; }
        /// <summary>
        /// Persisted as its integer value by EventSynchronizationStatusHandler.
        /// </summary>
        public EventSynchronizationStatus SynchronizationStatus { get; set; }
        public string? ErrorDescription { get; set; }
    }
}
