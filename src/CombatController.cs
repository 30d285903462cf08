/*
 * Runs a character's attacks. It picks an attack from the configured light, medium, heavy or
 * ranged lists and plays it through the DoAttack coroutine, which blocks further attacks until the
 * attack's time has passed. It also tracks whether the last attack connected, so that quick
 * follow-up hits move through a combo index. When another object's "Atk" trigger enters this one,
 * the attacker's controller is marked as connected and this character takes the attacker's current
 * attack. That only happens when the two sorting orders differ by less than 8. Bullets are spawned
 * carrying the current attack and sorting order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SetSortingOrder))]
public class CombatController : MonoBehaviour
{
    [Header("NPC IA")]
    public bool canAttack = true;

    [Header("NPC Ranged")]
    public bool isRanged;
    public GameObject shootPrefab;
    public Transform shootOrigin;

    public bool connected;
    /// <summary>
    /// Seconds since the last connection. A new combo step resets it, and CountConnected resets it
    /// when the window runs out.
    /// </summary>
    private float connectedCounter;
    public float connectTime;
    public AudioSource audioSource;

    public Character character;
    /// <summary>
    /// Index of the combo step. It only advances while an earlier hit is still connected, and it
    /// drops back to 0 when the connect window expires or the index passes 2.
    /// </summary>
    [SerializeField] int AtkNum;
    [SerializeField] ATKsConfig ATKsConfig;
    [HideInInspector] public ATKProperties currentAtk;
    public SetSortingOrder sortingOrder;

    // Start is called before the first frame update
    void Start()
    {
        character = GetComponent<Character>();
        sortingOrder = GetComponent<SetSortingOrder>();
        AtkNum = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if(AtkNum > 2) { AtkNum = 0; }
        
        if (connected)
        {
            CountConnected();
        }
    }

    public void DoAttackMelee(ATKType atkType)
    {
        if(canAttack)
        {
            // Trace: the first swing with nothing connected keeps index 0. After it lands, the
            // next swings use 1 and then 2. At 2 the else branch resets the index, so the chain
            // runs 0, 1, 2, 0.
            if(AtkNum < 2)
            {
                if (connected){
                    connectedCounter = 0;
                    AtkNum += 1;
                }
            } 
            else 
            {
                AtkNum = 0;
            }

            // This only selects currentAtk and does not start DoAttack or change the character's
            // state. SPECIAL leaves the previous attack in place.
            switch (atkType)
            {
                case ATKType.LIGHT:
                    currentAtk = ATKsConfig.LightAtks[Mathf.Clamp(AtkNum, 0, 3)];
                    break;
                case ATKType.MEDIUM:
                    currentAtk = ATKsConfig.MediumAtks[Mathf.Clamp(AtkNum, 0, 3)];
                    break;
                case ATKType.HEAVY:
                    currentAtk = ATKsConfig.HeavyAtks[Mathf.Clamp(AtkNum, 0, 3)];
                    break;
                case ATKType.SPECIAL:
                    break;
            }
        }
        
    }

    public void DoHeavyAttack()
    {
        int maxList = ATKsConfig.HeavyAtks.Count;
        // The int overload of Random.Range excludes the upper bound, so every index from 0 to
        // Count-1 can be drawn.
        int rand = Random.Range(0, maxList);
        currentAtk = ATKsConfig.HeavyAtks[rand];

        character.myState = CharacterStates.ATK_MELEE;
        // The coroutine is started by its name, with the clip name as the animation state to play.
        StartCoroutine("DoAttack", currentAtk.AnimationClip);
    }

    public void DoLightAttack()
    {
        int maxList = ATKsConfig.LightAtks.Count;
        int rand = Random.Range(0, maxList);
        currentAtk = ATKsConfig.LightAtks[rand];

        character.myState = CharacterStates.ATK_MELEE;
        StartCoroutine("DoAttack", currentAtk.AnimationClip);
    }

    public void DoMediumAttack()
    {
        int maxList = ATKsConfig.MediumAtks.Count;
        int rand = Random.Range(0, maxList);
        currentAtk = ATKsConfig.MediumAtks[rand];

        character.myState = CharacterStates.ATK_MELEE;
        StartCoroutine("DoAttack", currentAtk.AnimationClip);
    }

    /// <summary>
    /// Priority is heavy, then medium, then light. When all three lists are empty, the character
    /// simply goes back to IDLE.
    /// </summary>
    public void DoAttackMelee()
    {
        if (!canAttack) { return; }

        if (ATKsConfig.HeavyAtks.Count > 0) 
        {
            DoHeavyAttack(); return;
        }

        if (ATKsConfig.MediumAtks.Count > 0)
        {
            DoMediumAttack(); return;
        }

        if (ATKsConfig.LightAtks.Count > 0)
        {
            DoLightAttack(); return;
        }

        character.myState = CharacterStates.IDLE;
    }

    /// <summary>
    /// Melee used by the enemy AI. It draws only from the light list and returns quietly when that
    /// list is empty.
    /// </summary>
    public void DoAttackFisico()
    {
        if (!canAttack) { return; }

        int maxList = ATKsConfig.LightAtks.Count;

        if (maxList == 0) { return; }

        int rand = Random.Range(0, maxList);
        currentAtk = ATKsConfig.LightAtks[rand];

        StartCoroutine("DoAttack", currentAtk.AnimationClip);
    }

    public void DoAttackRanged()
    {
        if (!canAttack) { return; }
        if (ATKsConfig.RangedAtks.Count <= 0) { return; }

        // Always uses the first ranged entry.
        currentAtk = ATKsConfig.RangedAtks[0];
        StartCoroutine("DoAttack", currentAtk.AnimationClip);
    }

    /// <summary>
    /// Called on the attacker by the victim's trigger handler, so the attacker's combo window
    /// opens.
    /// </summary>
    public void CheckAtkConnection()
    {
        connected = true;
    }

    void CountConnected()
    {
        // Example: with connectTime 0.5, a follow-up inside half a second keeps the chain. After
        // that the flag clears and the index goes back to 0.
        if (connectedCounter <= connectTime)
        {
            connectedCounter += Time.deltaTime;
        }
        else
        {
            connectedCounter = 0;
            connected = false;
            AtkNum = 0;
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Este ataque está chocando com mais algum?
        if (collision.tag == "Atk") 
        {

            CombatController enemyCombat = collision.gameObject.GetComponentInParent<CombatController>();

            // Sorting orders stand for depth on the stage. With orders 100 and 105 the hit lands,
            // while with 100 and 110 it passes by.
            if (Mathf.Abs(enemyCombat.sortingOrder.sortOrder - sortingOrder.sortOrder) < 8)
            {
                enemyCombat.CheckAtkConnection();
                character.RecieveDamage(enemyCombat.currentAtk);
            }
        }
        if (collision.tag == "AtkBoss")
        {
            // Boss hits always deal a fixed 2.
            character.RecieveDamageBoss(2f);
        }
    }

    /// <summary>
    /// Here atk is the animation state name. The audio clip is only loaded; PlayCombatAudioSource
    /// is what plays it.
    /// </summary>
    IEnumerator DoAttack(string atk)
    {
        canAttack = false; // me proibo de atacar quando estou atacando
        audioSource.clip = currentAtk.audioClip;
        character.ChangeAnimationState(atk);
        // The lock lasts for animationSeconds from the attack data, not for the clip's own length.
        yield return new WaitForSeconds(currentAtk.animationSeconds);

        character.myState = CharacterStates.IDLE;
        canAttack = true; // em seguida, quando terminar o ataque, libero novamente para atacar
    }

    public void PlayCombatAudioSource()
    {
        audioSource.Play();
    }
    public void InstantiateBullet()
    {
        // The bullet copies the current attack and this character's sorting order at the moment it
        // is fired.
        GameObject bullet = Instantiate(shootPrefab, shootOrigin.position, shootOrigin.rotation);
        BulletController ctrl = bullet.GetComponent<BulletController>();
        ctrl.atk = currentAtk;
        ctrl.sortOrder = sortingOrder.sortOrder;
    }
}
