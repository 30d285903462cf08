/*
 * One health display: a bar filled by relative health and the name shown beside it.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDElement : MonoBehaviour
{
    public Image healthBar;
    public Text hudText;

    public void FillImage(float value)
    {
        healthBar.fillAmount = value;
    }

    public void SetText(string text)
    {
        hudText.text = text;
    }
}
