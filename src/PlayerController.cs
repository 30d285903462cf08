/*
 * Player character. While time is not frozen, it reads movement and button input through Entrada
 * each frame, drives the Animator and gates actions on the animator's state. Movement stops while
 * the animator is in or heading into an attack, dodge, hurt or death state, and for 0.1 s after a
 * press. Presses are accepted again only after LiberaAtaque. Every kind of incoming damage passes
 * through PodeLevarDano, which grants 0.9 s of invulnerability that Piscar shows as a red tint and
 * then a blink. The attack methods forward to CombatController and play sounds from
 * ListaSonsDeAtk.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerController : Character
{
    private Animator Animacao;
    public AudioSource SomAtk;
    [Header("DANO")]
    public AudioSource SomDano;
    [Header("AtaqueSom")]
    public AudioSource SomdoAtk;
    public List<AudioClip> ListaSonsDeAtk; // 0 = leve, 1 = médio/pesado, 2 = especial
    public bool mobileControl;


    /// <summary>
    /// Cleared by Parar on each punch or dodge and set again only by LiberaAtaque. It also gates
    /// the power button read in Attack.
    /// </summary>
    private bool podeAtacar = true;
    private const float TempoInvulneravel = 0.9f; // tempo da invulnerabilidade pós-golpe
    /// <summary>
    /// Time until which all damage is ignored, set by PodeLevarDano.
    /// </summary>
    private float invulneravelAte = 0f;
    /// <summary>
    /// Keeps movement stopped for 0.1 s after a press, before the animator reports the triggered
    /// state.
    /// </summary>
    private float paradoAte = 0f;
    /// <summary>
    /// Allows a single hurt sound until LiberaAtaque re-arms it.
    /// </summary>
    private bool podeSomDano = true;
    private SpriteRenderer desenho;    

    // -----------------------------------------------------------
    // MOVE INPUT (agora separado do Input.GetAxisRaw)
    // -----------------------------------------------------------
    public float hAxis;
    public float vAxis;


    private void Awake()
    {
        mobileControl = Plataforma.Celular;
    }

    void Start()
    {
        base.Start();
        myHUD = GameManager._gameManager.HUDManager.hudPlayer;

        Animacao = GetComponent<Animator>();
        desenho = GetComponent<SpriteRenderer>();
    }

    static readonly int EstadoDano = Animator.StringToHash("pregoDano");
    static readonly int EstadoEsquiva = Animator.StringToHash("pregoEsquiva");
    /// <summary>
    /// Animator states that freeze movement; Parado checks membership by hash.
    /// </summary>
    static readonly int[] EstadosParado = {
        Animator.StringToHash("pregoAtk1"),
        Animator.StringToHash("pregoAtk2"),
        Animator.StringToHash("pregoAtk3"),
        EstadoDano,
        EstadoEsquiva,
        Animator.StringToHash("pregoMorte")
    };

    void Update()
    {
        base.Update();

        // Congelado via Time.timeScale (cutscenes): não há entrada, movimento nem física válidos.
        if (Time.timeScale == 0f) return;

        Move();
        Attack();
        Piscar();
        
    }

    void OnCollisionStay2D(Collision2D colisao)
    {
    }

    void Move()
    {
        if (!isDead() && !Parado())
        {
            Vector2 entradaMove = Entrada.Mover(mobileControl);

            hAxis = entradaMove.x * speed;
            vAxis = entradaMove.y * speed;

            if (hAxis > 0f)
            {
                FaceRight();
                myState = CharacterStates.WALK;
            }
            else if (hAxis < 0f)
            {
                FaceLeft();
                myState = CharacterStates.WALK;
            }
            else if (hAxis == 0f)
            {
                myState = CharacterStates.IDLE;
            }

            if (Mathf.Abs(vAxis) > 0f)
            {
                myState = CharacterStates.WALK;
            }

            // The input is normalized and then scaled by speed, so diagonals are not faster. An
            // input of (1,1) gives about (0.707, 0.707)·speed, and zero input stays zero.
            myBody.linearVelocity = new Vector2(hAxis, vAxis).normalized * speed;
        }
        else
        {
            // ao apanhar, ataque ou esquiva para de deslizar
            myBody.linearVelocity = Vector2.zero;
        }

        // Andando follows the actual velocity, so it is also false while Parado holds the body
        // still.
        if (myBody.linearVelocity == Vector2.zero)
        {
            Animacao.SetBool("Andando", false);
        }
        else
        {
            Animacao.SetBool("Andando", true);
        }
    }

    // hash do estado atual (em transição, o de destino): comparar com os hashes cacheados
    // evita o GetCurrentAnimatorStateInfo().IsName(string), que recalcularia o hash da string a cada chamada
    int EstadoAtual()
    {
        // During a transition this reports the destination state, so a triggered attack counts as
        // Parado as soon as its transition begins.
        return Animacao.IsInTransition(0)
            ? Animacao.GetNextAnimatorStateInfo(0).shortNameHash
            : Animacao.GetCurrentAnimatorStateInfo(0).shortNameHash;
    }

    // ATAQUE, ESQUIVA OU DANO TRAVAM O MOVIMENTO: ESTADO PARADO
    bool Parado()
    {
        return Time.time < paradoAte || System.Array.IndexOf(EstadosParado, EstadoAtual()) >= 0;
    }

    // PODE AGIR: ESTAR VIVO E FORA DO DANO (IGNORA O ESTADO DE ATAQUE)
    bool PodeAgir()
    {
        // The attack state is not checked, so a press during an attack is accepted once podeAtacar
        // is back.
        return podeAtacar && !isDead() && EstadoAtual() != EstadoDano;
    }

    void Parar()
    {
        podeAtacar = false;
        paradoAte = Time.time + 0.1f;
        myBody.linearVelocity = Vector2.zero;
    }

    void Piscar()
    {
        if (desenho == null) return; // sem SpriteRenderer não há o que piscar
        Color cor = Color.white;
        float invulneravel = invulneravelAte - Time.time;
        if (!isDead() && invulneravel > 0f)
        {
            // During the first 0.12 s of the 0.9 s window the sprite is tinted red.
            if (invulneravel > 0.78f)
            {
                cor = new Color(1f, 0.45f, 0.4f); // vermelho: 'foi' o golpe
            }
            else
            {
                // After the red phase the alpha switches every 0.08 s. With 0.5 s left, Repeat
                // gives 0.02, so the sprite is opaque; with 0.42 s left it gives 0.1, so alpha is
                // 0.45.
                cor.a = Mathf.Repeat(invulneravel, 0.16f) > 0.08f ? 0.45f : 1f; // piscar: 'acabou'
            }
        }
        desenho.color = cor;
    }

    void Attack()
    {
        if (Entrada.Ataque)
        {
            BtSoco();
        }

        if (Entrada.Esquiva)
        {
            BtEscudo();
        }

        if (Entrada.Poder && podeAtacar)
        {
            BtPoder();
        }
    }

    // (PELA INPUT MANAGER)
    public void BtSoco()
    {
        if (!PodeAgir()) return;

        Animacao.SetTrigger("Ataque");
        Parar();
    }

    public void BtEscudo()
    {
        // A dodge starts only while the body is standing still.
        if (PodeAgir() && myBody.linearVelocity == Vector2.zero)
        {
            Animacao.SetTrigger("Esquiva");
            Parar();
        }
    }

    public void BtPoder()
    {
        // LiberarXango itself decides whether the bar is full. This needs an object tagged
        // HitContagem.
        GameObject.FindGameObjectWithTag("HitContagem").GetComponent<HitContagem>().LiberarXango();
    }


    public void LiberaAtaque()
    {
        podeAtacar = true;
        podeSomDano = true;    // libera o som de dano só depois do processamento do golpe (ou dos 2 ao mesmo tempo)
    }

    public void AtaqueLeve(int tipo)
    {
        combatController.DoAttackMelee(ATKType.LIGHT);
        // Values of tipo outside ListaSonsDeAtk are ignored by TocarSomDeAtk.
        TocarSomDeAtk(tipo);
    }

    public void AtaqueMedio()
    {
        combatController.DoAttackMelee(ATKType.MEDIUM);
    }

    public void AtaquePesado()
    {
        combatController.DoAttackMelee(ATKType.HEAVY);
    }

    public override void RecieveDamage(ATKProperties atk)
    {
        if (PodeLevarDano())
        {
            base.RecieveDamage(atk);
        }
    }

    public override void RecieveDamagePoder(float dano)
    {
        if (PodeLevarDano())
        {
            base.RecieveDamagePoder(dano);
        }
    }

    public override void RecieveDamageBoss(float dano)
    {
        if (PodeLevarDano())
        {
            base.RecieveDamageBoss(dano);
        }
    }

    /// <summary>
    /// Passing the check also opens the invulnerability window. A hit at t=3 means every damage
    /// call is refused until t=3.9.
    /// </summary>
    bool PodeLevarDano()
    {
        if (isDead() || Time.time < invulneravelAte)
        {
            return false;
        }

        invulneravelAte = Time.time + TempoInvulneravel;
        return true;
    }

    public override void AnimacaoDano()
    {
        LeveiDano();
        // Clearing pending triggers stops a buffered attack or dodge from firing after the hurt
        // animation.
        Animacao.ResetTrigger("Ataque");
        Animacao.ResetTrigger("Esquiva");
        Animacao.ResetTrigger("Dano");
        // não interrompe a esquiva: o i-frame nasce do impacto, e o hit travado faz o Dano chegar no meio dela
        if (EstadoAtual() != EstadoEsquiva)
        {
            Animacao.Play(EstadoDano, 0, 0f); // aba o ataque em curso: a pancada e o dano tocam junto
        }
    }

    /// <summary>
    /// Left empty, so the state change in CombatController.DoAttack has no visible effect on the
    /// player.
    /// </summary>
    public override void ChangeAnimationState(string animation)
    {
    }

    // MORTE
    public override void DoDeath()
    {
        // Devagar na morte
        Time.timeScale = 0.5f;

        // Halving timeScale slows the game without the freeze check in Update stopping input
        // handling.
        base.DoDeath();
        Animacao.SetTrigger("Morreu");
    }

    public void ActivateGameOver()
    {
        GameManager._gameManager.GoToGameOver();
    }

    // SONS DO PLAYER

    public override void LeveiDano()
    {
        if (podeSomDano) // continua num só dano
        {
            podeSomDano = false; 
            if (SomDano != null)
            {
                SomDano.Play(); // toca o som de dano de uma vez
            }
        }
    }

    public void SomAtkPlayer()
    {
    }

    public void SomAtkPlayerPrego(int tipo) // som do soco do prego
    {
        TocarSomDeAtk(tipo);
    }

    private void TocarSomDeAtk(int tipo)
    {
        // Skips playback when there is no source or the index is out of range.
        if (SomdoAtk == null || tipo < 0 || tipo >= ListaSonsDeAtk.Count) return;
        SomdoAtk.clip = ListaSonsDeAtk[tipo];
        SomdoAtk.Play();
    }
}
