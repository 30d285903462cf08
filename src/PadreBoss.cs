/*
 * Runs the boss on three independent clocks. Update chases and picks attacks by distance to Prego;
 * a Time.time deadline or a streak of hits starts the VirarFumaca coroutine; and ChuvaDeCruzes
 * spawns CruzCadente waves for the whole life of the object. The sumido flag is the shared gate:
 * while it is true, Update does nothing and the collider is off, so no hits, streaks or new
 * vanishes happen. forcaDaLuz is raised by the vanish and cross routines and decayed every
 * LateUpdate by Iluminar. Health is read as the ratio Vida(), which drives the HUD bar, the
 * reinforcement thresholds, the cross count and the faster timers below 35%.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Chefe final: o padre.
/// Segue o jogador e ataca; de tempos em tempos, ou depois de muitos golpes
/// seguidos, some numa explosão de fumaça e surge de novo do outro lado do
/// jogador. Também faz cair cruzes em volta dele e chama reforços quando a
/// vida cai para 70% e 35%.
/// </summary>
[RequireComponent(typeof(CombatController), typeof(SetSortingOrder))]
public class PadreBoss : MonoBehaviour
{
    [Header("Elements")]
    public HUDElement myHUD;
    public float vidaPadre = 100f;
    public GameObject Prego;
    public Animator Anim;
    public Character character;
    public SetSortingOrder sortingOrder;
    public float velocidade = 0.6f;

    [Header("Reforços")]
    [Tooltip("Ondas chamadas quando a vida cai para 70% e 35%")]
    public ControlaWave[] reforcos;
    private float vidaMaxima;

    [Header("Fumaça (some e reaparece)")]
    [Tooltip("Segundos entre um sumiço e outro")]
    public float intervaloFumaca = 9f;
    [Tooltip("Golpes seguidos que fazem o padre fugir em fumaça")]
    public int golpesParaFugir = 5;
    public float distanciaAoSurgir = 6f;
    [Tooltip("Área do chão em que ele pode surgir")]
    public Vector2 limiteX = new Vector2(21f, 57.5f);
    public Vector2 limiteY = new Vector2(-5.5f, -0.6f);
    public ParticleSystem explosaoDeFumaca;
    public ParticleSystem rastroDeFumaca;
    public GameObject ataque;

    [Header("Luz")]
    public SpriteRenderer aura;
    public SpriteRenderer clarao;

    [Header("Chuva de cruzes")]
    public CruzCadente cruz;
    public float intervaloCruzes = 8f;
    public float intervaloEntreCruzes = 0.3f;

    public string myName = "Padre Bene";

    private SpriteRenderer desenho;
    private Collider2D corpo;
    private PlayerController jogador;

    private bool sumido;
    private int golpesSeguidos;
    private float ultimoGolpe;
    private float proximoSumico;

    // Quanto de “acendido” está a aura neste exato momento (0 apagada, 1+ cheio)
    private float forcaDaLuz;
    private Color corAura;
    private Color corClarao;

    /// <summary>
    /// Paired by index with reforcos; extra entries in either array are ignored.
    /// </summary>
    private static readonly float[] vidaDosReforcos = { 0.7f, 0.35f };

    void Start()
    {
        vidaMaxima = vidaPadre;
        character = this.GetComponent<Character>();
        Anim = this.GetComponent<Animator>();
        desenho = this.GetComponent<SpriteRenderer>();
        corpo = GetComponent<Collider2D>();
        // Prego's transform drives chasing and facing, while this PlayerController gives the foot
        // point used for placement and for the crosses.
        jogador = Prego.GetComponent<PlayerController>();

        corAura = aura.color;
        corClarao = clarao.color;
        proximoSumico = Time.time + intervaloFumaca;

        StartCoroutine(ChuvaDeCruzes());
    }

    // Update is called once per frame
    void Update()
    {
        if (sumido) return;

        Seguir();

        // StartCoroutine runs VirarFumaca up to its first yield at once, so sumido is already true
        // on the next frame and only one vanish starts.
        if (Time.time >= proximoSumico)
            StartCoroutine(VirarFumaca());
    }

    /// <summary>
    /// Depois que o jogador já se mexeu naquele quadro: a luz nunca fica
    /// presa atrás do corpo.
    /// </summary>
    private void LateUpdate()
    {
        Iluminar();
    }

    #region movimento

    private void Seguir()
    {
        // Distance bands: at 15 units he walks, at 8 he triggers Atk2, at 2 he picks Atk1 or Atk2,
        // and at 0.5 he triggers Atk1. Triggers are set again every frame he stays inside a band.
        if (Distancia() >= 12.0f)
        {
            transform.position = Vector3.MoveTowards(transform.position, Prego.transform.position, velocidade * Time.deltaTime);
            Anim.SetBool("Andar", true);
        }
        else if (Distancia() < 12.0f && Distancia() >= 4.0f)
        {
            Anim.SetBool("Andar", false);
            Anim.SetTrigger("Atk2");
        }
        else if (Distancia() < 4.0f && Distancia() >= 1.0f)
        {
            Anim.SetBool("Andar", false);
            // The integer Range excludes 10, so 8 of the values 0 to 9 give Atk1, 80% of the time.
            if (Random.Range(0, 10) < 8)
                Anim.SetTrigger("Atk1");
            else
                Anim.SetTrigger("Atk2");
        }
        else
        {
            Anim.SetBool("Andar", false);
            Anim.SetTrigger("Atk1");
        }

        // Facing updates only beyond 3 units, so he doesn't flip while the player crosses over him
        // at close range.
        if (Distancia() > 3.0f)
            Lado();
    }

    private float Distancia()
    {
        return Vector2.Distance(transform.position, Prego.transform.position);
    }

    private void Lado()
    {
        if (transform.position.x > Prego.transform.position.x)
            transform.localScale = new Vector3(1, 1, 1);
        else
            transform.localScale = new Vector3(-1, 1, 1);
    }

    /// <summary>De 1 (cheio) a 0: a conta que os reforços usam.</summary>
    private float Vida() => vidaPadre / vidaMaxima;

    private bool Furioso() => Vida() <= 0.35f;

    /// <summary>Onde fica o pé do jogador: as luzes pousam ali.</summary>
    public static Vector2 PeDoJogador(PlayerController jogador)
    {
        Vector2 ponto = jogador.transform.position;
        // A player at (30, -3) with right.x 1 gives (29.4, -2.2); with right.x -1 it gives (30.6,
        // -2.2).
        return new Vector2(ponto.x - 0.6f * jogador.transform.right.x, ponto.y + 0.8f);
    }

    #endregion

    #region fumaça

    /// <summary>
    /// Some numa explosão de fumaça, atravessa a arena em outra nuvem e
    /// reaparece do outro lado do jogador. O “desaparecer” de verdade é feito com
    /// transparência: com o corpo invisível ninguém consegue vê-lo nem acertá-lo.
    /// </summary>
    private IEnumerator VirarFumaca()
    {
        sumido = true;
        // With the collider off there are no trigger hits, and so no damage or streaks, until he
        // is back.
        corpo.enabled = false;
        Anim.enabled = false;
        ataque.SetActive(false);

        Fumaca();
        forcaDaLuz = 1f;
        // Yielding the nested IEnumerator waits for the whole 0.35 s fade before moving on.
        yield return Transparencia(1f, 0f, 0.35f);

        // Atravessa a arena por cima, num arco, deixando um rastro de fumaça
        Vector3 saida = Meio();
        EscolherLugar();
        Vector3 chegada = Meio();

        rastroDeFumaca.transform.position = saida;
        rastroDeFumaca.GetComponent<Renderer>().sortingOrder = 2990;
        rastroDeFumaca.Play();

        for (float t = 0f; t < 1f; t += Time.deltaTime / 0.8f)
        {
            float k = Mathf.SmoothStep(0f, 1f, t);
            // SmoothStep eases both ends, and the sine lifts the trail up to 1.5 units at the
            // midpoint, where k = 0.5.
            rastroDeFumaca.transform.position = Vector3.Lerp(saida, chegada, k)
                + Vector3.up * Mathf.Sin(k * Mathf.PI) * 1.5f;
            yield return null;
        }
        rastroDeFumaca.Stop();

        Fumaca();
        forcaDaLuz = 1.4f;
        yield return Transparencia(0f, 1f, 0.4f);

        Anim.enabled = true;
        // Clearing triggers set before vanishing keeps a stale attack from firing as he reappears.
        Anim.ResetTrigger("Atk1");
        Anim.ResetTrigger("Atk2");
        Anim.Play("padreIdle", 0, 0f);
        corpo.enabled = true;

        golpesSeguidos = 0;
        // Counted from reappearance: 9 s normally, 6.3 s at or below 35% health.
        proximoSumico = Time.time + intervaloFumaca * (Furioso() ? 0.7f : 1f);
        sumido = false;
    }

    /// <summary>
    /// No meio do corpo: as partes de efeito são posicionadas por ele em vez do pé.
    /// </summary>
    private Vector3 Meio()
    {
        return transform.position + new Vector3(-transform.localScale.x, 2.8f, 0f);
    }

    /// <summary>Do lado oposto ao jogador, mas só dentro do chão da arena.</summary>
    private void EscolherLugar()
    {
        Vector2 pe = PeDoJogador(jogador);
        // With the foot at x 25 and him at 40, lado is -1, giving 19; that is below 21, so it
        // flips to 31 on his own side.
        float lado = Meio().x > pe.x ? -1f : 1f;

        float x = pe.x + lado * distanciaAoSurgir;
        if (x < limiteX.x || x > limiteX.y)
            x = pe.x - lado * distanciaAoSurgir;
        x = Mathf.Clamp(x, limiteX.x, limiteX.y);

        float y = Mathf.Clamp(pe.y - 0.3f + Random.Range(-0.8f, 0.8f), limiteY.x, limiteY.y);

        float olhando = x > pe.x ? 1f : -1f;
        transform.localScale = new Vector3(olhando, 1f, 1f);
        // Scale follows the side he lands on, as in Lado, and the extra unit pushes him away from
        // the foot, so x can end up to 1 past limiteX.
        transform.position = new Vector3(x + olhando * 1f, y, transform.position.z);
    }

    private void Fumaca()
    {
        explosaoDeFumaca.transform.position = Meio();
        explosaoDeFumaca.GetComponent<Renderer>().sortingOrder = desenho.sortingOrder + 3;
        explosaoDeFumaca.Play();
    }

    private IEnumerator Transparencia(float de, float ate, float tempo)
    {
        for (float t = 0f; t < 1f; t += Time.deltaTime / tempo)
        {
            desenho.color = new Color(1f, 1f, 1f, Mathf.Lerp(de, ate, t));
            yield return null;
        }
        desenho.color = new Color(1f, 1f, 1f, ate);
    }

    /// <summary>
    /// Reacende a aura e o charco: a força some dos dois, devagar, e a aura ainda
    /// pulsa no seu ritmo enquanto ele está visível.
    /// </summary>
    private void Iluminar()
    {
        // Decays by 0.9 per second: the 1.4 burst on reappearing fades out in about 1.6 s.
        forcaDaLuz = Mathf.MoveTowards(forcaDaLuz, 0f, Time.deltaTime * 0.9f);
        float pulso = 0.55f + 0.2f * Mathf.Sin(Time.time * 2.5f);

        aura.transform.position = Meio();
        // The pulse spans 0.35 to 0.75 and is scaled by body alpha, so while he is invisible the
        // aura shows only forcaDaLuz.
        aura.color = new Color(corAura.r, corAura.g, corAura.b,
            Mathf.Clamp01(corAura.a * (pulso * desenho.color.a + forcaDaLuz)));

        // Só aquece a terra quando a magia acende a luz
        clarao.transform.position = Meio() + Vector3.down * 2.6f;
        clarao.color = new Color(corClarao.r, corClarao.g, corClarao.b,
            corClarao.a * Mathf.Clamp01(forcaDaLuz));

        aura.GetComponent<Renderer>().sortingOrder = desenho.sortingOrder - 2;
        clarao.GetComponent<Renderer>().sortingOrder = desenho.sortingOrder - 1;
    }

    #endregion

    #region cruzes

    private IEnumerator ChuvaDeCruzes()
    {
        // The first wave comes after 60% of the interval, 4.8 s by default. The loop runs for the
        // life of the object, including while he is vanished.
        yield return new WaitForSeconds(intervaloCruzes * 0.6f);

        while (true)
        {
            // 3 crosses above 70% health, 5 down to 35%, and 7 at or below 35%.
            int quantas = Vida() > 0.7f ? 3 : (Furioso() ? 7 : 5);
            forcaDaLuz = 1f;

            for (int i = 0; i < quantas; i++)
            {
                Vector2 pe = PeDoJogador(jogador);

                // A cada três, uma cai onde ele está; as outras em volta.
                Vector2 onde = pe;
                // Crosses 0, 3 and 6 land on the foot. The others shift 2 to 9 units left or right
                // and up to 2 vertically, from a foot position read again for each cross.
                if (i % 3 != 0)
                    onde += new Vector2(Random.Range(2f, 9f) * (Random.value < 0.5f ? -1f : 1f),
                                        Random.Range(-2f, 2f));
                onde.x = Mathf.Clamp(onde.x, limiteX.x - 1f, limiteX.y + 1f);
                onde.y = Mathf.Clamp(onde.y, limiteY.x, limiteY.y + 1.2f);

                Instantiate(cruz, new Vector3(onde.x, onde.y, transform.position.z), Quaternion.identity);
                yield return new WaitForSeconds(intervaloEntreCruzes);
            }

            yield return new WaitForSeconds(intervaloCruzes * (Furioso() ? 0.7f : 1f));
        }
    }

    #endregion

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Atk")
        {
            vidaPadre -= 1f;
            // The HitContagem object is looked up by tag on every hit and must exist.
            GameObject.FindGameObjectWithTag("HitContagem").GetComponent<HitContagem>().AcertouGolpe();
            DanoP ();

            // golpes seguidos obrigam o sumiço
            golpesSeguidos = (Time.time - ultimoGolpe) < 2f ? golpesSeguidos + 1 : 1;
            ultimoGolpe = Time.time;

            // vidaPadre > 0 avoids vanishing on the killing hit, whose DanoP has already loaded
            // the next scene.
            if (golpesSeguidos >= golpesParaFugir && !sumido && vidaPadre > 0)
                StartCoroutine(VirarFumaca());
        }
    }

    public void Morreu()
    {
        SceneManager.LoadScene(4);
    }

    public void DanoP()
    {

        float vida = Vida();
        myHUD.healthBar.fillAmount = vida;

        // Death is checked before reinforcements, so the killing hit starts no waves.
        if (vidaPadre <= 0)
        {
            Morreu();
            return;
        }

        // Cada reforço marcado entra no seu limiar dos 70% e dos 35%
        for (int i = 0; reforcos != null && i < reforcos.Length && i < vidaDosReforcos.Length; i++)
        {
            // Called on every hit while at or below a threshold: with vidaMaxima 100, hit 30
            // starts reforcos[0], and from hit 65 on both are called.
            if (reforcos[i] != null && vida <= vidaDosReforcos[i])
                reforcos[i].Iniciar();
        }
    }
}
