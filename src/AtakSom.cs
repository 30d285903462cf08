/*
 * Plays the assigned SomAtk audio source whenever a 2D collider on an object tagged Enemy enters
 * this object's trigger.
 */
using UnityEngine;

public class AtakSom : MonoBehaviour
{
    public AudioSource SomAtk;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == ("Enemy"))
        {
            SomAtk.Play();
        }
    }
}
