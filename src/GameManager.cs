/*
 * One per scene, reached through the static _gameManager. It holds the players, the managers and
 * the HUD, the floor's Y range, the "let's go" icon and the final object, and loads the next stage
 * or the game-over scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public static GameManager _gameManager;

    public List<PlayerController> Players = new List<PlayerController>();
    public GameUtils gameUtils;
    public ComboController comboController;
    public EnemyManager enemyManager;
    public HUDManager HUDManager;
    public GameObject letsGoIcon;
    public GameObject final;
    public float minY;
    public float maxY;
    public int gameOverScene;

    void Awake()
    {
        _gameManager = this;
    }

    public void NextStage(int stage)
    {
        SceneManager.LoadScene(stage);
    }

    public void GoToGameOver()
    {
        SceneManager.LoadScene(gameOverScene);
    }

    public void ActivateLetsGoIcon()
    {
        letsGoIcon.SetActive(true);
    }

    public void DeactivateLetsGoIcon()
    {
        letsGoIcon.SetActive(false);
    }

    public void ActivateFinal()
    {
        final.SetActive(true);
    }

    public PlayerController GetNearestPlayer(Vector3 position)
    {
        PlayerController nearest = null;
        foreach (PlayerController player in Players)
        {
            if (nearest == null || Vector2.Distance(position, player.transform.position) < Vector2.Distance(position, nearest.transform.position))
                nearest = player;
        }
        return nearest;
    }

    public float GetMaxY()
    {
        return maxY;
    }

    public float GetMinY()
    {
        return minY;
    }
}
