/// <summary>
/// Contract with a single parameterless Invoke method for implementers to run.
/// </summary>
public interface IGraphicsInteractable
{
    void Invoke();
}
