/*
 * Obtains the API token and keeps refreshing it. The constructor authenticates synchronously, so
 * construction throws if the first login fails, and then arms a one-shot timer for 29 minutes.
 * Each tick re-authenticates and re-arms the timer, and RenewToken does the same on demand.
 * AuthenticateAsync decrypts the stored password, posts the credentials and stores the returned
 * token in ApiToken.
 */
using Newtonsoft.Json;
using security_gear_lib_api.src.Config;
using security_gear_lib_api.src.Helpers;
using System.Net.Http.Headers;
using System.Text;
using security_gear_lib_api.src.Service.FileEncryption;
using security_gear_lib_api.src.Enumerators;
using security_gear_lib_api.src.Logging;

namespace security_gear_lib_api.src.Services.Authentication;

public class AuthenticationService
{
  private Timer? TokenRefreshTimer;
  private readonly HttpClient HttpClient;
  public string? ApiToken { get; private set; }
  private readonly int TimeTokenExpire = 29;
  private bool TokenControlStarted = false;

  public AuthenticationService(HttpClient httpClient)
  {
    HttpClient = httpClient;
    StartTokenTask();
  }

  public void RenewToken()
  {
    try
    {
      // Runs the refresh path directly, which also pushes the next timer tick a full 29 minutes
      // out.
      RefreshTokenCallback(null);
    }
    catch (Exception ex)
    {
      throw new Exception($"Erro ao tentar renovar o token: {ex}");
    }
  }

  private void StartTokenTask()
  {
    try
    {
      if (!TokenControlStarted)
      {
        TokenControlStarted = true;
        AuthenticateAsync().Wait();
        TokenRefreshTimer = new Timer(state =>
        {
          try
          {
            RefreshTokenCallback(state);
          }
          catch (Exception ex)
          {
            // Exceptions on the timer thread are only logged. By this point the re-arm in
            // RefreshTokenCallback has already run.
            AppLogger.SendLog(nameof(AuthenticationService), $"Exceção ao renovar o token de autenticação na API! {ex}", LogType.ERROR);
          }
        }, null, TimeSpan.FromMinutes(TimeTokenExpire), Timeout.InfiniteTimeSpan);
      }
    }
    catch (Exception ex)
    {
      throw new Exception($"Exceção na inicialização da rotina de autenticação na API. {ex}");
    }

  }

  private void RefreshTokenCallback(object? state)
  {
    try
    {
      AuthenticateAsync().Wait();
    }
    finally
    {
      // Re-arming in finally keeps the refresh cycle going even when authentication fails.
      TokenRefreshTimer?.Change(TimeSpan.FromMinutes(TimeTokenExpire), Timeout.InfiniteTimeSpan);
    }
  }

  private async Task AuthenticateAsync()
  {
    try
    {
      var config = AppConfig.Instance;
      // The stored password is read as hex cells of 4 digits per char. A missing password decrypts
      // to an empty string.
      string password = EncryptionService.DecryptFileSection(config.Password ?? "", 4);
      string completeUrl = UrlMaker.BuildUrl("/v1/autenticacao");

      var body = new { email = config.Login, senha = password };
      string requestAuth = JsonConvert.SerializeObject(body);


      var content = new StringContent(requestAuth, Encoding.UTF8, "application/json");
      content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

      var apiResponse = await HttpClient.PostAsync(completeUrl, content);
      apiResponse.EnsureSuccessStatusCode();
      string response = await apiResponse.Content.ReadAsStringAsync() ?? throw new Exception();

      dynamic? authResponse = JsonConvert.DeserializeObject(response);

      if (authResponse != null)
      {
        // A missing token field is stored as an empty string rather than null.
        ApiToken = authResponse.token ??= string.Empty;
      }
      else
        throw new Exception("Não foi possível autenticar na API para obter o token de autenticação!");

    }
    catch (Exception ex)
    {
      throw new Exception($"Uma exceção foi lançada ao autenticar na API para obter o token de autenticação! {ex}");
    }
  }
}
