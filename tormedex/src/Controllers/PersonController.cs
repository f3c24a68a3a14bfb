using tormedex.src.Config;
using tormedex.src.DTO;
using tormedex.src.Enumerators;
using tormedex.src.Mappings.Generics;
using static tormedex.src.Mappings.Generics.UserData;
using tormedex.src.Mappings.Requests.User;
using static tormedex.src.Mappings.Requests.User.PersonRequest;
using tormedex.src.Mappings.Responses;
using tormedex.src.Services.Person;
using common_gear_lib_api.src.Controllers;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Models;
using common_gear_lib_api.src.Templates;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;
using People = common_gear_lib_api.src.Models.People;

namespace tormedex.src.Controllers;

/// <summary>
/// Syncs people with one device at a time. A failure for one person is recorded and the loop moves
/// on, so one bad record does not stop the batch.
/// </summary>
public class PersonController(IPersonService personService, CardController cardController, PeopleController peopleController)
{
   private readonly IPersonService _personService = personService;
   private readonly CardController _cardController = cardController;
   private readonly PeopleController _peopleController = peopleController;

   private static readonly AppConfig ThisConfig = AppConfig.Instance;
   private const string ClassName = nameof(PersonController);

   /// <summary>
   /// Synchronizes the provided list of people with the specified device by adding or updating their information.
   /// Handles any errors during synchronization and aggregates them into an error response.
   /// </summary>
   /// <param name="device">The device used for synchronizing the list of people.</param>
   /// <param name="listPeople">The list of people to synchronize with the device.</param>
   /// <returns>Returns an instance of ErrorCommand containing the details of successful or failed synchronization operations.</returns>
   public async Task<ErrorCommand> SynchronizePerson(Device device, List<PersonData> listPeople)
   {
      // Holds one entry per failed person. Its count becomes TotalErrorRecords in the result.
      var errors = new List<ErrorCommandItem>();

      foreach (var person in listPeople)
      {
         try
         {
            // These defaults are used when the device gives no response. If the device answers
            // with an error, they are replaced by its own status and error text.
            var errorMessageCode = "Falha no processo";
            var errorMessage = "Resposta do equipamento é inválida ou nula!";

            try
            {
               // Adiciona as pessoas que vieram na API ao banco de dados da gear
               try
               {
                  // Saving to the local database is best effort. A failure is only logged, and the
                  // device sync for this person still runs.
                  await _peopleController.SavePeopleDatabase(new People()
                  {
                     PersonId = person.PersonId,
                     EmployeeId = person.EmployeeId,
                     Name = person.Name,
                     Cpf = person.Cpf
                  });
               }
               catch (Exception ex)
               {
                  AppLogger.SendLog(ClassName, $"Não foi possível salvar os dados da pessoa {person.PersonId} no banco de dados da aplição! {ex}", LogType.ERROR, 0);
               }


               var newPerson = NormalizePersonData(person, device);
               // Tells the service whether to update a record the device already holds or to add a
               // new one.
               newPerson.IsExistingPerson = person.ExistsOnDevice;
               var responseJson = await _personService.SynchronizePeopleAsync(device, newPerson);
               if (responseJson != null)
               {
                  var msgPersonResult = $"Pessoa: {person.PersonId}|Status: {responseJson.Status}|Message: {responseJson.StatusMessage}";
                  AppLogger.SendLog(ClassName,$"Retorno do equipamento, ao enviar o cadastro da pessoa! {msgPersonResult}", LogType.DEBUG, device.Id);
            
                  // Success needs both Status 1 and SubStatusMessage "ok", compared without case.
                  // Anything else is treated as a rejection by the device.
                  if (responseJson.Status == (int)RequestStatus.OK && responseJson.SubStatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase))
                  {
                     AppLogger.SendLog(ClassName,$"O cadastro da pessoa {person.PersonId} {(person.ExistsOnDevice ? "foi atualizado com sucesso no dispositivo" : "foi adicionado com sucesso no dispositivo")}", LogType.INFORMATION, device.Id);

                     // Execute o envio de crachás separadamente para aproveitar ao máximo os recursos da ISAPI
                     var cardList = new Dictionary<string, Dictionary<string, CardType>>
                     {
                        { person.PersonId.ToString(), newPerson.CardList }
                     };
               
                     // Cards are sent only after the device has accepted the person. They are
                     // keyed by the person id as a string and use the numbers already formatted by
                     // NormalizePersonData.
                     var cardResponse = await _cardController.AddCardsAsync(device, cardList);
                     if (cardResponse == null ||
                         !cardResponse.StatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase))
                     {
                        errors.Add(new ErrorCommandItem
                        {
                           PersonId = person.PersonId,
                           ErrorMessageCode = cardResponse?.StatusMessage ?? "Exceção ao adicionar o(s) crachá(s)",
                           ExceptionMessage = cardResponse?.ErrorMessage ?? "O dispositivo rejeitou o(s) crachá(s)!"
                        });
                     }

                     // Skips the generic error below. If the cards failed, that error has already
                     // been recorded for this person.
                     continue;
                  }
            
                  AppLogger.SendLog(ClassName, $"Ocorreu um erro ao enviar o cadastro da pessoa {person.PersonId} para o dispositivo! {msgPersonResult}", LogType.ERROR, device.Id);
                  errorMessageCode = responseJson.StatusMessage;
                  errorMessage = responseJson.ErrorMessage;
               }

               // Reached in two cases: the device returned null, or it answered with an error
               // status.
               AppLogger.SendLog(ClassName, $"Ocorreu um erro genérico ao enviar o cadastro da pessoa {person.PersonId} para o dispositivo! {errorMessage}", LogType.ERROR, device.Id);
               errors.Add(new ErrorCommandItem
               {
                  PersonId = person.PersonId,
                  ErrorMessageCode = errorMessageCode,
                  ExceptionMessage = errorMessage
               });
            }
            catch (Exception ex)
            {
               // Uses errorMessageCode as it stood when the exception was thrown. That is the
               // default text unless a device error had already replaced it.
               var exceptionMessage = $"Exceção no processo de sincronização de cadastros de pessoas: {ex.Message}";
               errors.Add(new ErrorCommandItem
               {
                  PersonId = person.PersonId,
                  ErrorMessageCode = errorMessageCode, 
                  ExceptionMessage = exceptionMessage
               });
               AppLogger.SendLog(ClassName, exceptionMessage, LogType.FATAL, device.Id);
            }
         }
         catch (Exception e)
         {
            // Exceptions caught here are only logged. The person is not added to errors, so
            // TotalErrorRecords does not count them.
            AppLogger.SendLog(ClassName, $"Exceção ao sincronizar o cadastro da pessoa {person.PersonId} no dispositivo! {e}", LogType.FATAL, 0);
         }
      }
      
      // TotalOriginalRecords counts every input person, including those that succeeded.
      return new ErrorCommand() { TotalOriginalRecords = listPeople.Count, TotalErrorRecords = errors.Count, Errors = errors };
   }

    /// <summary>
    /// Retrieves a list of person records from the device. Optionally, a specific person's data
    /// can be queried by passing their unique identifier.
    /// </summary>
    /// <param name="device">The device instance from which the person data will be retrieved.</param>
    /// <param name="personId">The unique identifier of the person whose data is to be retrieved. Can be null to retrieve all records.</param>
    /// <returns>A list of person detail records. Returns an empty list if no data exists or is invalid.</returns>
    /// <exception cref="Exception">Thrown when the response from the device is invalid.</exception>
    public async Task<List<GetPersonDetail>> GetPerson(Device device, string? personId = null)
   {
      // A null filter makes the paginator return every person on the device. An empty or null
      // personId gives this unfiltered search.
      List<PersonIdItem>? personRequest = null;
      if (!string.IsNullOrEmpty(personId))
      {
         personRequest = new List<PersonIdItem>(1) { new PersonIdItem { PersonId = personId } };
      }
      
      // Retorna a lista de todas as pessoas registradas. 
      return await GetPersonsPaginator(device, personRequest) ?? throw new Exception("Resposta inválida da ISAPI referente à busca de cadastro de pessoas.");
   }

    /// <summary>
    /// Removes specified people from the device and logs any errors encountered during the process.
    /// </summary>
    /// <param name="device">The device from which the people will be removed.</param>
    /// <param name="listIdPeople">The list of people identifiers to remove from the device.</param>
    /// <returns>Returns an instance of ErrorCommand containing information about the failed removals.</returns>
    public async Task<ErrorCommand> DeletePeople(Device device, List<string> listIdPeople)
   {
      var errors = new List<ErrorCommandItem>();
      // Os campos vazios indicam que serão excluídos todos os informações da pessoa, incluindo: Face, Senha, Crachá, etc.
      var request = new RemovePersonRequest { RemovePersonInfo = new RemovePersonRequest.RemovePerson { PersonIdList = [] } };
      
      foreach (var personId in listIdPeople)
      {
         // A record entered on the device menu may carry a non-numeric id; it is still deleted,
         // and any error for it is reported under id 0.
         int.TryParse(personId, out var personIdInt);
         try
         {
            request.RemovePersonInfo.PersonIdList = [new PersonIdItem { PersonId = personId }];
            var responseJson = await _personService.DeletePeopleAsync(device, request);
            var msgPersonResult = $"{responseJson.Status} - {responseJson.StatusMessage}.";
            Console.WriteLine($"Retorno do equipamento, ao enviar o cadastro da pessoa {msgPersonResult}");
            
            // Here either Status 1 or SubStatusMessage "ok" counts as success. This is looser than
            // the check in SynchronizePerson, which needs both.
            if (responseJson.Status == (int)RequestStatus.OK || responseJson.SubStatusMessage.ToLower().Equals("ok"))
            {
               continue;
            }

            errors.Add(new ErrorCommandItem
            {
               PersonId = personIdInt,
               ErrorMessageCode = responseJson.StatusMessage
            });
         }
         catch (Exception e)
         {
            errors.Add(new ErrorCommandItem
            {
               PersonId = personIdInt,
               ErrorMessageCode = $"Exceção no processo de sincronização de cadastros de pessoas: {e.Message}"
            });
            Console.WriteLine(e.Message);
         }

      }
      
      // Totals cover every id given. Ids that succeeded are simply absent from Errors.
      return new ErrorCommand() { TotalOriginalRecords = listIdPeople.Count, TotalErrorRecords = errors.Count, Errors = errors };
   }

   /// <summary>
   /// Normalizes the person data to conform to the device's API contract.
   /// </summary>
   /// <param name="person">The raw person data to normalize.</param>
   /// <param name="device">The target device.</param>
   /// <returns>A device-compliant AddPersonRequest.</returns>
   private static AddPersonRequest NormalizePersonData(PersonData person, Device device)
   {
      // -------------- Cadastro do crachá que será enviado para a ISAPI --------------
      Dictionary<string, CardType> cardList = new Dictionary<string, CardType>();
      if (person.CardList != null)
      {
         foreach (var (cardNumber, cardInfo) in person.CardList)
         {
            // Aplica o padding com base na flag de configuração
            var formattedCardNumber = cardNumber.ToString();
            // With UseAllDigitsMifare, card numbers are left-padded with zeros to 10 digits, so
            // 12345 becomes 0000012345. Numbers that already have 10 or more digits are left
            // unchanged.
            if(ThisConfig.UseAllDigitsMifare)
               formattedCardNumber = formattedCardNumber.PadLeft(10, '0');
            
            // Atualiza a lista de crachás com o número formatado
            CardType cardType = cardInfo.Type == "P" ? CardType.patrolCard : CardType.normalCard;
            // Assigning by index means two source cards that format to the same number end up as
            // one entry, and the last type wins.
            cardList[formattedCardNumber] = cardType;
         }
      }
      // --------------------------------------------------------------------------------

      return new AddPersonRequest
      {
         CardList = cardList,
         GetPerson = new GetPersonDetail
         {
            PersonId = person.PersonId.ToString(),
            Name = person.Name,
            UserType = person.IsAdmin && !string.IsNullOrEmpty(device.Capabilities?.UserTypeCapability) && device.Capabilities.UserTypeCapability.Contains("auxiliary")
               ? "auxiliaryManager"
               : "normal",
            Password = !ThisConfig.UsePersonIdPassword ? "" : person.PersonId.ToString(),
            Door = "1",
            DurationSettings = new DurationSettings
            {
               Activated = true,
               BeginTime = person.BeginTime.ToString("s"),
               EndTime = person.EndTime.ToString("s")
            },
            GroupSettings = new List<GroupSettings>(1)
            {
               // Há casos aos quais o dispositivo exige definir para quais conjuntos a pessoa pertence.
               // Por exemplo: Residenciais que possui vários blocos e cada um pode possuir uma determinada quantidade inferior de portas
               new GroupSettings
               {
                  // Every person is placed on door 1 in group 1, whatever the device's layout.
                  DoorId = 1,
                  GroupId = "1"
               }
            },
            // Se o equipamento possuir leitor de CPF e informar um CPF, para ele considerar
            // é preciso enviar segmentado nesse formato.
            PersonExtendData = person.Cpf > 0 ? new List<PersonExtendData>(1)
            {
               new PersonExtendData
               {
                  // The CPF block is sent only when Cpf is greater than zero. Zero or a negative
                  // value leaves PersonExtendData null.
                  Cpf = person.Cpf.ToString()
               }
            } : null
         }
      };
   }
   
   /// <summary>
   /// Fetches a list of persons from the device in a paginated way.
   /// </summary>
   /// <returns>A list of all user IDs currently on the device.</returns>
   private async Task<List<GetPersonDetail>?> GetPersonsPaginator(Device device, List<PersonIdItem>? person = null)
   {
      // Offset of the next page. It moves forward by the number of records the device actually
      // returned.
      int paginationIndex = 0;
      int searchId = 1;
      // Starts at 1 so the loop runs at least once. After the first page it is replaced by
      // TotalResults. Example: with TotalResults 45 and pages of 20, 20 and 5, the index goes 20,
      // 40, 45 and the loop ends.
      int counter = 1;
      var personList = new List<GetPersonDetail>();
      
      while (paginationIndex < counter)
      {
         GetPersonRequest personData = new GetPersonRequest
         {
            GetPerson = new GetPersonRequest.GetPersonDetail
            {
               SearchId = searchId.ToString(),
               PaginationIndex = paginationIndex,
               MaxItemsBySearch = 20
            }
         };

         if (person != null && person.Count > 0)
         {
            personData.GetPerson.PersonIdList = person;
         }

         try
         {
            var response = await _personService.GetPeopleAsync(device, personData);
            var personResponse = response?.GetPerson;
            // A page with zero results ends the paging. Without this, the loop would never end if
            // TotalResults stayed above what the device returns.
            if (personResponse != null && response != null && response.GetPerson.AmountResults > 0)
            {
               counter = response.GetPerson.TotalResults;
               paginationIndex += response.GetPerson.AmountResults;
               // Each page request is sent with a new SearchId.
               searchId++;
               personList.AddRange(personResponse.GetListPerson!);
               AppLogger.SendLog(ClassName, $"Total de {counter} pessoas na busca realizada e {paginationIndex} na paginação atual!", LogType.DEBUG, device.Id);

               continue;
            }
            
            AppLogger.SendLog(ClassName, "Não há pessoas ou chegou ao fim da paginação da lista de pessoas do dispositivo!", LogType.DEBUG, device.Id);
         }
         catch (Exception e)
         {
            AppLogger.SendLog(ClassName, $"Exceção ao obter os cadastros das pessoas do dispositivo! {e}", LogType.FATAL, device.Id);
            throw;
         }
         
         // A page with no results ends the loop. Pages already read are kept and returned; a thrown
         // exception is passed on to the caller instead.
         break;
      }
      
      return personList;
   }
}
