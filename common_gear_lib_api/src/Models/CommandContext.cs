using security_gear_lib_api.src.Enumerators;

namespace common_gear_lib_api.src.Models
{
    /// <summary>
    /// Identifies the module and the command code a handler uses to pick how to process a command.
    /// </summary>
    public class CommandContext
    {
        /// <summary>
        /// Modulo no qual o comando foi enviado.
        /// </summary>
        public SystemModule Module { get; set; }

        /// <summary>
        /// <para>Código utilizado para identificar o comando.</para>
        /// <br>O presente código é utilizado para identificar o comando no Handler.</br>
        /// </summary>
        public int CommandCode { get; set; }
    }
}
