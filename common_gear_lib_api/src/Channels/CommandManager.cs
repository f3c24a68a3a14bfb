using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Services.Command;
using security_gear_lib_api.src.Logging;
using security_gear_lib_api.src.Enumerators;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Threading.Channels;
using common_gear_lib_api.src.Enumerators;
using common_gear_lib_api.src.Config;

namespace common_gear_lib_api.src.Channels;

/// <summary>
/// Orquestra a coleta, buffering e enfileiramento de comandos.
/// 
/// Pipeline:
/// 1. Coleta comandos da fonte → Buffer dedicado → Canal global
/// 2. Canal distribui comandos → Consumer valida/executa → Libera buffer
/// </summary>
public class CommandManager
{
    private readonly ICommandService _commandService;
    private const string ClassName = nameof(CommandManager);
    /// <summary>
    /// Captured once when the type initializes, so a later UpdateSettings does not reach this
    /// field.
    /// </summary>
    private static AppConfig AppConfig = AppConfig.Instance;

    // -> CANAL PRINCIPAL: Fila única para TODOS os dispositivos
    private readonly Channel<(int deviceId, List<Command> commands)> CommandChannel;

    // -> BUFFER POR DEVICE: Rastreia comandos já enfileirados para evitar duplicatas
    // -> Estrutura: deviceId -> { commandId -> Command }
    private readonly ConcurrentDictionary<int, ConcurrentDictionary<long, Command>> CommandBuffers;

    // -> Sinaliza a parada das rotinas de coleta e distribuição de comandos
    private readonly CancellationTokenSource CancellationTokenSource;
    
    #region CommandService

    public CommandManager(ICommandService commandService)
    {
        _commandService = commandService;
        // Unbounded, so TryWrite never fails for lack of room; backlog is held down only by the
        // per-device buffer.
        CommandChannel = Channel.CreateUnbounded<(int deviceId, List<Command> commands)>();
        CommandBuffers = new ConcurrentDictionary<int, ConcurrentDictionary<long, Command>>();
        CancellationTokenSource = new CancellationTokenSource();
    }

    #endregion
    
    #region Event

    public event Func<int, List<Command>, Task>? OnNewCommandAvailable;

    #endregion

    #region Technology

    /// <summary>
    /// Inicia o pipeline de coleta e distribuição de comandos para todos os devices.
    /// 
    /// Lança duas tarefas independentes:
    /// 1. PollAllCommandsAsync: Para cada device, coleta comandos periodicamente, bufferiza e enfileira
    /// 2. DispatchCommandsAsync: Lê canal e dispara eventos OnNewCommandAvailable para serem processados
    /// 
    /// Ambos rodam até CancellationTokenSource ser acionado.
    /// </summary>
    public void Start(IEnumerable<DeviceCommon> devices)
    {
        // Only null is rejected; an empty list starts the dispatcher with no pollers.
        if (devices == null)
            throw new Exception("A lista de dispositivos é inválida para gerenciamento de comandos!");

        // -> TAREFA 1: Para cada device, rodo a coleta de comandos
        foreach (var device in devices)
            Task.Run(() => PollAllCommandsAsync(device, CancellationTokenSource.Token));

        // -> TAREFA 2: Leitura do canal e disparar eventos para consumidores
        Task.Run(() => DispatchCommandsAsync(CancellationTokenSource.Token));
    }

