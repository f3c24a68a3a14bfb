/*
 * Builds PersonData from person or employee responses. ConvertToPersonDataList picks the mapping
 * by the list's runtime type. Both mappings key cards by code and start validity two days before
 * now; only the person mapping derives group and end date from its ranges.
 */
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.DTO.Responses;

namespace common_gear_lib_api.src.Helpers;

public static class PersonDataMapper
{
    public static List<PersonData> ConvertToPersonDataList(object data)
    {
        // Matches on the runtime type, so any other object, including null or a list of another
        // element type, yields an empty list rather than an error.
        return data switch
        {
            List<PersonResponse> pList => [.. pList.Select(p => p.ToPersonData())],
            List<EmployeeResponse> eList => [.. eList.Select(e => e.ToPersonData())],
            _ => []
        };
    }

    /// <summary>
    /// Each card code keeps one range: unblocked before blocked, then type "T" before others.
    /// Example: for card 7 with (Blocked "1", Type "T") and (Blocked "0", Type "P"), the second is
    /// kept and Type is "P". Grouping first keeps the dictionary keys unique.
    /// </summary>
    public static PersonData ToPersonData(this PersonResponse person)
    {
        // *** MAPEIA A LISTA DE CARDS E CARDTYPE
        var cardList = person.TimeRanges?
            .GroupBy(l => l.CardCode)
            .Select(g => g.OrderBy(l => l.Blocked != "0").ThenBy(l => l.CardType != "T").First())
            .ToDictionary(l => l.CardCode, l => new PersonData.CardInfo
            {
                Type = l.CardType ?? "Desconhecido",
                IsQrCode = l.QRCode?.Trim().ToUpper() == "S"
            });

        // The first unblocked range, else the first range of any kind; null when TimeRanges is
        // null or empty, which keeps the fallback end date and group 1.
        var activeRange = person.TimeRanges?
            .FirstOrDefault(range =>
                range.Blocked == "0") ?? person.TimeRanges?.FirstOrDefault();

        // Define a data padrão como fallback
        var expirationDate = DateTime.Parse("2037-12-31T23:59:59");

        // Atualiza a data de expiração
        if (activeRange != null)
        {
            // Tenta usar StartDateAbsence no formato "yyyyMMdd"
            if (!string.IsNullOrEmpty(activeRange.StartDateAbsence) &&
                DateTime.TryParseExact(activeRange.StartDateAbsence, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out var startDateAbsence))
            {
                // An absence start takes priority over ExpirationDate; an eight-digit value parses
                // to midnight of that day and becomes EndTime.
                expirationDate = startDateAbsence;
            }
            // Caso contrário, tenta usar ExpirationDate no formato "yyyyMMddHHmm"
            else if (!string.IsNullOrEmpty(activeRange.ExpirationDate) &&
                     DateTime.TryParseExact(activeRange.ExpirationDate, "yyyyMMddHHmm", null, System.Globalization.DateTimeStyles.None, out var expirationDateValue))
            {
                // Reached only when the absence start is empty or does not parse; a value outside
                // the twelve-digit format leaves the fallback.
                expirationDate = expirationDateValue;
            }
        }


        return new PersonData
        {
            PersonId = person.Id,
            Name = person.Name,
            HasFacialBiometry = person.HasFacialBiometry,
            HasFingerprintBiometry = person.HasFingerprintBiometry,
            IsAdmin = person.IsAdmin,
            CardList = cardList,
            BeginTime = DateTime.Now.AddDays(-2),
            EndTime = expirationDate,
            GroupId = activeRange?.GroupId ?? 1
        };
    }

    /// <summary>
    /// Employee cards all become non-QR with Type taken from CardOrigin. With no range data,
    /// EndTime is always the fixed fallback and GroupId stays 0.
    /// </summary>
    public static PersonData ToPersonData(this EmployeeResponse employee)
    {
        // *** MAPEIA A LISTA DE CARDS E CARDTYPE
        var cardList = employee.CardList?.
            ToDictionary(c => c.CardCode, c => new PersonData.CardInfo
            {
                Type = c.CardOrigin!,
                IsQrCode = false
            });

        return new PersonData
        {
            EmployeeId = employee.Id,
            PersonId = employee.PersonId,
            Cpf = employee.Cpf,
            Name = employee.Name,
            HasFacialBiometry = employee.HasFacialBiometry,
            HasFingerprintBiometry = employee.HasFingerprintBiometry,
            IsAdmin = employee.IsAdmin,
            CardList = cardList,
            BeginTime = DateTime.Now.AddDays(-2),
            EndTime = DateTime.Parse("2037-12-31T23:59:59")
        };

    }
}
