/// <summary>
/// Effect contract with optional looping activation, detaching, and optionally clearing
/// deactivation.
/// </summary>
public interface IActivateableEffect {

    void Activate(bool loop = false);

    void Detach();

    void Deactivate(bool clear = false);

}
