/*
 * Reversible text encoding for stored secrets. BaseEncrypt reverses the text, XORs each char with
 * a key char plus its index, and writes each result as zero-padded hex of offset digits.
 * DecryptFileSection undoes these steps in the opposite order.
 */
namespace security_gear_lib_api.src.Service.FileEncryption;

public class EncryptionService
{
  private static readonly string Key = "ENCRYPTION_KEY_PLACEHOLDER";

  public EncryptionService()
  {
    
  }
  public static string DecryptFileSection(string fileContent, int offset)
  {
    string result = string.Empty;

    // leitura dos caracteres da string hexadecimal, a quantidade de caracteres por célula é determinado pelo offset
    fileContent = HexToString(fileContent, offset);

    // Processo de descriptografia
    for (int i = 0; i < fileContent?.Length; i++)
    {
      // The mask for position i is the key char at i modulo the key length, plus i. The same
      // position therefore always gets the same mask, and applying the XOR again restores the
      // original char.
      char keyChar = Key[i % Key.Length];
      int xor = keyChar + i;
      result += (char)(fileContent[i] ^ xor);
    }
    return Invert(result);
  }

  public static string BaseEncrypt(string text, int offset)
  {
    text = Invert(text);
    string encrypted = string.Empty;

    for (int i = 0; i < text?.Length; i++)
    {
      char keyChar = Key[i % Key.Length];
      int xor = keyChar + i;
      encrypted += (char)(text[i] ^ xor);
    }
    return StringToHex(encrypted, offset);
  }

  private static string StringToHex(string text, int offset)
  {
    if (text == null)
      return "00";

    string retorno = string.Empty;

    for (int i = 0; i < text.Length; i++)
    {
      retorno += LeftPad(((int)text[i]).ToString("X"), '0', offset);
    }

    return retorno;
  }

  private static string LeftPad(string text, char charAdd, int length)
  {
    text ??= string.Empty;
    while (text.Length < length)
      text = charAdd + text;

    return text;
  }

  private static string HexToString(string text, int offset)
  {
    if (text == null)
      return null;

    var retorno = string.Empty;

    // Each cell of offset hex digits becomes one char; with offset 4, "0041" gives 'A'. A shorter
    // final cell is read as it stands.
    for (var i = 0; i < text.Length; i += offset)
    {
      var numDec = text.Substring(i, Math.Min(offset, text.Length - i));
      retorno += (char)Convert.ToInt32(numDec, 16);
    }

    return retorno;
  }

  private static string Invert(string text)
  {
    if (text == null)
      return null;

    var invertida = string.Empty;

    for (var i = text.Length - 1; i >= 0; i--)
    {
      invertida += text[i];
    }

    return invertida;
  }
}
