/*
 * Sets up Dapper to read and write RegistrationEvent rows. A global type map pairs each column
 * with the property whose translated name matches it. Global type handlers convert the sync-status
 * enum to an integer and the two timestamp types to and from text. All of this is static SqlMapper
 * state, so Configure must run before any query on this type.
 */
using common_gear_lib_api.src.Enumerators;
using Dapper;
using System.Data;

namespace common_gear_lib_api.src.Models
{
    public class RegistrationEventDapperMappings
    {
        public static void Configure()
        {
            // For each result column, Dapper looks for the property whose GetColumnName result
            // equals the column name exactly; for example, column hora_evento finds EventDateTime.
            SqlMapper.SetTypeMap(
                typeof(RegistrationEvent),
                new CustomPropertyTypeMap(
                    typeof(RegistrationEvent),
                    (type, columnName) =>
                        type.GetProperties().FirstOrDefault(prop =>
                            GetColumnName(prop.Name) == columnName)));

            // Handlers are keyed by property type, so they also apply to any other mapped type
            // with properties of these types.
            SqlMapper.AddTypeHandler(new EventSynchronizationStatusHandler());
            SqlMapper.AddTypeHandler(new EventDateTimeHandler());
            SqlMapper.AddTypeHandler(new SynchronizationDateTimeHandler());
        }

        /// <summary>
        /// Unlisted properties fall back to their lowercased name, so a new property named Foo
        /// would map to column foo.
        /// </summary>
        private static string GetColumnName(string propertyName) => propertyName switch
        {
            nameof(RegistrationEvent.Id) => "cod_evento",
            nameof(RegistrationEvent.DeviceEventId) => "cod_evento_equipamento",
            nameof(RegistrationEvent.PersonId) => "cod_pessoa",
            nameof(RegistrationEvent.Name) => "nome_pessoa",
            nameof(RegistrationEvent.Cpf) => "cpf",
            nameof(RegistrationEvent.EventDateTime) => "hora_evento",
            nameof(RegistrationEvent.CardCode) => "cod_cartao",
            nameof(RegistrationEvent.LicensePlate) => "placa",
            nameof(RegistrationEvent.EventPicturePath) => "foto",
            nameof(RegistrationEvent.AccessType) => "tipo_acesso",
            nameof(RegistrationEvent.AccessStatusType) => "status_acesso",
            nameof(RegistrationEvent.FunctionType) => "tipo_funcao",
            nameof(RegistrationEvent.DeviceId) => "cod_relogio",
            nameof(RegistrationEvent.AccessSectorId) => "cod_setor_acesso",
            nameof(RegistrationEvent.UtcOffset) => "fuso_horario",
            nameof(RegistrationEvent.SynchronizationDateTime) => "hora_sincronizacao",
            nameof(RegistrationEvent.SynchronizationStatus) => "status_sincronizacao",
            nameof(RegistrationEvent.ErrorDescription) => "descr_erro",
            _ => propertyName.ToLower(),
        };

        public class EventSynchronizationStatusHandler : SqlMapper.TypeHandler<EventSynchronizationStatus>
        {
            public override EventSynchronizationStatus Parse(object value)
            {
                // Enum.ToObject accepts any integral value, so a stored number that matches no
                // member still yields an enum value.
                return (EventSynchronizationStatus)Enum.ToObject(typeof(EventSynchronizationStatus), value);
            }

            public override void SetValue(IDbDataParameter parameter, EventSynchronizationStatus value)
            {
                parameter.Value = (int)value;
            }
        }

        public class EventDateTimeHandler : SqlMapper.TypeHandler<DateTimeOffset?>
        {
            public override DateTimeOffset? Parse(object value)
            {
                // Null, empty or whitespace text reads as null. Any other text goes through
                // DateTimeOffset.Parse, which throws on text it cannot parse.
                return !string.IsNullOrWhiteSpace(value?.ToString())
                    ? DateTimeOffset.Parse(value.ToString()!)
                    : null;
            }

            public override void SetValue(IDbDataParameter parameter, DateTimeOffset? value)
            {
                // The offset is kept in the text, with zzz rendering it as signed hours and
                // minutes such as -03:00, so Parse above can restore the same instant.
                if (value == null) parameter.Value = DBNull.Value;
                else parameter.Value = value.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
            }
        }

        public class SynchronizationDateTimeHandler : SqlMapper.TypeHandler<DateTime?>
        {
            public override DateTime? Parse(object value)
            {
                return !string.IsNullOrWhiteSpace(value?.ToString())
                    ? DateTime.Parse(value.ToString()!)
                    : null;
            }

            public override void SetValue(IDbDataParameter parameter, DateTime? value)
            {
                // No offset or Kind is written, so reading the value back through DateTime.Parse
                // yields a DateTime with unspecified Kind.
                if (value == null) parameter.Value = DBNull.Value;
                else parameter.Value = value.Value.ToString("yyyy-MM-ddTHH:mm:ss");
            }
        }
    }
}
