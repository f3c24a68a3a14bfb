/*
 * Keeps a person's access cards on a device in step with an incoming card list. AddCardsAsync
 * reads the cards the device already holds, both for the person and for the incoming codes,
 * through GetCardsPaginator. It then works out which cards to delete and which to put, sends the
 * deletions as one request through RemoveCardsAsync, and puts each remaining card one at a time
 * through the card service. Only the first entry of each incoming dictionary is used.
 * AddCardsAsync, RemoveCardsAsync and GetCardsPaginator catch exceptions, log them and return an
 * error response, null or a partial result.
 */
using tormedex.src.DTO;
using tormedex.src.Enumerators;
using tormedex.src.Mappings.Requests.Card;
using tormedex.src.Mappings.Responses;
using tormedex.src.Services.Card;
using security_gear_lib_api.src.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace tormedex.src.Controllers
{
    public class CardController
    {
        private ICardService _cardService;
        private const string ClassName = "CardController";
        public CardController(ICardService cardService)
        {
            _cardService = cardService;
        }        

        #region Card Methods
        /// <summary>
        /// Searches the device with a filter holding this one person id and maps each card code
        /// found to the card type stored on the device.
        /// </summary>
        public async Task<Dictionary<string, CardType>> GetCardsByPersonAsync(Device device, string personId)
        {
            var person = new List<CardRequest.PersonIdItem>() { new CardRequest.PersonIdItem() { PersonId = personId } };
            return await GetCardsPaginator(device, person) ?? new Dictionary<string, CardType>();
        }
        /// <summary>
        /// Only the keys of dictionaryCards are used, as a card-code filter; the types in the
        /// result come from the device, not from the incoming values.
        /// </summary>
        public async Task<Dictionary<string, CardType>> GetCardsAsync(Device device, Dictionary<string, CardType> dictionaryCards)
        {
            var cards = dictionaryCards.Keys.Select(card => new CardRequest.CardListItem() { CardCode = card }).ToList();
            // With no card to look up, the search would have no filter and return every card of the terminal.
            if (cards.Count == 0) return new Dictionary<string, CardType>();
            return await GetCardsPaginator(device, null, cards) ?? new Dictionary<string, CardType>();
        }
        /// <summary>
        /// Expects a dictionary keyed by person id, each value mapping card code to card type; only
        /// the first entry is processed. With an empty dictionary that entry has a null value,
        /// GetCardsAsync throws on it, and the outer catch returns an ERROR response.
        /// </summary>
        public async Task<GenericResponseJson> AddCardsAsync(Device device, Dictionary<string, Dictionary<string, CardType>> cardPersonData)
        {
            GenericResponseJson status = null;

            try
            {
                // First Step - Extract incoming data
                var cardList = cardPersonData.FirstOrDefault();
                var personId = cardList.Key;
                var cardsApiList = cardList.Value;

                // Retrieve current Person's card list
                var existingCards = await GetCardsAsync(device, cardsApiList);
                var cardsByPerson = await GetCardsByPersonAsync(device, personId);

                // Compares every card of both dictionaries, whatever their order; when they differ,
                // every card of the person is replaced rather than diffed.
                var cardsChanged = cardsByPerson.Count != 0 && cardsApiList.Count != 0
                    && (cardsApiList.Count != cardsByPerson.Count || cardsApiList.Any(card => !cardsByPerson.TryGetValue(card.Key, out var type) || type != card.Value));

                // Step Two - Remove all cards associated to the person
                List<string> cardsRemove;
                // Example: the person has A and B, the incoming list is A and C, and C is already
                // on the device under another person. Removal is then A, B, C and the add list is
                // A, C.
                if (cardsChanged)
                {
                    cardsRemove = cardsByPerson.Select(card => card.Key).ToList();
                    // Despite its name, cardsToAdd collects incoming codes found on the device
                    // outside this person's list; they join the removal list, and the add list
                    // below puts them back for this person.
                    var cardsToAdd = existingCards.Keys.Where(existingCard => !cardsByPerson.Keys.Any(card => card == existingCard)).ToList();
                    cardsRemove.AddRange(cardsToAdd);
                }
                else
                {
                    // Reached when the person has no cards, the incoming list is empty, or both
                    // match exactly. An empty incoming list removes every card of the person. A
                    // person with no cards has any incoming codes already on the device removed
                    // first, and then all of them are put.
                    cardsRemove = cardsByPerson.Where(card => !cardsApiList.ContainsKey(card.Key) || (cardsApiList.ContainsKey(card.Key) && cardsApiList[card.Key] != card.Value)).Select(card => card.Key).ToList();
                    cardsRemove.AddRange(existingCards.Keys.Where(existingCard => !cardsByPerson.Keys.Any(card => card == existingCard)));
                }

                // Step Three - Add the resulting list detailed list
                var cardsAdd = cardsChanged ? cardsApiList.Select(card => card.Key).ToList() :
                    cardsApiList.Where(card => !cardsByPerson.ContainsKey(card.Key) || cardsByPerson[card.Key] != card.Value).Select(card => card.Key).ToList();

                // Nothing to remove or add means the user's cards are already updated (or the user has none)
                if (cardsRemove.Count == 0 && cardsAdd.Count == 0)
                {
                    // Returns without sending any request to the device.
                    AppLogger.SendLog(ClassName, $"O usuário {personId} já possui os cartões atualizados! Não precisará atualizá-los", security_gear_lib_api.src.Enumerators.LogType.DEBUG, device.Id);
                    return new GenericResponseJson() { StatusMessage = "ok" };
                }

                AppLogger.SendLog(ClassName, $"Pessoa {personId} - " + (cardsRemove.Count > 0 ? $"{cardsRemove.Count} cartão(ões) para remover" : "Nenhum cartão para remover"), security_gear_lib_api.src.Enumerators.LogType.DEBUG, device.Id);
                AppLogger.SendLog(ClassName, $"Pessoa {personId} - " + (cardsAdd.Count > 0 ? $"{cardsAdd.Count} cartão(ões) para adicionar" : "Nenhum cartão para adicionar"), security_gear_lib_api.src.Enumerators.LogType.DEBUG, device.Id);

                // Third Step - Remove all cards associated to the person
                if (cardsRemove.Count > 0)
                {
                    // RemoveCardsAsync reads only the card codes of the first entry; the person id
                    // key is not part of the delete request.
                    var cardListRemove = new Dictionary<string, List<string>>
                    {
                        { personId, cardsRemove }
                    };
                    var responseJson = await RemoveCardsAsync(device, cardListRemove);
                    // A removal counts as successful only when the status is OK and the sub-status
                    // reads "ok" in any letter case.
                    if (responseJson != null && responseJson.Status == (int)RequestStatus.OK && responseJson.SubStatusMessage.Equals("ok", StringComparison.OrdinalIgnoreCase))
                    {
                        AppLogger.SendLog(ClassName, $"Cartões [{string.Join(", ", cardsRemove)}] excluídos com sucesso do dispositivo!", security_gear_lib_api.src.Enumerators.LogType.INFORMATION, device.Id);
                        status = responseJson;
                    }
                    else
                    {
                        AppLogger.SendLog(ClassName, $"Não foi possível remover do dispositivo a lista de cartões da pessoa {personId}. {responseJson?.Status} - {responseJson?.SubStatusMessage}", security_gear_lib_api.src.Enumerators.LogType.WARNING, device.Id);
                        // Returns the failed removal response, which may be null, and puts no
                        // cards at all.
                        return responseJson;
                    }
                }

                // Four Step - Search each card and Put each entry in the list of card user
                var cardErrors = new StringBuilder();
                // Each card is put in its own request. An exception or error on one card is
                // recorded in cardErrors, and the loop goes on with the rest.
                foreach (var cardCode in cardsAdd)
                {
                    try
                    {
                        var cardNormalType = CardType.normalCard;
                        // cardCode was taken from the keys of cardsApiList, so the type sent is
                        // the incoming one.
                        cardsApiList.TryGetValue(cardCode, out cardNormalType);

                        var cardAdd = new AddCardRequest()
                        {
                            PutCard = new AddCardRequest.PutCardDetail()
                            {
                                PersonId = personId,
                                CardCode = cardCode,
                                CardType = cardNormalType.ToString(),
                                ShouldDeleteCard = false
                            }
                        };
                        // Status is overwritten per card; any card's error marks the result as
                        // an error below.
                        status = await _cardService.PutCardAsync(device, cardAdd);

                        if (status != null)
                        {
                            if (!status.SubStatusMessage.ToLower().Equals("ok") || status.Status != (int)RequestStatus.OK)
                            {
                                var errorMessage = $"{cardCode} - {status.SubStatusMessage} - {status.ErrorMessage}";
                                cardErrors.AppendLine(errorMessage);
                                AppLogger.SendLog(ClassName, errorMessage, security_gear_lib_api.src.Enumerators.LogType.WARNING, device.Id);
                            }
                            else
                            {
                                AppLogger.SendLog(ClassName, $"Cartão {cardCode} adicionado com sucesso para a pessoa {personId}", security_gear_lib_api.src.Enumerators.LogType.INFORMATION, device.Id);
                            }
                        }
                        else
                        {
                            cardErrors.AppendLine($"{cardCode} - Resposta da ISAPI nula ou inválida!");
                        }
                    }
                    catch (Exception ex)
                    {
                        AppLogger.SendLog(ClassName, $"Exceção ao adicionar o cartão {cardCode} ao cadastro da pessoa {personId} no equipamento. {ex}", security_gear_lib_api.src.Enumerators.LogType.ERROR, 0);
                        cardErrors.AppendLine($"{cardCode} - {ex.Message}");
                    }
                }
                // Se variável 'cardErrors' tiver qualquer bytes, foi encontrato algum cartão que deu erro na hora do envio
                // É atribuído mensagem de erro a variável que vai ser devolvida na requisição com os erros que aconteceram
                if (cardErrors.Length > 0)
                {
                    // status is still null here when nothing was removed and every put returned
                    // null or threw. The error fields overwrite the last response, and each failed
                    // card takes one line of ErrorMessage.
                    status ??= new GenericResponseJson();
                    status.Status = (int)RequestStatus.ERROR;
                    status.StatusMessage = nameof(RequestStatus.ERROR);
                    status.ErrorMessage = $"Cartões com erros: {cardErrors}";
                    AppLogger.SendLog(ClassName, status.ErrorMessage, security_gear_lib_api.src.Enumerators.LogType.ERROR, device.Id);
                }
            }
            catch (Exception ex)
            {
                // Whatever response status already held is kept and marked ERROR, with the
                // exception text in ErrorMessage.
                var errorMessage = $"Exceção ao tentar remover/adicionar os cartões! {ex}";
                AppLogger.SendLog(ClassName, errorMessage, security_gear_lib_api.src.Enumerators.LogType.ERROR, 0);
                if (status == null)
                    status = new GenericResponseJson();
                status.Status = (int)RequestStatus.ERROR;
                status.ErrorMessage = errorMessage;
            }

            return status;
        }
        /// <summary>
        /// Sends one delete request listing the card codes of the first entry. It returns null on
        /// exception, including a null list from an empty dictionary, and AddCardsAsync treats null
        /// as a failed removal.
        /// </summary>
        public async Task<GenericResponseJson> RemoveCardsAsync(Device device, Dictionary<string, List<string>> personCardList)
        {
            try
            {
                var firstPerson = personCardList.FirstOrDefault();
                var personId = firstPerson.Key;
                var cardPersonList = firstPerson.Value;

                var cardRemove = new RemoveCardRequest();
                cardRemove.DeleteCard.CardList = cardPersonList.Select(cardCode => new CardRequest.CardListItem() { CardCode = cardCode }).ToList();

                return await _cardService.DeleteCardAsync(device, cardRemove);
            }
            catch (Exception ex)
            {
                AppLogger.SendLog(ClassName, $"Exceção ao remover os cartões! {ex}", security_gear_lib_api.src.Enumerators.LogType.ERROR, device.Id);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Pages through the card search with at most 20 cards per request. The person filter takes
        /// precedence over the card filter; with neither set, the request carries no filter.
        /// Example: 45 matching cards give pages of 20, 20 and 5, paginationIndex reaches 20, 40
        /// and 45, and the loop stops.
        /// </summary>
        private async Task<Dictionary<string, CardType>> GetCardsPaginator(Device device, List<CardRequest.PersonIdItem> person = null, List<CardRequest.CardListItem> cards = null)
        {
            // totalResults starts at 1 so that the first request is always sent; after that it
            // takes the total reported by the device.
            int paginationIndex = 0, searchId = 1, totalResults = 1;
            var cardList = new Dictionary<string, CardType>();

            try
            {
                while (paginationIndex < totalResults)
                {
                    var getCardRequest = new GetCardRequest();
                    getCardRequest.GetCard.SearchId = searchId.ToString();
                    getCardRequest.GetCard.PaginationIndex = paginationIndex;
                    getCardRequest.GetCard.MaxItemsBySearch = 20;
                    if( person != null && person.Count > 0 )
                    {
                        getCardRequest.GetCard.PersonIdList = person;
                    }
                    else if (cards != null && cards.Count > 0) 
                    {
                        getCardRequest.GetCard.CardList = cards;
                    }                    
                    var cardResult = (await _cardService.GetCardAsync(device, getCardRequest)).ResultSearch;

                    if (cardResult != null && cardResult.AmountResults > 0)
                    {
                        totalResults = cardResult.TotalResults;
                        // The index advances by the number of cards actually returned, so a short
                        // page still moves on correctly.
                        paginationIndex += cardResult.AmountResults;
                        searchId++;

                        foreach (var cardDetails in cardResult.CardDetails)
                        {
                            cardList.Add(cardDetails.CardCode, cardDetails.CardType);
                        }

                        AppLogger.SendLog(ClassName, $"Total de {totalResults} cartões para essa consulta e {paginationIndex} nessa paginação", security_gear_lib_api.src.Enumerators.LogType.DEBUG, device.Id);
                    }
                    else
                    {
                        AppLogger.SendLog(ClassName, $"Não há cartões no equipamento de acordo com a busca configurada!", security_gear_lib_api.src.Enumerators.LogType.DEBUG, device.Id);
                        // An empty or null result page ends the loop, even when fewer cards than
                        // the reported total have arrived.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A null service response, or a card code repeated across pages (which makes
                // Dictionary.Add throw), ends up here; the cards collected so far are still
                // returned.
                AppLogger.SendLog(ClassName, $"Exceção ao obter os cartões cadastrados no dispositivo! {ex}", security_gear_lib_api.src.Enumerators.LogType.ERROR, device.Id);
            }

            return cardList;
        }
    }
}
