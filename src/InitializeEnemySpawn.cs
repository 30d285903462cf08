/*
 * One-shot trigger that starts enemySpawn's waves when a Player enters, then deactivates its own
 * GameObject so the waves can't be started again.
 */
using UnityEngine;

public class InitializeEnemySpawn : MonoBehaviour
{
    public EnemySpawn enemySpawn;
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
        if(collision.tag == "Player")
        {
            enemySpawn.Init();
            this.gameObject.SetActive(false);
        }
    }
}
