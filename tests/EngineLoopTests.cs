/*
 * Checks that TouchHandler derives each touch's phase from the raw touch lists step by step. A new
 * finger is Began and an unchanged one Stationary. A shifted one is Moved. A finger missing from
 * the list is reported Ended for one step, at its last position, and then drops out.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineLoopTests : World
{
    /// <summary>
    /// Builds a touch with only its id and position set and leaves the phase for TouchHandler to
    /// work out.
    /// </summary>
    static Touch Finger(int id, float x, float y) => new Touch { fingerId = id, position = new Vector2(x, y) };

    [Fact]
    public void TouchHandlerWorksOutEachPhaseFrameByFrame()
    {
        new GameObject("touch").AddComponent<TouchHandler>();
        Input.SetTouches(Finger(1, 120, 300));
        Engine.Step();
        Assert.Equal(TouchPhase.Began, Touches.GetTouch(0).phase);
        Engine.Step();
        Assert.Equal(TouchPhase.Stationary, Touches.GetTouch(0).phase);
        Input.SetTouches(Finger(1, 121, 300), Finger(2, 10, 10));
        Engine.Step();
        Assert.Equal(new[] { TouchPhase.Moved, TouchPhase.Began }, Touches.touches.Select(t => t.phase));
        Input.SetTouches(Finger(2, 10, 10));
        Engine.Step();
        Assert.Equal(new[] { TouchPhase.Ended, TouchPhase.Stationary }, Touches.touches.Select(t => t.phase));
        Assert.Equal(new Vector2(121, 300), Touches.GetTouch(0).position);
        Engine.Step();
        Assert.Equal(1, Touches.touchCount);
        Assert.Equal(TouchPhase.Began, Touches.GetTouch(5).phase);
    }
}
