/*
 * Keeps the first player's CharacterProperties across scene loads. The first time, it captures
 * them; on later loads, it hands the stored properties to the new scene's player and refreshes the
 * HUD health bar.
 */
using UnityEngine;

public class PlayerConfigs : MonoBehaviour
{
    private bool firstTime = true;

    public CharacterProperties charProps;
    PlayerController PC;

    // Start is called before the first frame update
    void Start()
    {
        PC = GameManager._gameManager.Players[0];
        if(firstTime)
        {
            SetProps();
            firstTime = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetProps()
    {
        charProps = PC.characterProperties;
        DontDestroyOnLoad(this.gameObject);
    }

    private void OnLevelWasLoaded(int level)
    {
        // Destroy takes effect at the end of the frame, so the rest of this method still runs on
        // levels 4 and 0.
        if(level == 4 || level == 0)
        {
            Destroy(this.gameObject);
        }
        if (GameManager._gameManager.Players.Count > 0)
        {
            PC = GameManager._gameManager.Players[0];
            if(firstTime)
            {
                SetProps();
                firstTime = false;
            }
            else
            {
                PC.characterProperties = charProps;
                GameManager._gameManager.HUDManager.FillHealthBar(PC.characterProperties.GetRelativeHealth());
            }
            }
    }
}
