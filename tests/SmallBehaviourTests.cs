/*
 * Checks small scene components on their own: the crash screen's slow and fast buttons, a
 * colour-cycling image, a prop ejector and an object enabler. Most tests build a throwaway
 * hierarchy with SceneBuilder.Build. Each line gives a path with its components after the colon,
 * or sets a field. A leading "!" leaves the object inactive, as the bike's first assertion shows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SmallBehaviourTests : TestHost
{
    [Fact]
    public void TimeControlButtons_SetTheTimeScale_AndReleaseWhenDisabledWhileHeld()
    {
        // The buttons get raw pointer events, so only the main scene and the crash screen are
        // needed, not a run.
        SceneManager.LoadScene(GameManager.mainScene);
        HUDManager.instance.GoToScreen(HUDManager.Screen.Crashed);
        GameObject slow = Host.FindByPath("HUD/CrashScreen/Slow"), fast = Host.FindByPath("HUD/CrashScreen/Fast");
        var pointer = new PointerEventData(null);
        var scales = new List<float>();

        // Holding slow gives 0.25 and releasing gives 1. Holding fast gives 2, and disabling the
        // held button releases it, back to 1 without any pointer-up.
        ExecuteEvents.Execute(slow, pointer, ExecuteEvents.pointerDownHandler);
        scales.Add(Time.timeScale);
        ExecuteEvents.Execute(slow, pointer, ExecuteEvents.pointerUpHandler);
        scales.Add(Time.timeScale);
        ExecuteEvents.Execute(fast, pointer, ExecuteEvents.pointerDownHandler);
        scales.Add(Time.timeScale);
        fast.SetActive(false);
        scales.Add(Time.timeScale);

        Assert.Equal(new[] { 0.25f, 1f, 2f, 1f }, scales);
    }

    [Fact]
    public void ImageColourCycle_MovesBetweenItsColours_WhilePaused()
    {
        Image image = SceneBuilder.Build("Badge : Image ImageColourCycle").GetComponent<Image>();
        // With the time scale at 0 the colour must still move.
        Time.timeScale = 0f;

        // 1.75 s into a cycle of 1 s each way: a quarter of the way back from green to red.
        Host.Step(1.75f);
        Assert.Equal(new Color(0.75f, 0.25f, 0f), image.color);
    }

    [Fact]
    public void PropEjector_FreesActivatesAndThrowsEachProp()
    {
        SceneBuilder.Build(
            "!Shelf/Crate : Rigidbody\n!Shelf/Barrel/Body : Rigidbody\nShelf : PropEjector\n" +
            "Shelf.PropEjector.ejectForce = 2\nShelf.PropEjector.scatterForce = 0");
        GameObject shelf = Host.FindByPath("Shelf");
        // "true" includes inactive children, so the barrel's nested body is found along with the
        // crate.
        Rigidbody[] props = shelf.GetComponentsInChildren<Rigidbody>(true);
        // Both props start kinematic so that the test shows Eject turning this off.
        foreach (Rigidbody rb in props)
            rb.isKinematic = true;

        // With scatterForce 0 both props get the same velocity: (0, 4, 20) from an eject of (0, 0,
        // 10) with ejectForce 2. That is why one exact value is asserted for both.
        shelf.GetComponent<PropEjector>().Eject(new Vector3(0f, 0f, 10f));

        Assert.Equal(2, props.Length);
        Assert.All(props, rb =>
        {
            // Every prop leaves its parent, including the nested body, and becomes active.
            Assert.Null(rb.transform.parent);
            Assert.True(rb.gameObject.activeInHierarchy);
            Assert.False(rb.isKinematic);
            Assert.Equal(new Vector3(0f, 4f, 20f), rb.velocity);
        });
    }

    [Fact]
    public void ProjectObjectEnabler_TurnsItsBikesObjectsOnAtStart()
    {
        SceneBuilder.Build("!Props/Bike\n!Props/Brake\nEnabler : ProjectObjectEnabler\n" +
            "Enabler.ProjectObjectEnabler.bikesObjects = [@Props/Bike]\nEnabler.ProjectObjectEnabler.brakesObjects = [@Props/Brake]");
        GameObject bike = Host.FindByPath("Props/Bike");
        Assert.False(bike.activeSelf);

        // After one step the bikesObjects are switched on, and the brakesObjects stay off.
        Host.Step();

        Assert.True(bike.activeSelf);
        Assert.False(Host.FindByPath("Props/Brake").activeSelf);
    }
}
