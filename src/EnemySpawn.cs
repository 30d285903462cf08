/*
 * Runs an arena's enemy waves. Init freezes the camera on VCamStatic, hands the first EnemyGroup
 * to the shared enemyManager and starts polling. Each frame, once enemyManager reports no enemies
 * left, Update either spawns the next group or, after the last one, ends the arena.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawn : MonoBehaviour
{
    private GameManager gameManager;
    public bool isActivated;
    private bool initiated;

    public GameObject VCamStatic;
    public GameObject VCamPlayer;

    public int currentGroup;
    public List<EnemyGroup> enemyGroups; 

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameManager._gameManager;
    }

    // Update is called once per frame
    void Update()
    {
        // initiated is set only after Init's first SpawnGroup, so Update never polls before a
        // group has been handed to enemyManager.
        if(isActivated && initiated)
        {
            if(gameManager.enemyManager.CountActualGroup() <= 0)
            {
                if (currentGroup < (enemyGroups.Count - 1))
                {
                    currentGroup++;
                    SpawnGroup();
                }
                else
                {
                    // With two groups, index 1 is the last; if its own Count() is still above
                    // zero, isActivated turns off instead of calling NextStage(4).
                    if(enemyGroups[currentGroup].Count() <= 0 && currentGroup == (enemyGroups.Count - 1))
                    {
                        gameManager.NextStage(4);
                        isActivated = false;
                    }
                    else                    
                        isActivated = false;

                }
            }

        }
    }

    public void Init()
    {
        if(VCamStatic != null && VCamPlayer != null)
        {
            VCamStatic.SetActive(true);
            VCamPlayer.SetActive(false);
        }

        isActivated = true;
        SpawnGroup();
        initiated = true;
    }

    public void SpawnGroup()
    {
        gameManager.enemyManager.currentGroup = enemyGroups[currentGroup];
        gameManager.enemyManager.InitializeEnemys();

    }

}
