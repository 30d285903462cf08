/*
 * When this attack trigger touches an Enemy, it fires Dano on the assigned EnemyAnim and plays the
 * hit sound that matches Animacao's current attack clip.
 */
using System.Collections.Generic;
using UnityEngine;

public class AtkSound : MonoBehaviour
{
    public Animator Animacao;
    public List<AudioClip> ListSons;
    public List<AudioSource> ListSonsAtk;
    public AudioSource LiberaSomAtk;
    public Animator EnemyAnim;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Enemy")
        {
            EnemyAnim.SetTrigger("Dano");
            // Reads the first clip on layer 0, which must exist; any clip name other than the
            // three attack clips plays no sound.
            string currentAnimToPlay = Animacao.GetCurrentAnimatorClipInfo(0)[0].clip.name;
            if (currentAnimToPlay == "pregoAtk1")
            {
                ListSonsAtk[0].Play();
            }
            if (currentAnimToPlay == "pregoAtk2")
            {
                ListSonsAtk[1].Play();
            }
            if (currentAnimToPlay == "pregoAtk3")
            {
                ListSonsAtk[2].Play();

            }
        }
    }
}
