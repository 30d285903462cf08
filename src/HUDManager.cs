/*
 * Holds the player's and the enemies' health displays.
 */
using UnityEngine;

public class HUDManager : MonoBehaviour
{
    public HUDElement hudPlayer;
    public HUDElement hudEnemy;

    public void FillHealthBar(float value)
    {
        hudPlayer.FillImage(value);
    }
}
