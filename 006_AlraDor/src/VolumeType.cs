/// <summary>
/// Four volume channels: Master, Shoot, SFX and UI.
/// </summary>
public enum VolumeType
{
    Master,
    Shoot,
    SFX,
    UI
}
