/*
 * Drives the camera controller and the DestroyChance decorations on the stub engine's simulated
 * clock. Each camera test takes a first Engine.Step, then switches state or configures the camera,
 * runs simulated seconds with Engine.Run, and compares Camera's position and Euler angles with
 * Near.
 */
using UnityEngine;
using Xunit;

public class CameraTests : SceneTest
{
    [Fact]
    public void Camera_FollowsThePlayerWithTheOffsetAndRotationOfEachPhase()
    {
        Engine.Step();
        scene.Camera.SwitchState(CameraState.Gameplay);
        Engine.Run(2f);
        // With the player at the origin, the gameplay pose is 2 up and 8 back with a 10-degree
        // pitch about x.
        Near(new Vector3(0f, 2f, -8f), Camera.position);
        Near(new Vector3(10f, 0f, 0f), Camera.eulerAngles);

        // Climbing follows with the quicker climb smoothing.
        Player.Instance.SwitchClimb();
        Engine.Run(0.4f);
        // The climb pose sits closer, 1 up and 6 back, and is already reached 0.4 s after the
        // switch.
        Near(new Vector3(0f, 1f, -6f), Camera.position);
        // The 25-degree climb pitch is checked only after 1.2 s in all, so the rotation may settle
        // more slowly than the position.
        Engine.Run(0.8f);
        Near(new Vector3(25f, 0f, 0f), Camera.eulerAngles);

        Player.Instance.SwitchClimb();
        Engine.Run(2f);
        Near(new Vector3(0f, 2f, -8f), Camera.position);
        Near(new Vector3(10f, 0f, 0f), Camera.eulerAngles);
    }

    [Fact]
    public void Camera_DropsRequestsOnTheTitleScreenAndGameplayWhileClimbing()
    {
        // Set before the first step, so the camera is on the title screen from the start.
        scene.Camera.TitleScreen = true;
        Engine.Step();
        scene.Camera.SwitchState(CameraState.Gameplay);
        Engine.Run(1.2f);
        // The camera is still at zero position and angles, so the Gameplay request was dropped.
        Near(Vector3.zero, Camera.position);
        Near(Vector3.zero, Camera.eulerAngles);

        scene.Camera.TitleScreen = false;
        Player.Instance.SwitchClimb();
        // A Gameplay request made while climbing is dropped, so the camera keeps the climb pitch.
        scene.Camera.SwitchState(CameraState.Gameplay);
        Engine.Run(1.2f);
        Near(new Vector3(25f, 0f, 0f), Camera.eulerAngles);
    }

    [Fact]
    public void Camera_SetFixedPosition_MovesTurnsAndStopsTheFollow()
    {
        Engine.Step();
        scene.Camera.SwitchState(CameraState.Gameplay);
        scene.Camera.SetFixedPosition(new Vector3(0f, 10f, -10f), Quaternion.Euler(45f, 0f, 0f));
        // The player moves off at 3 units a second, and the fixed camera must not follow it.
        Body.velocity = new Vector3(3f, 0f, 0f);
        Engine.Run(1.5f);
        Near(new Vector3(0f, 10f, -10f), Camera.position);
        Near(new Vector3(45f, 0f, 0f), Camera.eulerAngles);
    }

    [Fact]
    public void CameraShake_LastsItsDuration_ASecondShakeKeepsTheTimeLeft()
    {
        Vector3 rest = new Vector3(0f, 2f, -8f);
        // The camera starts at the gameplay rest pose, so any shake offset is measured from there.
        Camera.position = rest;
        Engine.Step();
        scene.Camera.SwitchState(CameraState.Gameplay);
        scene.Camera.CameraShake(0.2f);
        Engine.Run(0.1f);
        Assert.True(Vector3.Distance(rest, Camera.position) > 0.05f);

        // Only about 0.1 s of the first shake is left. The 5-second request keeps that time left,
        // so by 1.5 s later the camera is back at rest.
        scene.Camera.CameraShake(5f);
        Engine.Run(1.5f);
        Near(rest, Camera.position);
    }

    [Fact]
    public void DestroyChance_RemovesByItsChanceAndKeepsOnlyXAndZRotation()
    {
        // A chance of 1 removes the first decoration and 0 keeps the second, which makes the
        // random roll certain.
        Scene.Set(scene.Decorations[0].GetComponent<DestroyChance>(), ("m_DestroyChance", 1f));
        Scene.Set(scene.Decorations[1].GetComponent<DestroyChance>(), ("m_DestroyChance", 0f));
        Engine.Step();
        Assert.False((bool)scene.Decorations[0]);
        Assert.True((bool)scene.Decorations[1]);
        // The expected y of 0 is the dropped axis, and x and z stay.
        Near(new Vector3(10f, 0f, 5f), scene.Decorations[1].transform.eulerAngles);
    }
}
