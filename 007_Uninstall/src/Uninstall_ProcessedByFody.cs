/// <summary>
/// Holds two version strings as internal constants, labelled Fody and Costura.
/// </summary>
internal class Uninstall_ProcessedByFody
{
    internal const string FodyVersion = "6.8.2.0";
    internal const string Costura = "6.0.0";
}
