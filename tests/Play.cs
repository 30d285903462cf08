// Helpers for the tests: a fresh engine with the example's scenes, frames, keys and lookups.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share the static Host and Input, which is why the assembly turns off parallel test
/// runs.
/// </summary>
static class Play
{
    public static void Stage(int index)
    {
        // The reset comes first, then the scenes are registered and one is loaded, and a single
        // frame runs before the test looks at the scene.
        Host.Reset();
        Scenes.Register();
        Host.Load(index);
        Host.Frame();
    }

    public static void Frames(int n) => Host.Frames(n);
    /// <summary>
    /// Seconds rounds up to whole frames at 60 per second, so 0.62 s runs 38 frames.
    /// </summary>
    public static void Seconds(float s) => Host.Frames((int)Math.Ceiling(s * 60));

    public static void Press(string button)
    {
        // The press is seen by the one frame run here; this helper never removes the button from
        // buttonsDown.
        Input.buttonsDown.Add(button);
        Host.Frame();
    }

    public static void Hold(float h, float v, int frames)
    {
        Input.axes["Horizontal"] = h;
        Input.axes["Vertical"] = v;
        Host.Frames(frames);
        // Clearing empties every axis, including any that the caller set before this call.
        Input.axes.Clear();
    }

    // A punch from standing: the press, then the clip's 0.4 s.
    public static void Punch()
    {
        Press("Fire1");
        Frames(25);
    }

    public static PlayerController Prego => GameManager._gameManager.Players[0];
    /// <summary>
    /// First throws when no object of the type exists, so a missing object fails the test right
    /// here.
    /// </summary>
    public static T One<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>().First();
    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsByType<T>();
    /// <summary>
    /// This is the name of the first clip playing on layer 0 of the Animator.
    /// </summary>
    public static string State(Component c) => c.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;
    /// <summary>
    /// Reads a field by name, private ones included; a wrong name leaves GetField with null and
    /// ends in a NullReferenceException.
    /// </summary>
    public static T Get<T>(object o, string field) =>
        (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

    public static void Put(Component c, float x, float y) => c.transform.position = new Vector3(x, y, 0f);

    // An enemy cloned from the scene's prefab: inert until its strategy is set.
    public static NPCBehavior Enemy(bool espadachin, float x, float y, float hp = 4f)
    {
        ControlaWave arena = One<ControlaWave>();
        GameObject g = UnityEngine.Object.Instantiate(espadachin ? arena.prefabEspadachim : arena.prefabPistoleiro, new Vector3(x, y, 0f), Quaternion.identity);
        NPCBehavior npc = g.GetComponent<NPCBehavior>();
        // Setting both maximum and current health makes a new enemy start at full health, so a hit
        // on a 2 HP enemy shows a bar at 0.5.
        npc.characterProperties.maxHP = npc.characterProperties.currentHP = hp;
        return npc;
    }

    /// <summary>
    /// 1000 damage is far above any health these tests give, so one call kills.
    /// </summary>
    public static void Kill(Character c) => c.RecieveDamage(new ATKProperties { Damage = 1000f });

    public static BoxCollider2D Box(GameObject g, float w, float h, bool trigger) => Scenes.Box(g, w, h, trigger);
}
