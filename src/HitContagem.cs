/*
 * Counts hits landed on enemies and fills the power bar for the special strike. Each AcertouGolpe
 * raises the on-screen hit count and restarts a 0.9 s timer, which Update counts down to clear the
 * count. Every fourth hit adds 10 power, capped at 30, and resizes the bar at 4 pixels per point.
 * LiberarXango only fires with a full bar. It empties the bar, shows Xango for 2 s and runs ten
 * pulses 0.1 s apart. The first five pulses hit every on-screen NPCBehavior for 1 power damage,
 * and all ten pulses hit each on-screen PadreBoss.
 */
using UnityEngine;
using TMPro;                  // para TMP_Text
using System.Collections;     // para IEnumerator / corrotinas
using UnityEngine.UI;         // para Image

public class HitContagem : MonoBehaviour
{
    public PlayerController player;

    public GameObject hit;
    public TMP_Text text;
    public GameObject BarraPoder;
    public GameObject Xango;
    public GameObject PoderRaio;

    private int qtdGolpe = 0;
    private int total_poder = 30;
    /// <summary>
    /// Starts full, so the special strike is available at once.
    /// </summary>
    private int poderAtual = 30;
    /// <summary>
    /// Unlike qtdGolpe, this count is never reset by the timeout, so power keeps building across
    /// broken combos.
    /// </summary>
    private int comboAtual = 0;
    private float tempoParaZerar = 0f;
    private float duracaoContador = 0.9f; // tempo em segundos sem acertar para zerar o score
    
    void Start()
    {
        
        hit.SetActive(false);
        text.text = "0";
    }

    void Update()
    {
        // Se tiver golpes acumulados
        if (qtdGolpe > 0)
        {
            hit.SetActive(true);
            text.text = qtdGolpe.ToString();

            // anda o tempo
            tempoParaZerar -= Time.deltaTime;

            // se passou do tempo, zera tudo
            if (tempoParaZerar <= 0f)
            {
                qtdGolpe = 0;
                hit.SetActive(false);
                text.text = "0";
            }
        }
        else
        {
            hit.SetActive(false);
            text.text = "0";
        }
    }

    public void AcertouGolpe()
    {
        
        qtdGolpe++;
        tempoParaZerar = duracaoContador;
        GameManager._gameManager.comboController.AddCombo();

        comboAtual++;

        // Hits 4, 8 and 12 each add 10, so from empty the bar is full after 12 hits.
        if(comboAtual % 4 == 0)
        {
            poderAtual += 10;
            if(poderAtual >= total_poder){ poderAtual = total_poder;}
            // At 4 pixels per point, a full bar is 120 wide.
            BarraPoder.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(poderAtual * 4, 30);

            Debug.Log("Poder Atual: " + poderAtual.ToString());
        }
    }

    public void LiberarXango()
    {
        // Needs a full bar. The cap in AcertouGolpe makes a full bar equal exactly total_poder.
        if(poderAtual == total_poder)
        {
            poderAtual = 0;
            BarraPoder.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(poderAtual * 4, 30);
            Xango.SetActive(true);
            DanoXango();
            StartCoroutine(DesativarXangoComTempo(2f));
        }
    }

    private IEnumerator DesativarXangoComTempo(float tempo)
    {
        yield return new WaitForSeconds(tempo);
        Xango.SetActive(false);
    }



    private void DanoXango()
    {
        StartCoroutine(PiscarPoderDoRaio());
    }

    private IEnumerator PiscarPoderDoRaio()
    {
        for (int i = 0; i < 10; i++) // 10 piscadas rápidas
        {
            if(i < 5)
            {
                // Dano nos inimigos
                NPCBehavior[] npcs = Object.FindObjectsByType<NPCBehavior>(); 

                foreach (NPCBehavior npc in npcs)
                {
                    if (NaTela(npc.transform))
                        npc.RecieveDamagePoder(1);
                }
            }

            // Dano no Padre
            
            PadreBoss[] padres = Object.FindObjectsByType<PadreBoss>();

            foreach (PadreBoss padre in padres)
            {
                if (NaTela(padre.transform))
                {
                    // Each pulse removes 1 from vidaPadre and then calls DanoP.
                    padre.vidaPadre--;
                    padre.DanoP();
                }
            }
            

            
            yield return new WaitForSeconds(0.1f); // velocidade do piscar
        }
    }

    static bool NaTela(Transform t)
    {
        Vector3 p = Camera.main.WorldToViewportPoint(t.position);
        // On screen means in front of the camera, with viewport X inside a 5% margin on either
        // side. Y is not checked.
        return p.z > 0 && p.x > -0.05f && p.x < 1.05f;
    }
}
