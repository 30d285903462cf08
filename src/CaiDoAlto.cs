/*
 * Drops an object onto a ground point. Comecar places it altura above chao and starts a coroutine
 * that lowers it along an accelerating curve over tempo seconds. It then bounces the object 0.5
 * units up and back over 0.25 s and leaves it exactly on chao.
 */
using UnityEngine;
using System.Collections;

// COMO USAR
// -> Instanciar o objeto e chamar Comecar(chao, altura, tempo):
//    ele começa 'altura' acima de 'chao', cai até o chão em 'tempo' segundos
//    e dá um pequeno quique no fim. 'altura' e 'tempo' são opcionais.


public class CaiDoAlto : MonoBehaviour
{
    // Ponto vem em relação ao chão do local da queda

    public void Comecar(Vector3 chao, float altura = 14f, float tempo = 0.8f)
    {
        transform.position = chao + Vector3.up * altura;
        StartCoroutine(Cair(chao, altura, tempo));
    }

    IEnumerator Cair(Vector3 chao, float altura, float tempo) // Queda no chão
    {
        float t = 0f;
        while (t < 1f) // cai até o chão
        {
            // Height follows altura·(1−t²). With altura 14, t=0.5 gives 10.5, and the fall speeds
            // up as t grows.
            transform.position = chao + Vector3.up * altura * (1f - t * t);
            yield return null;
            t += Time.deltaTime / tempo;
        }
        t = 0f;
        while (t < 1f) // quica em y
        {
            transform.position = chao + Vector3.up * 0.5f * Mathf.Sin(t * Mathf.PI);
            yield return null;
            t += Time.deltaTime / 0.25f;
        }
        transform.position = chao;
    }
}
