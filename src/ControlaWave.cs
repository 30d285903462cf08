/*
 * Runs an arena of enemy waves: the player entering the trigger, or comecarSozinho in Start, calls
 * Iniciar, which raises the back wall and starts the Rodar coroutine. For each wave, Rodar builds
 * a shuffled queue and spawns enemies off-camera on alternating sides, never more than maxNaTela
 * at once. The vivos set tracks live enemies; enemies call MeRemova, and Vivos also prunes
 * destroyed ones. After the last wave, Terminar may leave an offering for a hurt player and
 * destroys the arena, while the static list abertas lets CaminhoLivre check every enabled arena.
 */
using System.Collections.Generic;
using UnityEngine;

/// Fim da arena: ao término das ondas a wave se destrói e o caminho fica livre.
/// Com menos da metade da vida o jogador recebe uma oferenda.
public class ControlaWave : MonoBehaviour
{
    // Passagens abertas no momento, para nenhum lugar depender de uma instância
    static readonly List<ControlaWave> abertas = new List<ControlaWave>();

    [Header("Ondas")]
    public List<Onda> ondas = new List<Onda>();
    /// <summary>
    /// Written into maxHP and currentHP of each spawned enemy, overriding whatever the prefab
    /// carries.
    /// </summary>
    public float vidaPistoleiro = 2;
    public float vidaEspadachim = 4;
    [Tooltip("Máximo de inimigos ao mesmo tempo")]
    public int maxNaTela = 4;
    public float intervalo = 0.8f;
    public float pausaEntreOndas = 1;
    public float esperaInicial = 0.3f;
    [Tooltip("Faixa do chão (Y) onde os inimigos surgem")]
    public Vector2 faixaY = new Vector2(-5.4f, -3);

    [Tooltip("Inimigos vivos agora (informativo)")]
    public int InimigosQtd;
    [Tooltip("Parede que impede o jogador de voltar")]
    public GameObject ParedeInicial;
    public GameObject prefabPistoleiro;
    public GameObject prefabEspadachim;
    [Tooltip("Começa sem esperar o jogador passar pelo gatilho")]
    public bool comecarSozinho;
    public bool destruirAoTerminar = true;

    [Header("Fim da arena")]
    [Tooltip("Oferenda deixada quando o jogador termina com menos da metade da vida")]
    public GameObject oferenda;

    bool iniciada;
    readonly HashSet<GameObject> vivos = new HashSet<GameObject>();

    void OnEnable() { abertas.Add(this); }
    void OnDisable() { abertas.Remove(this); }

    /// Nenhuma passagem aberta está pendente e não sobrou inimigo vivo.
    public static bool CaminhoLivre()
    {
        foreach (ControlaWave wave in abertas)
        {
            // An arena blocks if it has started or still has any Collider2D on its object, so one
            // not yet triggered also counts as pending.
            if (wave.iniciada || wave.TryGetComponent(out Collider2D c)) return false;
        }

        // Any living NPCBehavior in the scene blocks, including enemies that belong to no arena.
        foreach (NPCBehavior npc in FindObjectsByType<NPCBehavior>()) {
            if (npc.isDead()) continue;
            return false;
        }

        return true;
    }

    void Start()
    {
        if (comecarSozinho) Iniciar();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player")) Iniciar();
    }

    public void Iniciar()
    {
        if (iniciada) return;
        // The flag is set before anything else and never cleared, so repeated trigger entries or a
        // later Start do not start a second coroutine.
        iniciada = true;

        if (ParedeInicial != null) ParedeInicial.SetActive(true);
        GameManager._gameManager.DeactivateLetsGoIcon();
        StartCoroutine(Rodar());
    }

    /// Inimigo avisa ao morrer (Destroy direto, não passa pelo TakeDamage).
    public void MeRemova(GameObject inimigo)
    {
        vivos.Remove(inimigo);
        InimigosQtd = vivos.Count;
    }

    System.Collections.IEnumerator Rodar()
    {
        yield return new WaitForSeconds(esperaInicial);

        for (int i = 0; i < ondas.Count; i++)
        {
            Queue<bool> fila = MontarFila(ondas[i]);
            int lado = Random.value < 0.5f ? -1 : 1;

            // A wave ends only when its queue is empty and no tracked enemy remains. With
            // maxNaTela 4 and six queued, four spawn intervalo apart, then the loop waits a frame
            // at a time until one dies.
            while (fila.Count > 0 || Vivos() > 0)
            {
                if (fila.Count > 0 && Vivos() < maxNaTela)
                {
                    Criar(fila.Dequeue(), lado);
                    lado = -lado;
                    yield return new WaitForSeconds(intervalo);
                }
                else
                {
                    yield return null;
                }
            }

            // No pause after the final wave, so Terminar follows the last kill directly.
            if (i < ondas.Count - 1) yield return new WaitForSeconds(pausaEntreOndas);
        }

        Terminar();
    }

