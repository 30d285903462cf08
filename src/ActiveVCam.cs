/*
 * On Player entry, switches Cinemachine cameras by activating CVCam2Activate's GameObject and
 * deactivating CVCam2Deactivate's; if either is unassigned, nothing changes.
 */
using Unity.Cinemachine;
using UnityEngine;

public class ActiveVCam : MonoBehaviour
{
    public CinemachineVirtualCamera CVCam2Activate;
    public CinemachineVirtualCamera CVCam2Deactivate;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        
        if (collision.tag == "Player")
        {
            if (CVCam2Activate == null || CVCam2Deactivate == null) return;
            CVCam2Activate.gameObject.SetActive(true);
            CVCam2Deactivate.gameObject.SetActive(false);
        }
    }
}
