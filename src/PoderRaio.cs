/*
 * Trigger for the lightning power. Any Enemy-tagged collider that enters takes 1 power damage
 * through its NPCBehavior. An object named exactly Padre also loses 2 vidaPadre and has DanoP
 * called. The name of every object that enters is logged.
 */
using UnityEngine;


public class PoderRaio : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log(other.gameObject.name);

        if (other.gameObject.tag == "Enemy")
        {
            NPCBehavior inimigo = other.GetComponent<NPCBehavior>();
            if (inimigo != null)
            {
                inimigo.RecieveDamagePoder(1f);
            }
            if (other.gameObject.name == "Padre")
            {
                Debug.Log("OI");
                other.gameObject.GetComponent<PadreBoss>().vidaPadre -= 2;
                other.gameObject.GetComponent<PadreBoss>().DanoP();
            }
        } 
    }

}
