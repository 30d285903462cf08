/*
 * Health pickup: a Player touching it is healed by HP, their HUD bar is refilled to the new
 * relative health, and the pickup is destroyed.
 */
using UnityEngine;

public class FoodController : MonoBehaviour
{
    public float HP;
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
            PlayerController player = collision.GetComponent<PlayerController>();
            // A player who doesn't need food leaves the pickup in place, so it can still be taken
            // later.
            if(player.characterProperties.needFood())
            {
                player.characterProperties.GainHealth(HP);
                player.myHUD.FillImage(player.characterProperties.GetRelativeHealth());
                Destroy(this.gameObject);
            }
        }
    }
}
