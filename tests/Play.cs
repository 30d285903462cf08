// Helpers for the tests: a fresh engine with the example's scenes, frames, keys and lookups.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static void Stage(int index)
    {
        Host.Reset();
        Scenes.Register();
        Host.Load(index);
        Host.Frame();
    }

    public static void Frames(int n) => Host.Frames(n);

    public static void Seconds(float s) => Host.Frames((int)Math.Ceiling(s * 60));

    public static void Press(string button)
    {
        Input.buttonsDown.Add(button);
        Host.Frame();
    }

    public static void Hold(float h, float v, int frames)
    {
        Input.axes["Horizontal"] = h;
        Input.axes["Vertical"] = v;
        Host.Frames(frames);
        Input.axes.Clear();
    }

    public static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>().First();
    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>();
    public static PlayerController Prego => GameManager._gameManager.Players[0];

    public static object Get(object o, string field) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).GetValue(o);

    public static string State(Component c) =>
        c.GetComponent<Animator>().runtimeAnimatorController == null ? null :
        c.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;
}
