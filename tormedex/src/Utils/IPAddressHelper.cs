namespace tormedex.src.Utils;

/// <summary>
/// Essa classe irá tratar todas as regras do negócio envolvendo a questão do endereço IP dos dispositivos
/// </summary>
public class IPAddressHelper {
    /// <summary>
    /// Método responsável por fazer a limpeza dos zeros à esquerda dos endereços IPs recebidos pelos dispositivos Hikvision, se existirem
    /// Nos dispositivos Hikvision, pode ocorrer de o endereço IP ser recebido com zeros à esquerda. Ex: 0192.000.001.203
    /// Dessa forma, é necessario que seja feito a limpeza desses zeros à esquerda, para posteriormente ocorrer a comparação 
    /// do IP remoto com o IP armazenado no banco de dados para fazer a identificação do dispositivo
    /// </summary>
    /// <param name="ipAddress">Endereço IP exatamente como foi recuperado pela rota da ISAPI</param>
    /// <returns>Endereço IP sem os zeros à esquerda</returns>
    public static string RemoveLeadingsZerosIPAddress(string ipAddress) {
        // Null, empty or whitespace input gives an empty string instead of an exception.
        if (string.IsNullOrWhiteSpace(ipAddress)) {
            return string.Empty;
        }

        // Quebra o endereço IP enviado pela ISAPI em 4 partes, cada uma separada por um . (Ex: 192.000.001.003 -> {192,000,001,003})
        var parts = ipAddress.Split('.');

        // Converte os números para inteiros e depois volta para string, removendo os zeros à esquerda Ex {192,000,001,003} -> {192,0,1,3}
        for (int i = 0; i < parts.Length; i++) {
            // int.Parse throws FormatException on a non-numeric or blank segment. There is no
            // range check, so "0192" becomes "192", "000" becomes "0", and "300" stays "300".
            parts[i] = int.Parse(parts[i]).ToString();
        }

        // Junta novamente com os pontos e garante que fique válido Ex {192,0,1,3} -> 192.0.1.3
        return string.Join(".", parts);
    }

    /// <summary>
    /// Método responsável por realizar a conversão dos IPs armazenados para o formato para comparação
    /// </summary>
    /// <param name="storedIp">IP armazenado no banco de dados da tabela "Device" do agent</param>
    /// <param name="eventIp">IP do evento retornado pelo dispositivo</param>
    /// <returns>True, caso os endereços IPs sejam iguais e false caso contrário</returns>
    public static bool CompareIPAddress(string storedIp, long eventIp) {
        // Matches only when the stored address, padded per octet, parses to exactly the number
        // sent by the device. If the padded text is not numeric, TryParse fails and the result is
        // false.
        if(long.TryParse(ConverterIpParaNumerico(storedIp), out long storedNumericIp) && storedNumericIp == eventIp) {
            return true;
        }

        return false;
    }

    private static string ConverterIpParaNumerico(string ip) {
        var partes = ip.Split('.');
        return string.Join("", partes.Select(p => p.PadLeft(3, '0')));
    }
}
