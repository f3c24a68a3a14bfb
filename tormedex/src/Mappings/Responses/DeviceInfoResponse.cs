using System.Xml.Serialization;

namespace tormedex.src.Mappings.Responses
{
    /// <summary>
    /// The XML reply of GET_DEVICE_INFO, deserialized with XmlSerializer. Element names are
    /// case-sensitive and must match the tags exactly.
    /// </summary>
    [XmlRoot("DeviceInfo")]
    public class DeviceInfoResponse
    {
        /// <summary>
        /// Nome do dispositivo.
        /// </summary>
        [XmlElement("deviceName")]
        public string DeviceName { get; set; } = string.Empty;

        /// <summary>
        /// ID do dispositivo.
        /// </summary>
        [XmlElement("deviceID")]
        public string DeviceId { get; set; } = string.Empty;

        /// <summary>
        /// Modelo do dispositivo.
        /// </summary>
        [XmlElement("model")]
        public string Model { get; set; } = string.Empty;

        /// <summary>
        /// Número de série do dispositivo.
        /// </summary>
        [XmlElement("serialNumber")]
        public string SerialNumber { get; set; } = string.Empty;

        /// <summary>
        /// O endereço MAC do dispositivo.
        /// </summary>
        [XmlElement("macAddress")]
        public string MacAddress { get; set; } = string.Empty;

        /// <summary>
        /// Versão de firmware do dispositivo.
        /// </summary>
        [XmlElement("firmwareVersion")]
        public string FirmwareVersion { get; set; } = string.Empty;

        /// <summary>
        /// Data de lançamento do firmware do dispositivo.
        /// </summary>
        [XmlElement("firmwareReleasedDate")]
        public string FirmwareReleasedDate { get; set; } = string.Empty;

        /// <summary>
        /// Versão do software do dispositivo.
        /// </summary>
        [XmlElement("encoderVersion")]
        public string EncoderVersion { get; set; } = string.Empty;

        /// <summary>
        /// Data de lançamento do software do dispositivo.
        /// </summary>
        [XmlElement("encoderReleasedDate")]
        public string BuildVersion { get; set; } = string.Empty;

        /// <summary>
        /// Tipo do dispositivo.
        /// </summary>
        [XmlElement("deviceType")]
        public string DeviceType { get; set; } = string.Empty;

        /// <summary>
        /// Sub tipo do dispositivo.
        /// </summary>
        [XmlElement("subDeviceType")]
        public string SubDeviceType { get; set; } = string.Empty;

        /// <summary>
        /// ID da: Porta do chip de controle remoto (quando fornecer essa funcionalidade).
        /// </summary>
        [XmlElement("telecontrolID")]
        public int TelecontrolID { get; set; }

        /// <summary>
        /// Número de alarmes de entrada.
        /// </summary>
        [XmlElement("localZoneNum")]
        public int LocalZoneNum { get; set; }

        /// <summary>
        /// Número de alarmes de saída.
        /// </summary>
        [XmlElement("alarmOutNum")]
        public int AlarmOutNum { get; set; }

        /// <summary>
        /// Número de portas de fechaduras.
        /// </summary>
        [XmlElement("electroLockNum")]
        public int ElectroLockNum { get; set; }

        /// <summary>
        /// Número de porta RS485.
        /// </summary>
        [XmlElement("RS485Num")]
        public int RS485Num { get; set; }

        /// <summary>
        /// Nome do fabricante
        /// </summary>
        [XmlElement("manufacturer")]
        public string Manufacturer { get; set; } = string.Empty;

        /// <summary>
        /// Código do OEM: a fabricante de dispositivos adquiridos.
        /// </summary>
        [XmlElement("OEMCode")]
        public int OEMCode { get; set; }

        /// <summary>
        /// Informações de customização do produto.
        /// </summary>
        [XmlElement("customizedInfo")]
        public string CustomizedInfo { get; set; } = string.Empty;

        /// <summary>
        /// Versão do BSP.
        /// </summary>
        [XmlElement("bspVersion")]
        public string BspVersion { get; set; } = string.Empty;

        /// <summary>
        /// Versão do DSP.
        /// </summary>
        [XmlElement("dspVersion")]
        public string DspVersion { get; set; } = string.Empty;

        /// <summary>
        /// Tipo de mercado, 0: Valores convencionais, 1: América do Norte, 2: Brasil, 3: Europa, 4: América do Sul, 5: Rússia, 6: Austrália, 7: África, 8: Sudeste Asiático.
        /// </summary>
        [XmlElement("marketType")]
        public int MarketType { get; set; }

        /// <summary>
        /// Data da protuduçao.
        /// Formato: aaaa-mm-dd
        /// </summary>
        [XmlElement("productionDate")]
        public string ProductionDate { get; set; } = string.Empty;
    }
}
