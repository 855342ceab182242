namespace AlraDor.Normetix
{
/// <summary>
/// Explicit values 0 and 10; keep them if these numbers are stored or compared.
/// </summary>
public enum RTMDrillMode
{
    Multitarget = 0,
    SingleTarget = 10
}


}
