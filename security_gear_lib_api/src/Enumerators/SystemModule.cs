namespace security_gear_lib_api.src.Enumerators
{
    /// <summary>
    /// Enum de sistemas compatíveis com os serviços da aplicação
    /// </summary>
    public enum SystemModule
    {
        /// <summary>
        /// The compatibility check compares against these names as text, so renaming one changes
        /// which version it requires.
        /// </summary>
        AkitaSoft,
        PontoSoft,
    }

}