    /// true = espadachim. Ordem dos tipos embaralhada para não vir em bloco.
    Queue<bool> MontarFila(Onda onda)
    {
        List<bool> lista = new List<bool>();
        for (int i = 0; i < onda.pistoleiros; i++) lista.Add(false);
        for (int i = 0; i < onda.espadachins; i++) lista.Add(true);

        // Fisher–Yates shuffle: the integer Random.Range excludes its upper bound, so j falls in
        // 0..i. Two pistoleiros and one espadachim give one of three orders.
        for (int i = lista.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            (lista[i], lista[j]) = (lista[j], lista[i]);
        }

        return new Queue<bool>(lista);
    }

    int Vivos()
    {
        // Destroyed Unity objects compare equal to null, so enemies destroyed without calling
        // MeRemova are dropped here too.
        vivos.RemoveWhere(g => g == null);
        InimigosQtd = vivos.Count;
        return InimigosQtd;
    }

    void Criar(bool espadachim, int lado)
    {
        GameObject prefab = espadachim ? prefabEspadachim : prefabPistoleiro;
        // The queue entry is already consumed, so a missing prefab silently shortens the wave, and
        // Rodar still waits intervalo.
        if (prefab == null) return;

        // na mesma profundidade do jogador, fora da câmera
        float z = GameManager._gameManager.Players[0].transform.position.z;
        Vector3 pos = new Vector3(ForaDaTela(lado, z), Random.Range(faixaY.x, faixaY.y), z);

        GameObject g = Instantiate(prefab, pos, Quaternion.identity);
        // The prefab is expected to carry NPCBehavior, since its fields are written immediately.
        NPCBehavior npc = g.GetComponent<NPCBehavior>();

        float vida = espadachim ? vidaEspadachim : vidaPistoleiro;
        npc.characterProperties.maxHP = vida;
        npc.characterProperties.currentHP = vida;
        npc.WaveControl = this;
        npc.myStrategy = EnemyAIStates.CHASE;

        vivos.Add(g);
        InimigosQtd = vivos.Count;
    }

    /// X bem fora do enquadramento da câmera, preservando o desenho da cena.
    static float ForaDaTela(int lado, float z, float folga = 2.5f)
    {
        Camera cam = Camera.main != null ? Camera.main : Camera.allCameras[0];
        // For a perspective camera, tan(fov/2) times the depth distance is the half height, and
        // times aspect is the half width. Fov 60, distance 10, aspect 16/9 gives about 10.26, plus
        // folga 2.5 puts the spawn about 12.76 from the camera's x.
        float meia = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad)
                   * Mathf.Abs(z - cam.transform.position.z)
                   * cam.aspect;
        return cam.transform.position.x + lado * (meia + folga);
    }

    // ---------------------------- fim da arena ----------------------------

    void Terminar()
    {
        PlayerController jogador = GameManager._gameManager.Players[0];

        if (oferenda != null && jogador.characterProperties.GetRelativeHealth() < 0.5f)
        {
            DeixarOferenda(jogador);
        }

        // With destruirAoTerminar off, the object stays enabled with iniciada set, so CaminhoLivre
        // keeps returning false.
        if (destruirAoTerminar)
        {
            GameManager._gameManager.ActivateLetsGoIcon();
            Destroy(gameObject);
        }
    }


    /// Fora da tela, no primeiro lado com caminho livre até o jogador.
    /// Se nenhum lado serve, cai do alto ao lado do jogador.
    void DeixarOferenda(PlayerController jogador)
    {
        Vector3 base_ = jogador.transform.position + new Vector3(0, 0.8f, 0);

        // The right side (1) is tried first, then the left (-1), with a margin of 1.5 instead of
        // the spawn's 2.5.
        for (int lado = 1; lado >= -1; lado -= 2)
        {
            float x = ForaDaTela(lado, base_.z, 1.5f);
            if (!Alcanca(base_, x)) continue;

            Instantiate(oferenda, new Vector3(x, base_.y, base_.z), Quaternion.identity);
            return;
        }

        // sem lado utilizável: cai do alto, mirando o lado mais aberto
        float desvio = Alcanca(base_, base_.x + 4) ? 4f : -4f;

        GameObject gota = Instantiate(oferenda, base_ + Vector3.up * 14f, Quaternion.identity);
        // The offering spawns 14 units above base_ and CaiDoAlto is given the landing point beside
        // the player.
        gota.AddComponent<CaiDoAlto>().Comecar(new Vector3(base_.x + desvio, base_.y, base_.z), 14f, 0.8f);
    }

    /// Nenhuma parede nem Avanca entre o jogador e o ponto <paramref name="x"/>.
    /// Colisores da própria arena, triggers e corpos com Rigidbody são
    /// desconsiderados.
    bool Alcanca(Vector2 de, float x)
    {
        // The cast is horizontal, at the height of de, from the player to x.
        foreach (RaycastHit2D hit in Physics2D.LinecastAll(de, new Vector2(x, de.y)))
        {
            Collider2D c = hit.collider;
            if (c.transform.IsChildOf(transform)) continue;
            if (c.GetComponent<Avanca>() != null) return false;
            // Only solid colliders without a Rigidbody block the path, so moving bodies such as
            // the player or enemies never do.
            if (!c.isTrigger && c.attachedRigidbody == null) return false;
        }

        return true;
    }

    [System.Serializable]
    public class Onda
    {
        /// <summary>
        /// A wave with both counts at zero ends at once, leaving only the pause.
        /// </summary>
        public int pistoleiros;
        public int espadachins;
    }
}
