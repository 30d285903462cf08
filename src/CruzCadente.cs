/*
 * A Start coroutine steps the cross through its phases in order: a flickering warning light with
 * the cross hidden, an accelerating drop, one damage check at impact, a flash and wobble, then a
 * fade-out and a delayed destroy. Luz scales the light sprites' Awake alphas, and Altura offsets
 * the cross from its resting local height. Acertar tests every player's foot point against a box
 * around the landing spot.
 */
using UnityEngine;

/// <summary>
/// Um círculo de luz aparece no chão e, na hora em que pousa, a cruz é
/// fincada bem ali. A luz é o que avisa por onde ela vai cair; para esquivar
/// basta se afastar dela antes de ela cravar.
/// </summary>
public class CruzCadente : MonoBehaviour
{
    [Header("Partes")]
    public SpriteRenderer cruz;
    public SpriteRenderer marca;
    public SpriteRenderer feixe;
    public ParticleSystem poeira;
    public ParticleSystem fumaca;

    [Header("Queda")]
    public float aviso = 0.9f;
    public float altura = 16f;
    public float tempoQueda = 0.35f;
    public float fincada = 0.7f;

    [Header("Golpe")]
    public float dano = 1f;
    public Vector2 alcance = new Vector2(1f, 0.6f);

    private Color corMarca;
    private Color corFeixe;
    private float alturaPousada;

    private void Awake()
    {
        corMarca = marca.color;
        corFeixe = feixe.color;
        alturaPousada = cruz.transform.localPosition.y;

        // Lower on screen draws in front: y = -2.3 gives 1023, so the beam is 1022, the cross
        // 1023, the dust 1024 and the smoke 1025, while the ground mark stays below them at 800.
        int ordem = 1000 + Mathf.RoundToInt(transform.position.y * -10);
        marca.sortingOrder = 800;
        feixe.sortingOrder = ordem - 1;
        cruz.sortingOrder = ordem;
        poeira.GetComponent<Renderer>().sortingOrder = ordem + 1;
        fumaca.GetComponent<Renderer>().sortingOrder = ordem + 2;
    }

    private System.Collections.IEnumerator Start()
    {
        cruz.enabled = false;

        // Aviso: a luz cresce e treme
        // An aviso of zero makes the step infinite, so that phase lasts a single frame instead of
        // failing.
        for (float t = 0f; t < 1f; t += Time.deltaTime / aviso)
        {
            // The flicker multiplier runs between 0.5 and 1: at t = 0.5, sin(11) is about -1,
            // giving 0.5 × 0.5 = 0.25.
            Luz(t * (0.75f + 0.25f * Mathf.Sin(t * 22f)));
            yield return null;
        }

        cruz.enabled = true;

        // A queda, ganhando velocidade até cravar (ease-in, sem ressalto)
        for (float t = 0f; t < 1f; t += Time.deltaTime / tempoQueda)
        {
            // Ease-in: with altura 16, the cross is still 12 up at t = 0.5, so three quarters of
            // the drop happen in the second half.
            Altura(altura * (1f - t * t));
            yield return null;
        }

        // The loops stop just short of t = 1, so the cross is snapped to rest before the hit is
        // checked.
        Altura(0f);
        poeira.Play();
        Acertar();

        // Fincada: a luz abre num clarão e uma vibração curta
        for (float t = 0f; t < 1f; t += Time.deltaTime / fincada)
        {
            // The clamp in Luz holds the light at full until t = 0.375, when 1.6 × (1 - t) drops
            // below 1.
            Luz(1.6f * (1f - t));
            cruz.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(t * 40f) * 5f * (1f - t));
            yield return null;
        }

        fumaca.Play();
        marca.enabled = false;
        feixe.enabled = false;

        // A cruz fica cravada por um instante e some
        for (float t = 0f; t < 1f; t += Time.deltaTime / 0.35f)
        {
            cruz.color = new Color(1f, 1f, 1f, 1f - t);
            yield return null;
        }
        cruz.enabled = false;

        Destroy(gameObject, 2f);
    }

    private void Luz(float forca)
    {
        forca = Mathf.Clamp01(forca);
        marca.color = new Color(corMarca.r, corMarca.g, corMarca.b, corMarca.a * forca);
        feixe.color = new Color(corFeixe.r, corFeixe.g, corFeixe.b, corFeixe.a * forca);
    }

    private void Altura(float y)
    {
        cruz.transform.localPosition = new Vector3(0f, alturaPousada + y, 0f);
    }

    private void Acertar()
    {
        foreach (PlayerController jogador in GameManager._gameManager.Players)
        {
            if (jogador == null) continue;
            Vector2 pe = PadreBoss.PeDoJogador(jogador);
            Vector2 distancia = pe - (Vector2)transform.position;
            // Each cross checks each player once: a foot at (3.5, -2) against a cross at (3, -2.3)
            // gives offsets of 0.5 and 0.3, inside the default 1 by 0.6 box.
            if (Mathf.Abs(distancia.x) <= alcance.x && Mathf.Abs(distancia.y) <= alcance.y)
            {
                jogador.RecieveDamageBoss(dano);
            }
        }
    }
}
