/*
 * Drives a MovieCamera on the scene camera by holding keys for set times, and checks its pan
 * offset, target follow, shake decay and zoom. Hold presses all of its keys together, runs the
 * host for the given time, then releases them, so keys passed in one call act at once.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
    static void Hold(float s, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Host.SetKey(k, true);
        Host.Run(s);
        foreach (KeyCode k in keys) Host.SetKey(k, false);
    }

    static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 1e-3f);

    [Fact]
    public void MovieCameraKeysPanFollowAndZoomAndShakeDies()
    {
        var cam = cameraEffect.transform;
        var movie = cam.gameObject.AddComponent<MovieCamera>();
        movie.targets = Enumerable.Range(0, 5).Select(i => Make("T" + i)).ToArray();
        for (int i = 0; i < 5; i++) movie.targets[i].transform.position = new Vector3(i * i, 0, i);

        // W and D for 0.5 s, then S and A for 1 s, leave a net 0.5 s backwards on two axes; the
        // expected (-5, -5, 0) means 10 units per second.
        Hold(0.5f, KeyCode.W, KeyCode.D);
        Hold(1f, KeyCode.S, KeyCode.A);
        Near(new Vector3(-5, -5, 0), movie.pos);
        var at = cam.position;
        Host.Step(1f / 60f);
        // The pan offset is added on top of the camera's position on the next frame.
        Near(at + movie.pos, cam.position);
        Hold(1f / 60f, KeyCode.X);
        Near(Vector3.zero, movie.pos);

        Hold(0.1f, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5);
        // Keys 1 to 5 select all targets, at (0,0,0), (1,0,1), (4,0,2), (9,0,3) and (16,0,4),
        // whose mean is (6, 0, 2).
        Near(new Vector3(6, 0, 2), cam.position);
        movie.targets[4].transform.position = new Vector3(21, 0, 9);
        Hold(1f / 60f, KeyCode.Q);
        // With target 4 at (21,0,9), Q recentres on the new mean, (35/5, 0, 15/5) = (7, 0, 3).
        Near(at = new Vector3(7, 0, 3), cam.position);
        movie.targets[0].transform.position = Vector3.one;
        Host.Step(1f / 60f);
        // Moving a target after Q leaves the camera where it is.
        Near(at, cam.position);

        cameraEffect.Shake(100f);
        Host.Step(1f / 60f);
        Assert.InRange(Vector3.Distance(at, cam.position), 0.01f, 0.3f);
        Host.Run(0.5f);
        Near(at, cam.position);

        Hold(1f, KeyCode.Z);
        Hold(0.5f, KeyCode.C);
        Assert.Equal(5.5f, Camera.main.orthographicSize, 0.001f);
    }
}
