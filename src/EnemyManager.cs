/*
 * Keeps the enemy group now fighting. Starting a group activates its NPCs and sets them to CHASE;
 * a dying NPC removes itself from the group's list, the same list object that EnemySpawn and
 * EnemyWaveController watch. Without a group, counts are 0 and removals do nothing.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
    public EnemyGroup currentGroup;

    public void SetCurrentGroup(ref EnemyGroup group)
    {
        currentGroup = group;
        InitializeEnemys();
    }

    public void InitializeEnemys()
    {
        foreach (NPCBehavior npc in currentGroup.Enemys)
        {
            npc.gameObject.SetActive(true);
            npc.myStrategy = EnemyAIStates.CHASE;
        }
        currentGroup.initilized = true;
    }

    public int CountActualGroup()
    {
        if (currentGroup == null)
            return 0;
        return currentGroup.Count();
    }

    public void MeRemove(NPCBehavior npc)
    {
        if (currentGroup == null)
            return;
        currentGroup.Enemys.Remove(npc);
    }
}
