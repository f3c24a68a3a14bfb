namespace tormedex.src.Enums;

/// <summary>
/// Minor codes of the device's access-control events (major type 5).
/// </summary>
public enum EventTransaction
{
    BY_AUTHORIZED = 1, // Acesso liberado por cartão autorizado.
    ACCESS_TIMEOUT = 4, // Tempo esgotado na verificação do acesso.
    INVALID_PASSWORD_ENTER = 9, // Credencial inválida.
    DOOR_OPENED = 23, // Porta aberta.
    BY_FORCING_THE_DOOR_OPEN = 25, // Porta aberta à força.
    CLOSE_DOOR_BECAUSE_OPEN_TIMEOUT = 26, // Porta aberta além do tempo limite.
    ALARM_TRIGGERED = 27, // Alarme acionado.
    ALARM_DISABLED = 28, // Alarme desativado.
    LOCKED_STATE = 29, // Início do estado mantido.
    LOCKED_STATE_AUTOMATICALLY_CLEARED = 30, // Fim do estado mantido.
    BY_BIOMETRIC = 75, // Acesso liberado por biometria facial.
    AUTHENTICATION_FAILED_WITHOUT_CLOSING_ACCESS = 76, // Falha na verificação facial.
    TAMPER_DETECTED = 153, // Violação detectada.
    INVALID_QRCODE_ENTER = 181 // QR Code inválido.
}
