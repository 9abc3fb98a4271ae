/// <summary>
/// Contract for objects that can be switched on and off.
/// </summary>
public interface IActivateable {

    void Activate();

    void Deactivate();
}
