namespace tormedex.src.Enumerators;

/// <summary>
/// Indicates the request types.
/// </summary>
public enum PayloadType
{
   /// <summary>
   /// JSON is member 0, so it is the default value of this enum.
   /// </summary>
   JSON, // Faz a requisição com o conteúdo em JSON.
   XML, // Faz a requisição com o conteúdo em XML.
   Image // Faz a requisição com arquivo de imagem.
}
