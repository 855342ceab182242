/// <summary>
/// Settings menu contract: an init flag, an Init method and an ApplyValues method.
/// </summary>
public interface ISettingsUIMenu
{
    public bool didInit { get; set; }
    public void Init();
    public void ApplyValues();
}
