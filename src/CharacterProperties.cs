/*
 * A fighter's health. A class, so PlayerConfigs can hand the same object to the player of the next
 * scene. Health never drops below 0 nor rises above maxHP.
 */
using UnityEngine;

[System.Serializable]
public class CharacterProperties
{
    public float maxHP;
    public float currentHP;

    public bool isDead()
    {
        return currentHP <= 0;
    }

    public void LoseHealth(float damage)
    {
        currentHP = Mathf.Max(currentHP - damage, 0);
    }

    public void GainHealth(float hp)
    {
        currentHP = Mathf.Min(currentHP + hp, maxHP);
    }

    public float GetRelativeHealth()
    {
        return currentHP / maxHP;
    }

    public bool needFood()
    {
        return currentHP < maxHP;
    }
}
