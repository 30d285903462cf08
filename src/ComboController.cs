/*
 * Keeps a running hit count in a UI Text. AddCombo increments the count and shows it, and
 * LoseCombo sets it to zero and blanks the text, which also starts empty.
 */
using UnityEngine.UI;
using UnityEngine;

public class ComboController : MonoBehaviour
{
    public Text comboText; 
    public int comboCount;

    // Start is called before the first frame update
    void Start()
    {
        comboText.text = "";
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddCombo()
    {
        comboCount++;
        comboText.text = comboCount.ToString();
    }

    public void LoseCombo()
    {
        comboCount = 0;
        comboText.text = "";
    }
}