    /// <summary>
    /// Solicita a parada do pipeline de comandos.
    /// 
    /// Comandos já enfileirados continuam em processamento, mas novas coletas param.
    /// </summary>
    public void Stop()
    {
        // Cancels pollers and the dispatcher together; already dispatched handlers still run.
        CancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Loop de coleta de comandos de um device específico.
    /// 
    /// Periodicamente:
    /// 1. Consulta serviço de comandos para novos comandos do device
    /// 2. Para cada comando:
    ///    - Se já em buffer: Pula (já está na fila)
    ///    - Caso contrário: Adiciona ao buffer e envia ao canal
    /// 3. Aguarda delay antes de próxima coleta
    /// </summary>
    private async Task PollAllCommandsAsync(DeviceCommon device, CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // A device that is not Online is checked again after 30 seconds without calling
                // the server.
                if (device.ConnectionStatus != ConnectionDeviceStatus.Online)
                {
                    await Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);
                    continue;
                }

                // At most 30 processing plus 30 pending commands are taken per poll, 60 in all.
                var commands = new List<Command>();
                
                // -> Obtem comandos com status processando
                var processingCommands = await _commandService.GetDeviceCommandAsync(device.Id, (int)CommandStatus.Processing);
                
                if (processingCommands.Count > 0)
                    commands.AddRange(processingCommands.Take(30));

                // -> Obtem comandos com status pendente
                var pendingCommands = await _commandService.GetDeviceCommandAsync(device.Id, (int)CommandStatus.Pending);
                
                if (pendingCommands.Count > 0)
                    commands.AddRange(pendingCommands.Take(30));

                // Processing commands go first; within each group the listed types come first in
                // the order written. A pending remote face capture still runs after any processing
                // command.
                var orderedCommands = commands
                                    .OrderBy(command => command.Status == CommandStatus.Processing ? 0 : 1)
                                    .ThenBy(command => command.DeviceCommandType == ((int)DeviceCommandType.CaptureFaceRemotely) ? 0 : 1)
                                    .ThenBy(command => command.DeviceCommandType == 133 ? 0 : 1)
                                    .ThenBy(command => command.DeviceCommandType == ((int)DeviceCommandType.CaptureFingerprintRemotely) ? 0 : 1)
                                    .ThenBy(command => command.DeviceCommandType == 134 ? 0 : 1)
                                    .ThenBy(command => command.DeviceCommandType == ((int)DeviceCommandType.SynchronizePerson) ? 0 : 1)
                                    .ThenBy(command => command.DeviceCommandType == 108 ? 0 : 1)
                                    .ThenBy(command => command.Status == CommandStatus.Pending ? 0 : 1);

                // Materialized once so the ordering runs a single time before buffering.
                var commandsToProcess = orderedCommands.ToList();
                var finalCommandsToProcess = new List<Command>();

                foreach (var command in commandsToProcess)
                {
                    // -> Verifica buffer específico do device
                    var deviceBuffer = CommandBuffers.GetOrAdd(device.Id, _ => new ConcurrentDictionary<long, Command>());

                    // -> Adiciona comando atomicamente (só adiciona se não existir)
                    deviceBuffer.AddOrUpdate(
                        key: command.Id,
                        addValueFactory: key =>
                        {
                            // -> Buffer vazio ou comando novo - pode processar
                            finalCommandsToProcess.Add(command);
                            // The add branch runs only for a new id. Because this loop is the only
                            // writer for the device, the list gets no duplicates.
                            return command;
                        },
                        updateValueFactory: (key, existing) =>
                        {
                            // -> Já existe no buffer - pula
                            return existing;
                        }
                    );
                }
                
                // Nothing is written when every command was a duplicate, so handlers see no empty
                // batches.
                if(finalCommandsToProcess.Count > 0)
                    CommandChannel.Writer.TryWrite((device.Id, finalCommandsToProcess));

                // Values of 4 or less become 5, e.g. 2 gives 5 seconds and 10 gives 10.
                var delay = (AppConfig.CommandProcessingDelay > 4) ? AppConfig.CommandProcessingDelay : 5; // -> Quanto mais rápido for essa verificação fica pior, pois a cada iteração ele insere o job na fila e quanto mais insere mais lenta a API fica

                await Task.Delay(TimeSpan.FromSeconds(delay), cancellationToken);
            }
            catch (Exception ex)
            {
                // The loop does not wait after an exception, so a server that keeps failing is
                // polled again at once.
                AppLogger.SendLog(ClassName, $"Exceção na rotina de obtenção de comandos da API! {ex}", LogType.ERROR);
            }
        }
    }

    /// <summary>
    /// Lê comandos do canal global e dispara eventos para consumidores externos.
    /// 
    /// Para cada comando recebido do canal:
    /// 1. Dispara evento OnNewCommandAvailable (se há listeners)
    /// 2. Consumer externo valida e executa o comando (zero checks aqui)
    /// 3. Consumer libera buffer chamando ConfirmCommandProcessedAsync/ConfirmCommandFailedAsync
    /// 
    /// Esse método é rápido porque apenas lê e dispara eventos; processamento real é feito pelos assinantes.
    /// </summary>
    private async Task DispatchCommandsAsync(CancellationToken cancellationToken)
    {
        // -> Estratégia eficiente: lê todos os comandos disponíveis sem bloquear
        await foreach (var (deviceId, commands) in CommandChannel.Reader.ReadAllAsync(cancellationToken))
        {
            // Without a subscriber the batch is dropped, yet its ids stay in the buffer and are
            // not polled again.
            if (OnNewCommandAvailable != null)
                // -> Fire and forget mantém o canal fluindo sem blocking
                _ = Task.Run(() => OnNewCommandAvailable(deviceId, commands), cancellationToken);
        }
    }

    /// <summary>
    /// Confirma execução bem-sucedida de um comando e atualiza status na API.
    /// 
    /// Quando um consumer executa um comando com sucesso (ex: envio de BiometricsCommand):
    /// 1. Remove comando do buffer (libera device para próximas validações)
    /// 2. Atualiza status na API para "ProcessedOk"
    /// 
    /// Se o comando não estava no buffer (cenário raro), segue mesmo assim.
    /// Exceções são capturadas e apenas logadas para não interromper fluxo geral.
    /// </summary>
    public async Task ConfirmCommandProcessedAsync(int deviceId, Command command)
    {
        // The id is released from the buffer before the server update, so a failed PUT lets the
        // next poll pick the command up again.
        try
        {
            // -> 1. Remove do buffer (permite nova validação para este device)
            if (CommandBuffers.TryGetValue(deviceId, out var buffer))
                buffer.TryRemove(command.Id, out _); // -> Remove comando pelo ID

            // Cut to 80 characters in all: 77 plus "...". The full text goes to the log first.
            if (command.ErrorDescription?.Length > 80)
            {
                AppLogger.SendLog(ClassName, $"Substring da mensagem de erro: " + command.ErrorDescription, LogType.WARNING);
                command.ErrorDescription = command.ErrorDescription[..77] + "...";
            }

            // Cut to 500 characters in all: 497 plus "...".
            if (command.ReturnDescription?.Length > 500)
            {
                AppLogger.SendLog(ClassName, $"Substring da mensagem de retorno: " + command.ReturnDescription, LogType.WARNING);
                command.ReturnDescription = command.ReturnDescription[..497] + "...";
            }

            // "s" gives the sortable local time, e.g. 2024-01-31T14:05:09, with no zone.
            command.StatusDate = DateTime.Now.ToString("s");
            // Set to Processed just above, so the check that follows always passes and the PUT
            // always runs.
            command.Status = CommandStatus.Processed;

            if (command.Status != CommandStatus.Pending && command.Status != CommandStatus.Processing)
                await _commandService.PutDeviceCommandAsync(command); // -> 2. Atualiza status para "ProcessedOk" (status = 3)
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao atualizar o comando para status de \"Processado Ok\", id comando: {command?.Id}. {ex}", LogType.ERROR, deviceId);
        }
    }

    /// <summary>
    /// Confirma falha na execução de um comando e atualiza status com informação de erro.
    /// 
    /// Quando um consumer tenta executar um comando mas falha (ex: timeout, device offline):
    /// 1. Remove comando do buffer (libera device para próximas validações)
    /// 2. Atualiza status na API para "CompletedError" com motivo da falha
    /// 
    /// Permite rastreabilidade do motivo exato da falha para retentativas ou investigação.
    /// </summary>
    public async Task ConfirmCommandFailedAsync(int deviceId, Command command)
    {
        // The id is released before the server update, so a failed PUT lets the command be fetched
        // again.
        try
        {
            // -> 1. Remove do buffer (libera device para próxima tentativa)
            if (CommandBuffers.TryGetValue(deviceId, out var buffer))
                buffer.TryRemove(command.Id, out _); // -> Remove comando pelo ID

            // Same 80 and 500 limits as in the success path.
            if (command.ErrorDescription?.Length > 80)
            {
                AppLogger.SendLog(ClassName, $"Substring da mensagem de erro: " + command.ErrorDescription, LogType.WARNING);
                command.ErrorDescription = command.ErrorDescription[..77] + "...";
            }

            if (command.ReturnDescription?.Length > 500)
            {
                AppLogger.SendLog(ClassName, $"Substring da mensagem de retorno: " + command.ReturnDescription, LogType.WARNING);
                command.ReturnDescription = command.ReturnDescription[..497] + "...";
            }

            // Local time in sortable form, no zone.
            command.StatusDate = DateTime.Now.ToString("s");

            // -> Se o comando ainda está pendente ou em processamento, marca como concluído com erro
            if (command.Status == CommandStatus.Pending || command.Status == CommandStatus.Processing)
                command.Status = CommandStatus.CompletedError;

            // -> 2. Atualiza status para "CompletedError" (status = 9) com motivo da falha
            if (command.Status != CommandStatus.Pending && command.Status != CommandStatus.Processing)
                await _commandService.PutDeviceCommandAsync(command);
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao atualizar o comando para status \"Concluído com Erro\", id comando: {command?.Id}. {ex}", LogType.ERROR, deviceId);
        }
    }

    /// <summary>
    /// Remove comando do buffer e sinaliza que está pronto para novas validações.
    /// 
    /// Deve sempre ser chamado ao meio de operações que interrompem a execução normal do fluxo de comandos,
    /// em seguida deve-se fazer a verificação para ver se o comando foi realmente executado: Sucesso || Erro
    /// </summary>
    public void UnbindCommandDeviceOffline(int deviceId, Command command)
    {
        // -> 1. Remove do buffer (libera device para próximas validações)
        if (CommandBuffers.TryGetValue(deviceId, out var buffer))
            buffer.TryRemove(command.Id, out _); // -> Remove comando pelo ID
    }

    #endregion
}
