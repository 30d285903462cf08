/*
 * Level-exit trigger: when a Player-tagged collider enters, it asks GameManager to load nextStage,
 * but only while ControlaWave.CaminhoLivre() returns true, so entering earlier does nothing.
 */
using UnityEngine;

public class ChangeSceneController : MonoBehaviour
{
    public int nextStage;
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
        if (collision.tag == "Player")
        {
            if(ControlaWave.CaminhoLivre())
            GameManager._gameManager.NextStage(nextStage);
        }
    }


}
