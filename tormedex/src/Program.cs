using tormedex.src.StartApp;

/// <summary>
/// Serviço responsável por receber e validar requisições de obtenção de marcações de ponto
///  enviadas pelos dispositivos Hikvision e retorna-las para a aplicação principal de Ponto
/// </summary>
internal class Program {
    /// <summary>
    /// Método principal do sistema
    /// </summary>
    /// <param name="args">Parâmetros iniciais (se existirem) na inicialização do sistema</param>
    private static void Main(string[] args) {
        // Set first, before Initialize builds the host and before any HttpClient is created by the
        // services.
        AppContext.SetSwitch("System.Net.Http.UseSocketsHttpHandler", false);
        // Registered before Initialize, which blocks while the host runs, so Ctrl+C ends the process.
        Console.CancelKeyPress += new ConsoleCancelEventHandler(ExitEvent);

        StartupRoutine startAppService = new StartupRoutine();
        startAppService.Initialize();

        // Reached only after Initialize returns. ReadKey(true) takes keys without echoing them,
        // and the loop never ends on its own, so the process exits through ExitEvent.
        while (true) {
            Console.ReadKey(true);
        }
    }

    /// <summary>
    /// Método executado ao receber o sinal de cancelamento do console (Ctrl+C), encerrando o aplicativo
    /// </summary>
    internal static void ExitEvent(object sender, ConsoleCancelEventArgs e) {
        // Ends the process with code 0 on Ctrl+C.
        Environment.Exit(0);
    }
}
