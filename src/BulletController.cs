/*
 * Enemy projectile: launched along its own right vector, drawn above characters and removed after
 * 4 seconds. It damages a Player only when the two are on a close sorting lane.
 */
using UnityEngine;

public class BulletController : MonoBehaviour
{
    
    private Rigidbody2D rigidBody;
    public ATKProperties atk;
    public float speed;
    public int sortOrder;

    // Start is called before the first frame update
    void Start()
    {
        rigidBody = this.GetComponent<Rigidbody2D>();
        rigidBody.linearVelocity = rigidBody.transform.right * speed;
        SpriteRenderer sprite = this.GetComponent<SpriteRenderer>();
        if(sprite != null)
        {
            sprite.sortingOrder = 1000 + sortOrder + 5;

        }
        Destroy(this.gameObject, 4);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Lane test: a bullet at 50 against a player at 57 differs by 7 and hits; a player at
            // 58 differs by 8 and is passed through. Non-Player triggers never stop the bullet.
            if (Mathf.Abs(collision.gameObject.GetComponent<SetSortingOrder>().sortOrder - this.sortOrder) < 8)
            {
                collision.GetComponent<PlayerController>().RecieveDamage(atk);
                Destroy(this.gameObject);
            }
        }
    }

}
