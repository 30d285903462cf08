/*
 * Breakable crate: while HP is left, each attack hitbox on a nearby sorting lane removes one HP and
 * plays Damage. At zero it plays Death and spawns itemPrefab once. DestroyGO and DisableColliders
 * are public for removing it afterwards.
 */
using UnityEngine;

public class ItemContainerController : MonoBehaviour
{
    Animator animator;
    public float HP;
    public GameObject itemPrefab;
    SetSortingOrder sortingOrder;
    // Start is called before the first frame update
    void Start()
    {
        animator = this.GetComponent<Animator>();
        sortingOrder = this.GetComponent<SetSortingOrder>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Lanes match when the attacker's and the crate's sortOrder differ by under 12: 105
        // against 100 hits, 120 against 100 doesn't. The attacker needs a CombatController in its
        // parents.
        if (collision.tag == "Atk" && HP > 0 && Mathf.Abs(collision.gameObject.GetComponentInParent<CombatController>().sortingOrder.sortOrder - this.sortingOrder.sortOrder) < 12)
        {
            HP--;
            animator.SetTrigger("Damage");
            if (HP <= 0)
            {
                animator.SetTrigger("Death");
                Instantiate(itemPrefab, this.transform.position, Quaternion.identity);

            }
        }
    }

    public void DestroyGO()
    {
        Destroy(this.gameObject);
    }

    public void DisableColliders()
    {
        this.GetComponent<Collider2D>().enabled = false;
    }

}
