/*
 * The start: does the host's part. It registers the scenes, loads stage 1, then reads the keys held
 * from standard input one line at a time, runs that many frames of 1/60 s and prints a status line.
 */
using System;
using System.Linq;
using UnityEngine;

const string Usage = "write the keys held and for how many frames, e.g. 'right 30', 'up left 10', 'attack', 'dodge', 'power', 'wait 120' (keys: up down left right attack dodge power wait)";
string[] keys = { "up", "down", "left", "right", "attack", "dodge", "power", "wait" };

Scenes.Register();
Host.Load(1);
Host.Frame();
Console.WriteLine(Status());
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // The last word sets the frame count when it is a positive integer, else one frame runs: "wait
    // 120" gives 120, "attack" gives 1, and "right 0" gives 1 while still dropping the 0 from the
    // keys.
    int frames = words.Length > 0 && int.TryParse(words[^1], out int n) && n > 0 ? n : 1;
    // Any integer last word, even 0 or a negative one, is taken off the key list; an empty line
    // leaves no keys, since LastOrDefault gives null and fails to parse, and the usage is printed.
    string[] held = int.TryParse(words.LastOrDefault(), out _) ? words[..^1] : words;
    // "wait" is a valid key that sets nothing, so it only lets frames pass with both axes at 0.
    if (held.Length == 0 || held.Any(k => !keys.Contains(k)))
    {
        Console.WriteLine(Usage);
        continue;
    }
    for (int i = 0; i < frames; i++)
    {
        // Holding both left and right gives 0 on this axis, as holding both up and down does on
        // the other.
        Input.axes["Horizontal"] = (held.Contains("right") ? 1 : 0) - (held.Contains("left") ? 1 : 0);
        Input.axes["Vertical"] = (held.Contains("up") ? 1 : 0) - (held.Contains("down") ? 1 : 0);
        // Axes are written on every frame of the line, but the buttons are added only before its
        // first frame, so "attack 10" asks for one press and then nine more frames.
        if (i == 0)
        {
            if (held.Contains("attack")) Input.buttonsDown.Add("Fire1");
            if (held.Contains("dodge")) Input.buttonsDown.Add("Fire2");
            if (held.Contains("power")) Input.buttonsDown.Add("Fire3");
        }
        Host.Frame();
    }
    Console.WriteLine(Status());
}

static string Status()
{
    string s = $"scene {Host.SceneIndex}";
    PlayerController p = UnityEngine.Object.FindObjectsByType<PlayerController>().FirstOrDefault();
    // With no player left, scene 4 is reported as the end and any other scene as game over.
    if (p == null) return s + (Host.SceneIndex == 4 ? " | the end" : " | game over");
    s += $" | Prego {(Vector2)p.transform.position} {p.myState} hp {p.characterProperties.currentHP}/{p.characterProperties.maxHP}";
    // The Padre's own NPC is left out here because the PadreBoss loop below reports it with its
    // vidaPadre health instead.
    s += " | enemies:" + string.Concat(UnityEngine.Object.FindObjectsByType<NPCBehavior>().Where(e => !(e is PadreBehavior))
        .Select(e => $" {e.myName} {(Vector2)e.transform.position} {e.characterProperties.currentHP}hp"));
    foreach (PadreBoss padre in UnityEngine.Object.FindObjectsByType<PadreBoss>())
        s += $" | Padre {(Vector2)padre.transform.position} {padre.vidaPadre}hp{(padre.GetComponent<Collider2D>().enabled ? "" : " (smoke)")}";
    int crosses = UnityEngine.Object.FindObjectsByType<CruzCadente>().Length;
    if (crosses > 0) s += $" | crosses {crosses}";
    HitContagem hits = UnityEngine.Object.FindObjectsByType<HitContagem>().FirstOrDefault();
    // Power is the bar's width divided by 4; Scenes starts the bar 120 wide, which prints as 30.
    if (hits != null) s += $" | hits {hits.text.text} power {hits.BarraPoder.GetComponent<UnityEngine.UI.Image>().rectTransform.sizeDelta.x / 4}";
    ControlaWave[] arenas = UnityEngine.Object.FindObjectsByType<ControlaWave>();
    s += " | arena: " + (arenas.Length == 0 ? "none" : string.Join(", ", arenas.Select(a => $"{a.name} {a.InimigosQtd} alive")));
    return s + (ControlaWave.CaminhoLivre() ? ", path free" : ", path blocked");
}
