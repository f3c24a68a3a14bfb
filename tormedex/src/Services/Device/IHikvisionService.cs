using tormedex.src.DTO;
using tormedex.src.Mappings.Generics;
using tormedex.src.Mappings.Requests;
using tormedex.src.Mappings.Requests.ConfigureEventServer;
using tormedex.src.Mappings.Responses;
using System.Threading.Tasks;

namespace tormedex.src.Services.Device;

using Device = tormedex.src.DTO.Device;

/// <summary>
/// Wraps the device's ISAPI routes for login, device info, event-server setup, clock sync,
/// access-control and remote-check settings, and time-attendance configuration. Most write methods
/// return a generic success or failure body. Event-server setup and clock sync return the XML form,
/// while the others use JSON. Week plan ids run from 1 to 32, a limit set by the device. Plan
/// template ids are 1 for the default plan, 2 for administrators, 3 for employees and 4 for a
/// custom plan. Querying people capabilities first helps avoid a StatusCode 5 reply when the device
/// expects expiry dates that a request leaves out.
/// </summary>
public interface IHikvisionService
{
   /// <summary>
   /// Atualização das informações do dispositivo através da ISAPI.
   /// Rota: http://<ip_do_dispositivo>/ISAPI/Security/userCheck
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <returns>Retorna o token de autenticação do dispositivo.</returns>
   Task<LoginResponse> LoginAsync(Device device);

   /// <summary>
   ///  Atualização das informações do dispositivo através da ISAPI.
   /// Rota: http://<ip_do_dispositivo>/ISAPI/System/deviceInfo
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <returns>Retorna as informações do dipositivo, por exemplo:
   /// Modelo, Marca, Versão, Número de identificação entre outros.
   /// </returns>
   Task<DeviceInfoResponse> DeviceInfoAsync(Device device);
   
   /// <summary>
   /// Configura o envio das notificações para o Event Server para
   /// o dispositivo de acordo com o serviço que escolher
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="request">Endereço ip, porta e portocolo para qual o Event Server vai enviar as notificações para o dispositivo de acordo com o serviço</param>
   /// <returns>XML genérico com o sucesso ou falha dos paramêtros enviados para a API</returns>
   Task<GenericResponseXml> ConfigureEventServerAsync(Device device, ConfigureEventServerRequest request);

   /// <summary>
   /// Altera as configurações de controle de acesso do dispositivo.
   /// </summary>
   /// <param name="device">Dispositivo que será alterado as configurações</param>
   /// <param name="request">Configurações atualizadas de acesso</param>
   /// <returns>Retorna o sucesso ou não da alteração</returns>
   Task<GenericResponseJson> PutAccessControlSettingsAsync(Device device, AccessConfiguration request);
   
   /// <summary>
   /// Retorna as configurações separadas de controle de acesso do equipamento.
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <returns>Retorna todas as configurações separadas de cada
   /// periférico de um equipamento no controle de acesso.</returns>
   Task<AccessConfiguration> GetAccessControlSettingsAsync(Device device);

   /// <summary>
   /// Altera as configurações de conferência remota do dispositivo.
   /// </summary>
   /// <param name="device">Dispositivo que será alterado as configurações</param>
   /// <param name="request">Configurações atualizadas de conferência remota</param>
   /// <returns>Retorna o sucesso ou não da alteração</returns>
   Task<GenericResponseJson> PutRemoteCheckSettingsAsync(Device device, RemoteCheckSettings request);

   /// <summary>
   /// Retorna todas as configurações de conferência remota do porteiro.
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <returns>Retorna as configurações de conferência remota</returns>
   Task<RemoteCheckSettings> GetRemoteCheckSettingsAsync(Device device);

   /// <summary>
   /// Sincroniza a data e hora do dispositivo através da ISAPI.
   /// Rota: http(s)://<ip_do_dispositivo>/ISAPI/System/time
   /// </summary>
   /// <param name="device">Dispositivo com as configurações de comunicação</param>
   /// <param name="request">Corpo da requisição que será modificado</param>
   /// <returns>Retorna XML referente ao sucesso ou falha da requisição</returns>
   Task<GenericResponseXml> TimeSyncAsync(Device device, UpdateDateTimeRequest request);

