/// <summary>
/// Contract for objects that expose a Reset method.
/// </summary>
public interface IMustReset
{
    void Reset();
}
