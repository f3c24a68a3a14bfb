/*
 * Polls the employee service for each device's processing and pending employee loads, and keeps a
 * per-device buffer keyed by sequence so a load is only handed out once. New batches go through an
 * unbounded channel to a single dispatcher, which raises OnNewLoadAvailable on a thread-pool task.
 * Start launches the pollers and the dispatcher, and Stop cancels them through one shared token. A
 * consumer must then call ConfirmEmployeeLoadProcessedAsync, ConfirmEmployeeLoadFailedAsync or
 * UnbindLoadDeviceOffline for each load. Until one of these releases the sequence, later polls
 * skip it.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Threading.Channels;
using common_gear_lib_api.src.DTO;
using common_gear_lib_api.src.Enumerators;
using britero.src.DTO;
using britero.src.Enumerators;
using britero.src.Services.Employee;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace britero.src.Channels;

public class EmployeeLoadManager
{
    private const string ClassName = nameof(EmployeeLoadManager);
    
    /// <summary>
    /// A static singleton, read on every poll cycle to get the delay between polls.
    /// </summary>
    private static common_gear_lib_api.src.Config.AppConfig AppConfig = common_gear_lib_api.src.Config.AppConfig.Instance;
    private readonly Channel<(int DeviceId, List<EmployeeLoad> Commands)> EmployeeLoadChannel;
    /// <summary>
    /// The outer key is the device id and the inner key is the load's Sequence. An entry means the
    /// load has been dispatched and not yet released.
    /// </summary>
    private readonly ConcurrentDictionary<int, ConcurrentDictionary<long, EmployeeLoad>> EmployeeLoadBuffers;
    private readonly CancellationTokenSource CancellationToken;
    private readonly IEmployeeService EmployeeService;
    public EmployeeLoadManager(IEmployeeService employeeService)
    {
        EmployeeService = employeeService;
        EmployeeLoadChannel = Channel.CreateUnbounded<(int DeviceId, List<EmployeeLoad> Commands)>();
        EmployeeLoadBuffers = new ConcurrentDictionary<int, ConcurrentDictionary<long, EmployeeLoad>>();
        CancellationToken = new CancellationTokenSource();
    }
    
    /// <summary>
    /// Each handler call is started with Task.Run and the returned task is not awaited, so batches
    /// for different devices can be handled at the same time.
    /// </summary>
    public event Func<int, List<EmployeeLoad>, Task>? OnNewLoadAvailable;
    
    public void Start(IEnumerable<DeviceCommon> devices)
    {
        if (devices == null) throw new Exception("A lista de dispositivos é inválida para gerenciamento de cargas de dados de colaboradores!");

        // Each device gets its own fire-and-forget poller. The sequence is enumerated once, so
        // devices added to it afterwards are not polled.
        foreach (var device in devices) 
            Task.Run(() => PollAllEmployeeLoadsAsync(device, CancellationToken.Token));
        
        Task.Run(() => DispatchEmployeeLoadsAsync(CancellationToken.Token));
    }
    
    private async Task PollAllEmployeeLoadsAsync(DeviceCommon device, CancellationToken cancellationToken) {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // The device's status is re-read on every loop. An offline device is rechecked
                // every 30 seconds without querying loads.
                if(device.ConnectionStatus != ConnectionDeviceStatus.Online)
                {
                    await Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);
                    continue;
                }
                
                var employeeLoads = new List<EmployeeLoad>();
                
                var processingLoads = await EmployeeService.GetEmployeeLoadAsync(device.Id, (int)EmployeeLoadStatus.Processing);
            
                // A poll takes at most 30 processing loads and 30 pending loads, so at most 60 in
                // total.
                if(processingLoads.Count > 0) employeeLoads.AddRange(processingLoads.Take(30));
                
                var pendingLoads = await EmployeeService.GetEmployeeLoadAsync(device.Id, (int)EmployeeLoadStatus.Pending);
                if(pendingLoads.Count > 0) employeeLoads.AddRange(pendingLoads.Take(30));
                
                // Processing loads come before pending ones. Within each status, operation "E"
                // comes first, then "I", then the rest. For example, a pending "E" sorts ahead of
                // a pending "I", but after any processing load.
                var orderedLoads = employeeLoads
                    .OrderBy(load => load.Status == EmployeeLoadStatus.Processing ? 0 : 1)
                    .ThenBy(load => load.Operation == "E" ? 0 : 1)
                    .ThenBy(load => load.Operation == "I" ? 0 : 1)
                    .ThenBy(load => load.Status == EmployeeLoadStatus.Pending ? 0 : 1);

                var loadsToProcess = orderedLoads.ToList();
          
                var finalLoadsToProcess = new List<EmployeeLoad>();
                foreach (var load in loadsToProcess)
                {
                    var deviceBuffer = EmployeeLoadBuffers.GetOrAdd(
                        device.Id, 
                        (int _) => new ConcurrentDictionary<long, EmployeeLoad>());
    
                    // The add factory runs only for a sequence that is not already buffered, and
                    // only then is the load added to the batch. For example, if sequence 42 was
                    // dispatched earlier and never released, the update branch keeps the existing
                    // entry and 42 is not sent again.
                    deviceBuffer.AddOrUpdate(
                        load.Sequence, 
                        key => 
                        {
                            finalLoadsToProcess.Add(load);
                            return load;
                        }, 
                        (key, existing) => existing);
                }
           
                if (finalLoadsToProcess.Count > 0)
                    EmployeeLoadChannel.Writer.TryWrite((device.Id, finalLoadsToProcess));
            }
            catch (Exception ex)
            {
                // The error is logged and the loop goes on to the next cycle after the usual
                // delay.
                AppLogger.SendLog(ClassName, $"Exceção na rotina de obtenção de cargas de colaboradores da API! {ex}", LogType.ERROR);
            }

            // The delay is never shorter than 5 seconds: a configured 2 gives 5, and 10 stays 10.
            // This delay is outside the try, so cancellation here ends the poller.
            var delay = Math.Max(AppConfig.CommandProcessingDelay, 5);
            await Task.Delay(TimeSpan.FromSeconds(delay), cancellationToken);
        }
    }
    
    public void Stop() => CancellationToken.Cancel();
    
    private async Task DispatchEmployeeLoadsAsync(CancellationToken cancellationToken) {
        // Cancelling the shared token ends this loop. A single reader takes batches in the order
        // they were written.
        await foreach (var (deviceId, commands) in EmployeeLoadChannel.Reader.ReadAllAsync(cancellationToken))
        {
            // If nothing is subscribed, the batch is read and discarded, but its sequences stay in
            // the buffer.
            if (OnNewLoadAvailable != null) 
                _ = Task.Run(() => OnNewLoadAvailable(deviceId, commands), cancellationToken);
        }
    }

    public async Task ConfirmEmployeeLoadProcessedAsync(int deviceId, EmployeeLoad employee)
    {
        try
        {
            // The sequence is released before the API update. If PutEmployeeLoadAsync then fails,
            // the load can be picked up again on a later poll.
            if (EmployeeLoadBuffers.TryGetValue(deviceId, out var buffer))
                buffer.TryRemove(employee.Sequence, out _);
        
            // Long text is logged in full and then cut to 500 characters. For example, 600
            // characters become the first 497 plus "...".
            if (employee.ReturnDescription?.Length > 500)
            {
                AppLogger.SendLog(ClassName, "Substring da mensagem de retorno: " + employee.ReturnDescription, LogType.WARNING);
                employee.ReturnDescription = employee.ReturnDescription.Substring(0, 497) + "...";
            }

            // The "s" format gives local time as yyyy-MM-ddTHH:mm:ss.
            employee.StatusDate = DateTime.Now.ToString("s");
            employee.Status = EmployeeLoadStatus.Processed;

            await EmployeeService.PutEmployeeLoadAsync(employee);
        }
        catch (Exception ex)
        {
            // Errors are logged against the device and not rethrown, so callers are never told the
            // update failed.
            AppLogger.SendLog(ClassName, $"Exceção ao atualizar a carga de dados do colaborador para status \"Processado Ok\", sequência: {employee?.Sequence}. {ex}", LogType.ERROR, deviceId);
        }
    }
    
    /// <summary>
    /// Follows the same steps as ConfirmEmployeeLoadProcessedAsync, except that the load is marked
    /// Canceled.
    /// </summary>
    public async Task ConfirmEmployeeLoadFailedAsync(int deviceId, EmployeeLoad employee)
    {
        try
        {
            if (EmployeeLoadBuffers.TryGetValue(deviceId, out var buffer))
                buffer.TryRemove(employee.Sequence, out _);
        
            if (employee.ReturnDescription?.Length > 500)
            {
                AppLogger.SendLog(ClassName, "Substring da mensagem de retorno: " + employee.ReturnDescription, LogType.WARNING);
                employee.ReturnDescription = employee.ReturnDescription.Substring(0, 497) + "...";
            }

            employee.StatusDate = DateTime.Now.ToString("s");
            employee.Status = EmployeeLoadStatus.Canceled;

            await EmployeeService.PutEmployeeLoadAsync(employee);
        }
        catch (Exception ex)
        {
            AppLogger.SendLog(ClassName, $"Exceção ao atualizar a carga de dados do colaborador para status \"Cancelado\", sequência: {employee?.Sequence}. {ex}", LogType.ERROR, deviceId);
        }
    }
    
    /// <summary>
    /// Only frees the buffer entry, with no status update, so a later poll of the device once it is
    /// online can dispatch the load again.
    /// </summary>
    public void UnbindLoadDeviceOffline(int deviceId, EmployeeLoad employee)
    {
        if (EmployeeLoadBuffers.TryGetValue(deviceId, out var buffer))
            buffer.TryRemove(employee.Sequence, out _);
    }
    
}
