using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's scene is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on the example's scene, made anew.
public abstract class SceneTest
{
    protected readonly Scene scene = new Scene();

    protected Rigidbody Body => scene.Player.GetComponent<Rigidbody>();

    protected Transform Camera => scene.Camera.transform;

    protected static string Output(Action act)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            act();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected void Blow(GameObject target)
    {
        UnityEngine.Object.Instantiate(scene.Explosion, target.transform.position, Quaternion.identity);
        // A frame as long as a physics step, so the blast's contact is sent in it.
        Engine.Step(Time.fixedDeltaTime);
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.05f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"{actual} is not near {expected}");
}
