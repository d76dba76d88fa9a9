/*
 * Indicator components are driven frame by frame, with a fixed step of 1/60 s, so frame counts map
 * to tween times: 70 frames is past a scaleTime of 1 s. The constructor and Dispose both destroy
 * the scene, so each test starts and ends with an empty scene. Components are set up while their
 * object is inactive and are then woken, the way prefab fields are filled before Awake.
 */
using System;
using UnityEngine;
using Xunit;

// The indicators that props show their state with, as prefabs set them up, run by frames.
public class IndicatorTests : IDisposable
{
    public IndicatorTests()
    {
        // xUnit makes a new instance for each test, so this runs before every test.
        Engine.DestroyScene();
        Time.fixedDeltaTime = 1f / 60f;
    }

    public void Dispose() => Engine.DestroyScene();

    static void frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    // a component set up before its object wakes, as a prefab's fields are
    static T inactive<T>(string name, out GameObject o) where T : Component
    {
        o = new GameObject(name);
        o.SetActive(false);
        return o.AddComponent<T>();
    }

    [Fact]
    public void AScaleTweenScalesItsTargetFromTheTargetsSizeAndTheLastToggleWins()
    {
        var target = new GameObject("Target").transform;
        target.localScale = Vector3.one * 2f;
        var bulbs = new GameObject("Bulbs").AddComponent<ChildGameobjectEnablerIndicator>();
        var bulb = new GameObject("Bulb");
        bulb.transform.SetParent(bulbs.transform, false);
        var indicator = inactive<ScaleTweenIndicator>("Indicator", out var o);
        (indicator.controlledTransform, indicator.onScale, indicator.scaleTime, indicator.childIndicators) = (target, 1.5f, 1f, new BaseIndicator[] { bulbs });
        o.SetActive(true);
        frames(1);

        indicator.SetState(true);
        frames(30);
        indicator.SetState(false); // before the scale up is done: it must not switch the bulb on later
        // 36 frames is past the rest of the 1 s tween. A bulb that had been left to switch on
        // would be active by now.
        frames(36);
        Assert.False(bulb.activeSelf);
        frames(30);
        Assert.Equal(2f, target.localScale.x, 0.001f);

        indicator.SetState(true);
        // 70 frames is past the 1 s scaleTime, so the scale has reached 3 and the child indicator
        // has switched the bulb on.
        frames(70);
        Assert.Equal(3f, target.localScale.x, 0.001f);
        Assert.True(bulb.activeSelf);
    }

    [Fact]
    public void AMultiIndicatorStartsItsTweenChildrenOnAndTheyStillPlayAfterBeingDisabled()
    {
        var multi = new GameObject("Multi").AddComponent<MultiIndicator>();
        var fade = new GameObject("Fade");
        fade.transform.SetParent(multi.transform, false);
        var light = fade.AddComponent<Light>();
        fade.AddComponent<LightFadeIndicator>().duration = 0.5f;

        // Init(true) switches the fade child on, so after one frame the light's intensity is 1.
        multi.Init(true);
        frames(1);
        Assert.Equal(1f, light.intensity);

        // The child is disabled and enabled before the state change. 40 frames is past the 0.5 s
        // duration, so the fade to 0 must still have played.
        fade.SetActive(false);
        fade.SetActive(true);
        multi.SetState(false);
        frames(40);
        Assert.Equal(0f, light.intensity);
    }

    [Fact]
    public void AParticleColorIndicatorSetsTheStartColorAndARigidbodyIndicatorWakesWithNoneAbove()
    {
        var indicator = inactive<ParticleColorIndicator>("Glow", out var o);
        indicator.system = o.AddComponent<ParticleSystem>();
        indicator.onColor = Color.red;
        o.SetActive(true);
        indicator.SetState(true);
        Assert.Equal(Color.red, indicator.system.main.startColor.color);
        indicator.SetState(false);
        Assert.Equal(Color.white, indicator.system.main.startColor.color);

        // The spawner sits under a parent with no Rigidbody. Awake is called directly, and the
        // test passes as long as it does not throw.
        var spawner = inactive<SpawnRigidbodyIndicator>("Spawner", out var child);
        child.transform.SetParent(new GameObject("Holder").transform, false);
        spawner.Awake();
    }
}