   /// <summary>
   /// Consulta as informações sobre os cadastros das pessoas para verificar por exemplo
   /// se há datas de expiração que os usuários ou os acessos possam expirar.
   /// Isso é útil pois se essas capabilities estiverem ativas e sem a definição de datas,
   /// é possível que o equipamento retorne StatusCode = 5 do tipo Invalid Message Format
   /// </summary>
   /// <param name="device">As capabilities específicas das configurações do dispositivo</param>
   /// <returns>As capabilities se são compatíveis para cadastros com data de expiração</returns>
   Task<GetPeopleCapabilities> GetPeopleCapabilitiesAsync(Device device);
   
   /// <summary>
   /// Retorna as configurações de ponto eletrônico do dispositivo.
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <returns>Retorna as as configurações de ponto eletrônico do dispositivo</returns>
   Task<AttendanceMode> GetAttendanceModeAsync(Device device);

   /// <summary>
   /// Retorna as configurações de ponto eletrônico do dispositivo.
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <param name="requestBody">As configurações do ponto eletrônico, contendo o modo de cálculo de tempo do ponto do dispositivo.</param>
   /// <returns>Retorna as as configurações de ponto eletrônico do dispositivo</returns>
   Task<GenericResponseJson> PutAttendanceModeAsync(Device device, AttendanceMode requestBody);

   /// <summary>
   /// Obtém a configuração de tipos de cálculo. Os planos de cálculo podem ser definidos com planos padrões, ou planos específicos por pessoas separadas por adminstrador e funcionários.
   /// Ou ainda planos personalizados de dias específicos da semana.
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <returns>Retorna a enumeração do tipo de cálculo dos dias de ponto do dispositivo</returns>
   Task<AttendancePlanTemplateList> GetAttendancePlanTemplateAsync(Device device);
   
   /// <summary>
   /// Obtém as configurações de contagem de tempos de ponto e definições de patrões de atribuição de tipos de ponto de acordo com a ISAPI
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <param name="keyCfg">KeyCfg</param>
   /// <returns>Configurações de contagem de tempos de ponto e definições de patrões de atribuição de tipos de ponto</returns>
   Task<AttendanceSettings> GetAttendanceSettingsAsync(Device device, int keyCfg);

   /// <summary>
   /// Cria as configurações de contagem de tempos de ponto e definições de patrões de atribuição de tipos de ponto de acordo com a ISAPI
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <param name="keyCfg">KeyCfg</param>
   /// <param name="requestBody">Corpo da requisição</param>
   /// <returns>Configurações de contagem de tempos de ponto e definições de patrões de atribuição de tipos de ponto</returns>
   Task<GenericResponseJson> PutAttendanceSettingsAsync(Device device, int keyCfg, AttendanceSettings requestBody);

   /// <summary>
   /// Cria os planos de configuração das semanas do ponto do dispositivo de acordo com a ISAPI.
   /// </summary>
   /// <param name="device">Dispositivo que será atualizado as configurações</param>
   /// <param name="planTemplateId">Id da configuração do plano. (1 = Plano padrão, 2 = Plano para administrador, 3 = Plano para funcionários) e 4 plano personalizado.</param>
   /// <param name="requestBody">Configurações</param>
   /// <returns>Retorna o sucesso ou falha da requisição</returns>
   Task<GenericResponseJson> PutAttendancePlanTemplateAsync(Device device, int planTemplateId, AttendancePlanTemplate requestBody);
   
   /// <summary>
   /// Obtém os planos de configuração das semanas do ponto do dispositivo de acordo com a ISAPI.
   /// </summary>
   /// <param name="device">Dispositivo que será obtido as configurações</param>
   /// <param name="weekPlanId">Id da configuração (1 ao 32). Valor máximo de planos de cálculo definido pelo equipamento</param>
   /// <returns>Planos de configuração das semanas do ponto do dispositivo</returns>
   Task<AttendanceWeekPlan> GetAttendanceWeekPlanAsync(Device device, int weekPlanId);
   
   /// <summary>
   /// Atualiza os planos de configuração das semanas do ponto do dispositivo de acordo com a ISAPI.
   /// </summary>
   /// <param name="device">Dispositivo que será atualizado as configurações</param>
   /// <param name="weekPlanId">Id da configuração (1 ao 32). Valor máximo de planos de cálculo definido pelo equipamento</param>
   /// <param name="requestBody">Configurações</param>
   /// <returns>Retorna o sucesso ou falha da requisição</returns>
   Task<GenericResponseJson> PutAttendanceWeekPlanAsync(Device device, int weekPlanId, AttendanceWeekPlan requestBody);
}
