/// <summary>
/// The modes that CameraController.SwitchState takes, Gameplay among them.
/// </summary>
public enum CameraState
{
    Gameplay,
    Village,
    Climbing,
    Fixed
}
