/*
 * The host's part of the scenes, built in code since Unity scene files are not written here (art
 * is blank): stage 1 with the arena, the crate and the exit; stage 2 with the boss Padre. Scenes 0
 * (the start) and 4 (the end) are empty.
 */
using System;
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Only scenes 1 and 2 get builders; stage 1's exit loads scene 2.
    /// </summary>
    public static void Register()
    {
        Host.AddScene(1, Stage1);
        Host.AddScene(2, Stage2);
    }

    static void Stage1()
    {
        // Prego and both cameras start at x 0, and LimiteCenario is given x -12 to 62 as the
        // stage's bounds.
        Common(0f, -12f, 62f);
        // A PlayerConfigs object is created only here; Stage2 builds none.
        new GameObject("PlayerConfigs").AddComponent<PlayerConfigs>();
        // One food prefab serves both as the arena's offering and as the crate's item.
        GameObject food = Food();

        // The arena stands at x 15 with two waves: one pistoleiro and one espadachim, then one
        // pistoleiro and two espadachins.
        ControlaWave arena = Arena("Arena", 15f, food, new[] { (1, 1), (1, 2) });
        // The arena's own box is a 1 by 10 trigger.
        Box(arena.gameObject, 1f, 10f, true);
        // The wall is a child at local x 9, so it stands at world x 24, past the arena; it starts
        // inactive and gets a solid, non-trigger box.
        arena.ParedeInicial = Obj("Parede", 9f, -3f, arena.gameObject, active: false);
        Box(arena.ParedeInicial, 1f, 10f, false);

        // At y -3.5 the crate's SetSortingOrder gives sortOrder round(-3.5 × -10) = 35 and a
        // sorting order of 1035.
        GameObject caixa = Obj("Caixa", 7f, -3.5f);
        caixa.AddComponent<SpriteRenderer>();
        caixa.AddComponent<SetSortingOrder>();
        // caixaIdle is added first and so is the default; caixaQuebra calls DisableColliders at
        // its start and DestroyGO at 0.5 s, its full length, which Tick sends before it would
        // return to idle.
        caixa.AddComponent<Animator>().runtimeAnimatorController = Controller(
            ("caixaIdle", Clip("caixaIdle", 1f, true)), ("caixaDano", Clip("caixaDano", 0.2f)),
            ("caixaQuebra", Clip("caixaQuebra", 0.5f, false, (0f, "DisableColliders", 0), (0.5f, "DestroyGO", 0))));
        // Death is an any-state transition, checked before the others and skipped while already in
        // caixaQuebra, so a repeated trigger does not restart the break.
        Transitions(caixa, (null, "caixaQuebra", "Death"), ("caixaIdle", "caixaDano", "Damage"));
        Box(caixa, 1f, 1f, true);
        ItemContainerController item = caixa.AddComponent<ItemContainerController>();
        item.HP = 2;
        item.itemPrefab = food;

        // The exit at x 58 is a trigger whose controller is told to load stage 2.
        GameObject saida = Obj("Saida", 58f, -3f);
        Box(saida, 1f, 10f, true);
        saida.AddComponent<ChangeSceneController>().nextStage = 2;
    }

    static void Stage2()
    {
        // In stage 2 Prego and the cameras start at x 25, with x 12 to 66 as the camera bounds.
        GameManager gm = Common(25f, 12f, 66f);
        GameObject food = Food();
        GameObject padre = Obj("Padre", 40f, -3f, tag: "Enemy");
        padre.AddComponent<SpriteRenderer>();
        padre.AddComponent<Animator>().runtimeAnimatorController = Controller(
            ("padreIdle", Clip("padreIdle", 1f, true)), ("padreAndar", Clip("padreAndar", 1f, true)),
            ("padreAtk1", Hitbox(Clip("padreAtk1", 0.9f), "AtkBoss", 0.4f, 0.55f)), ("padreAtk2", Clip("padreAtk2", 1.2f)));
        // Both attacks start from idle or walking and have no transition back; being non-looping,
        // they return to the default padreIdle when they end.
        Transitions(padre, ("padreIdle", "padreAtk1", "Atk1"), ("padreIdle", "padreAtk2", "Atk2"), ("padreAndar", "padreAtk1", "Atk1"), ("padreAndar", "padreAtk2", "Atk2"));
        Walk(padre, "padreIdle", "padreAndar", "Andar");
        // The lines below use a CombatController and a BoxCollider2D that this method never adds,
        // so they must be present once PadreBehavior is added; Enemy and Common rely on the same
        // for their behaviors.
        PadreBehavior behavior = padre.AddComponent<PadreBehavior>();
        behavior.myName = "PADRE BENE";
        // This 1000 HP is the NPC side's health; the status line shows the boss's vidaPadre of 30
        // instead.
        behavior.characterProperties = new CharacterProperties { maxHP = 1000, currentHP = 1000 };
        padre.GetComponent<CombatController>().audioSource = padre.AddComponent<AudioSource>();
        padre.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1.2f);

        PadreBoss boss = padre.AddComponent<PadreBoss>();
        // The boss shares the enemy HUD held by the GameManager's HUDManager.
        boss.myHUD = gm.HUDManager.hudEnemy;
        boss.vidaPadre = 30f;
        // Players[0] is Prego, the only player Common adds.
        boss.Prego = gm.Players[0].gameObject;
        // ataque is the inactive AtkBoss child whose name matches the padreAtk1 curve path, so
        // that animation switches it on; its box is a 2.6 by 0.8 trigger.
        boss.ataque = Obj("AtkBoss", 0f, 0f, padre, "AtkBoss", false);
        Box(boss.ataque, 2.6f, 0.8f, true);
        // These effects sit at the scene root at the origin, not under the Padre.
        boss.explosaoDeFumaca = Obj("Explosao", 0f, 0f).AddComponent<ParticleSystem>();
        boss.rastroDeFumaca = Obj("Rastro", 0f, 0f).AddComponent<ParticleSystem>();
        boss.aura = Obj("Aura", 0f, 0f).AddComponent<SpriteRenderer>();
        boss.clarao = Obj("Clarao", 0f, 0f).AddComponent<SpriteRenderer>();
        boss.cruz = Cruz();
        // Two reinforcement arenas, both at x 40: one pistoleiro alone, then one pistoleiro with
        // one espadachim; each builds its own enemy prefabs.
        boss.reforcos = new[] { Arena("Reforco1", 40f, food, new[] { (1, 0) }), Arena("Reforco2", 40f, food, new[] { (1, 1) }) };
    }

    // GameManager with its managers and HUD, HitContagem, Prego and the camera.
    static GameManager Common(float x, float left, float right)
    {
        // The GameManager object carries the GameManager, EnemyManager and HUDManager and is the
        // parent of the HUDs, combo, icon and final objects.
        GameObject gmo = Obj("GameManager", 0f, 0f);
        GameManager gm = gmo.AddComponent<GameManager>();
        gm.enemyManager = gmo.AddComponent<EnemyManager>();
        gm.HUDManager = gmo.AddComponent<HUDManager>();
        gm.HUDManager.hudPlayer = Hud("HudPlayer", gmo, "CHICO PREGO");
        gm.HUDManager.hudEnemy = Hud("HudEnemy", gmo, "");
        GameObject combo = Obj("Combo", 0f, 0f, gmo);
        gm.comboController = combo.AddComponent<ComboController>();
        gm.comboController.comboText = combo.AddComponent<Text>();
        // The "let's go" icon and the final object start inactive.
        gm.letsGoIcon = Obj("LetsGo", 0f, 0f, gmo, active: false);
        gm.final = Obj("Final", 0f, 0f, gmo, active: false);
        // The floor's Y range kept by GameManager, from -5.5 up to -0.6.
        gm.minY = -5.5f;
        gm.maxY = -0.6f;

        GameObject p = Obj("Prego", x, -3f, tag: "Player");
        p.AddComponent<SpriteRenderer>();
        Animator anim = p.AddComponent<Animator>();
        // pregoIdle comes first and is the default; pregoMorte loops, so its ActivateGameOver
        // event at 1.4 s fires again every 1.5 s until the scene changes.
        anim.runtimeAnimatorController = Controller(
            ("pregoIdle", Clip("pregoIdle", 1f, true)), ("pregoWalk", Clip("pregoWalk", 0.6f, true)),
            ("pregoAtk1", Punch("pregoAtk1", 0)), ("pregoAtk2", Punch("pregoAtk2", 0)), ("pregoAtk3", Punch("pregoAtk3", 1)),
            ("pregoEsquiva", Clip("pregoEsquiva", 0.5f, false, (0.45f, "LiberaAtaque", 0))),
            ("pregoDano", Clip("pregoDano", 0.4f, false, (0.35f, "LiberaAtaque", 0))),
            ("pregoMorte", Clip("pregoMorte", 1.5f, true, (1.4f, "ActivateGameOver", 0))));
        // Each Ataque trigger moves idle or walk to pregoAtk1, then on to pregoAtk2 and pregoAtk3;
        // the dodge is reached only from idle, and Morreu works from any state.
        Transitions(p, (null, "pregoMorte", "Morreu"), ("pregoIdle", "pregoAtk1", "Ataque"), ("pregoWalk", "pregoAtk1", "Ataque"),
            ("pregoAtk1", "pregoAtk2", "Ataque"), ("pregoAtk2", "pregoAtk3", "Ataque"), ("pregoIdle", "pregoEsquiva", "Esquiva"));
        Walk(p, "pregoIdle", "pregoWalk", "Andando");
        PlayerController pc = p.AddComponent<PlayerController>();
        pc.myName = "CHICO PREGO";
        pc.speed = 4f;
        pc.damageTime = 0.5f;
        pc.characterProperties = new CharacterProperties { maxHP = 10, currentHP = 10 };
        pc.SomDano = Sound(p, "dano");
        pc.SomdoAtk = Sound(p, "soco");
        pc.ListaSonsDeAtk = new() { new AudioClip { name = "leve" }, new AudioClip { name = "pesado" }, new AudioClip { name = "especial" } };
        p.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // Three light attacks: the first two deal 1 and the third 2, each with 0 animationSeconds
        // and a 0.6 connect time.
        CombatController cc = Fighter(p, 0.6f, ("pregoAtk1", 1f, 0f), ("pregoAtk2", 1f, 0f), ("pregoAtk3", 2f, 0f));
        // Finds the Atk hitbox child that Fighter has just created.
        AtkSound sound = cc.transform.Find("Atk").gameObject.AddComponent<AtkSound>();
        // Both animator fields point at Prego's own Animator.
        sound.Animacao = anim;
        sound.EnemyAnim = anim;
        sound.ListSonsAtk = new() { Sound(sound.gameObject, "atk1"), Sound(sound.gameObject, "atk2"), Sound(sound.gameObject, "atk3") };
        gm.Players.Add(pc);

        GameObject hco = Obj("HitContagem", 0f, 0f, tag: "HitContagem");
        HitContagem hc = hco.AddComponent<HitContagem>();
        hc.player = pc;
        hc.hit = Obj("Hit", 0f, 0f, hco);
        // The status line reads the hit count from this TMP_Text.
        hc.text = hc.hit.AddComponent<TMP_Text>();
        hc.BarraPoder = Obj("BarraPoder", 0f, 0f, hco);
        // The power bar starts 120 wide; the status line prints its width divided by 4.
        hc.BarraPoder.AddComponent<Image>().rectTransform.sizeDelta = new Vector2(120, 30);

        GameObject cam = Obj("Main Camera", x, -1.2f, tag: "MainCamera");
        // Obj puts every object at z 0, so the camera is moved back to z -10 afterwards; the
        // virtual camera below gets the same.
        cam.transform.position = new Vector3(x, -1.2f, -10f);
        cam.AddComponent<Camera>();
        // Xango is an inactive child of the camera, so it moves with the view; its PoderRaio child
        // sits 10 ahead along z with a 20.5 by 11.5 trigger box.
        hc.Xango = Obj("Xango", 0f, 0f, cam, active: false);
        hc.PoderRaio = Obj("PoderRaio", 0f, 0f, hc.Xango);
        hc.PoderRaio.transform.localPosition = new Vector3(0f, 0f, 10f);
        hc.PoderRaio.AddComponent<PoderRaio>();
        Box(hc.PoderRaio, 20.5f, 11.5f, true);
        GameObject vcam = Obj("CM vcam", x, -1.2f);
        vcam.transform.position = new Vector3(x, -1.2f, -10f);
        // The virtual camera follows Prego, and LimiteCenario gets the stage's left and right
        // bounds with -7 below and 5 above.
        vcam.AddComponent<CinemachineVirtualCamera>().Follow = p.transform;
        LimiteCenario limite = vcam.AddComponent<LimiteCenario>();
        (limite.esquerda, limite.direita, limite.baixo, limite.topo) = (left, right, -7f, 5f);
        return gm;
    }

    static ControlaWave Arena(string name, float x, GameObject food, (int pistoleiros, int espadachins)[] ondas)
    {
        ControlaWave arena = Obj(name, x, -3f).AddComponent<ControlaWave>();
        foreach (var (p, e) in ondas) arena.ondas.Add(new ControlaWave.Onda { pistoleiros = p, espadachins = e });
        // At most two enemies of a wave on screen at once.
        arena.maxNaTela = 2;
        // Every Arena call builds new enemy prefabs, so no two arenas share them.
        arena.prefabPistoleiro = Enemy("Pistoleiro", true);
        arena.prefabEspadachim = Enemy("Espadachin", false);
        arena.oferenda = food;
        return arena;
    }

    static GameObject Enemy(string name, bool pistoleiro)
    {
        GameObject g = Host.Prefab(Obj(name, 0f, 0f, tag: "Enemy"));
        // "Pistoleiro" gives "pistoleiroAtk" and "Espadachin" gives "espadachinAtk", the state and
        // hitbox clip of its melee attack.
        string atk = name.ToLower() + "Atk";
        g.AddComponent<SpriteRenderer>();
        // Both kinds get the pistoleiroTiro state; IDLE is the default, and DEATH calls
        // DestroyGameObject at 0.8 s, its full length.
        g.AddComponent<Animator>().runtimeAnimatorController = Controller(
            ("IDLE", Clip("IDLE", 1f, true)), ("WALK", Clip("WALK", 0.6f, true)), ("DAMAGE", Clip("DAMAGE", 0.3f)),
            ("DEATH", Clip("DEATH", 0.8f, false, (0.8f, "DestroyGameObject", 0))), (atk, Hitbox(Clip(atk, 0.6f), "Atk", 0.25f, 0.4f)),
            ("pistoleiroTiro", Clip("pistoleiroTiro", 0.8f, false, (0.3f, "InstantiateBullet", 0))));
        NPCBehavior npc = pistoleiro ? g.AddComponent<PistoleiroBehavior>() : g.AddComponent<EspadachinBehavior>();
        npc.speed = 2f;
        npc.damageTime = 0.4f;
        npc.characterProperties = new CharacterProperties { maxHP = 2, currentHP = 2 };
        g.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
        // One light attack dealing 1 with 0.6 animationSeconds.
        CombatController cc = Fighter(g, 0.6f, (atk, 1f, 0.6f));
        if (pistoleiro)
        {
            cc.isRanged = true;
            // Bullets start from the Cano child at local (0.6, 0.3).
            cc.shootOrigin = Obj("Cano", 0.6f, 0.3f, g).transform;
            cc.shootPrefab = Bullet();
            // The ranged attack plays pistoleiroTiro, whose InstantiateBullet event comes at 0.3 s
            // of its 0.8 s.
            Get<ATKsConfig>(cc, "ATKsConfig").RangedAtks.Add(new ATKProperties { Damage = 1f, AnimationClip = "pistoleiroTiro", animationSeconds = 0.8f });
            ((PistoleiroBehavior)npc).FeedDano = Obj("FeedDano", 0f, 1f, g, active: false);
            ((PistoleiroBehavior)npc).FeedDano.AddComponent<Desaparece>();
        }
        return g;
    }

    // The CombatController's sound, light attacks and its Atk hitbox child.
    static CombatController Fighter(GameObject g, float connectTime, params (string clip, float damage, float seconds)[] light)
    {
        // The CombatController is read here, not added.
        CombatController cc = g.GetComponent<CombatController>();
        cc.audioSource = g.AddComponent<AudioSource>();
        cc.connectTime = connectTime;
        // Get returns the same LightAtks list on each pass, so attacks are appended in the order
        // given; each gets an AudioClip named after its state.
        foreach (var (clip, damage, seconds) in light)
            Get<ATKsConfig>(cc, "ATKsConfig").LightAtks.Add(new ATKProperties { Damage = damage, AnimationClip = clip, animationSeconds = seconds, audioClip = new AudioClip { name = clip } });
        // The Atk child is a tagged, inactive 1 by 0.6 trigger 0.9 ahead on x; "Atk" is the path
        // the Hitbox curves switch on.
        Box(Obj("Atk", 0.9f, 0f, g, "Atk", false), 1f, 0.6f, true);
        return cc;
    }

    static GameObject Bullet()
    {
        GameObject g = Host.Prefab(Obj("Bala", 0f, 0f));
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Rigidbody2D>();
        Box(g, 0.3f, 0.2f, true);
        g.AddComponent<BulletController>().speed = 10f;
        return g;
    }

    static GameObject Food()
    {
        GameObject g = Host.Prefab(Obj("Comida", 0f, 0f));
        g.AddComponent<SpriteRenderer>();
        Box(g, 0.8f, 0.8f, true);
        g.AddComponent<FoodController>().HP = 5f;
        return g;
    }

    static CruzCadente Cruz()
    {
        GameObject g = Host.Prefab(Obj("CruzCadente", 0f, 0f));
        CruzCadente cruz = g.AddComponent<CruzCadente>();
        cruz.cruz = Obj("Cruz", 0f, 0f, g).AddComponent<SpriteRenderer>();
        cruz.marca = Obj("Marca", 0f, 0f, g).AddComponent<SpriteRenderer>();
        cruz.feixe = Obj("Feixe", 0f, 0f, g).AddComponent<SpriteRenderer>();
        // The mark and the beam share one yellowish colour with alpha 0.8.
        cruz.marca.color = cruz.feixe.color = new Color(1f, 0.9f, 0.5f, 0.8f);
        cruz.poeira = Obj("Poeira", 0f, 0f, g).AddComponent<ParticleSystem>();
        cruz.fumaca = Obj("Fumaca", 0f, 0f, g).AddComponent<ParticleSystem>();
        return cruz;
    }

    static HUDElement Hud(string name, GameObject parent, string text)
    {
        HUDElement hud = Obj(name, 0f, 0f, parent).AddComponent<HUDElement>();
        hud.healthBar = hud.gameObject.AddComponent<Image>();
        hud.hudText = hud.gameObject.AddComponent<Text>();
        hud.hudText.text = text;
        return hud;
    }

    static AudioSource Sound(GameObject g, string clip)
    {
        AudioSource source = g.AddComponent<AudioSource>();
        source.clip = new AudioClip { name = clip };
        return source;
    }

    static GameObject Obj(string name, float x, float y, GameObject parent = null, string tag = "Untagged", bool active = true)
    {
        // The parent is set with worldPositionStays false and the position is written afterwards,
        // so x and y are relative to the parent, or world values with no parent; activation comes
        // last.
        var g = new GameObject(name) { tag = tag };
        g.transform.SetParent(parent?.transform, false);
        g.transform.localPosition = new Vector3(x, y, 0f);
        g.SetActive(active);
        return g;
    }

    public static BoxCollider2D Box(GameObject g, float w, float h, bool trigger)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return box;
    }

    static AnimationClip Clip(string name, float length, bool loop = false, params (float time, string function, int arg)[] events)
    {
        var clip = new AnimationClip { name = name, length = length, isLooping = loop };
        foreach (var (time, function, arg) in events) clip.AddEvent(new AnimationEvent { time = time, functionName = function, intParameter = arg });
        return clip;
    }

    // Prego's punch: picks the attack, opens the hitbox, then frees the next press.
    static AnimationClip Punch(string name, int sound) =>
        Hitbox(Clip(name, 0.4f, false, (0.05f, "AtaqueLeve", sound), (0.3f, "LiberaAtaque", 0)), "Atk", 0.1f, 0.2f);

    static AnimationClip Hitbox(AnimationClip clip, string child, float on, float off)
    {
        // With the stepped Evaluate the child is active for on ≤ t < off: for Punch, from 0.1 s
        // until 0.2 s.
        clip.SetCurve(child, typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(on, 1f), new Keyframe(off, 0f)));
        return clip;
    }

    static RuntimeAnimatorController Controller(params (string state, AnimationClip clip)[] states)
    {
        // The first state added becomes the default.
        var controller = new RuntimeAnimatorController();
        foreach (var (state, clip) in states) controller.AddState(state, clip);
        return controller;
    }

    static void Transitions(GameObject g, params (string from, string to, string trigger)[] transitions)
    {
        // The Animator and its controller must already be set on g.
        foreach (var (from, to, trigger) in transitions) g.GetComponent<Animator>().runtimeAnimatorController.AddTransition(from, to, trigger);
    }

    // Idle to walk while the bool is on, and back.
    static void Walk(GameObject g, string idle, string walk, string boolName)
    {
        g.GetComponent<Animator>().runtimeAnimatorController.AddTransition(idle, walk, boolName, true);
        g.GetComponent<Animator>().runtimeAnimatorController.AddTransition(walk, idle, boolName, false);
    }

    // Private [SerializeField] fields are what the Inspector sets in the engine.
    static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
}
