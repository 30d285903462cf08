/*
 * Runs one enemy wave. Initialize destroys the starting trigger collider, hands the group to the
 * enemy manager and enables the wave's virtual camera. Update then waits for the group's list to
 * empty, turns the camera off and, if flagged, activates the final sequence through GameManager.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EnemyGroup
{
    public bool initilized;
    public List<NPCBehavior> Enemys;
    public int Count()
    {
        return Enemys.Count;
    }
}

public class EnemyWaveController : MonoBehaviour
{
    public bool activateFinalCam;
    public bool isActivated;
    public GameObject initCollider;
    public Unity.Cinemachine.CinemachineVirtualCamera CVCam;
    
    public EnemyGroup enemys;

    void Update() {
        // a onda termina quando não resta nenhum inimigo no grupo
        if (isActivated && enemys.Enemys.Count <= 0) {
            // Cleared first so the end-of-wave actions run only once.
            isActivated = false;

            if (CVCam != null) {
                CVCam.gameObject.SetActive(false); // desativa a câmera da onda
            }
            if (activateFinalCam)
            {
                GameManager._gameManager.ActivateFinal();
            }
        }
    }
    public void Initialize()
    {
        Destroy(initCollider);

        GameManager._gameManager.enemyManager.SetCurrentGroup(ref enemys);

        if (CVCam != null) {
            CVCam.gameObject.SetActive(true); // ativa a câmera da onda assim que ela começa
        }

        isActivated = true;
    }
}
