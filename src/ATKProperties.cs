/*
 * One attack: its damage, the Animator state DoAttack plays, its sound and how long it blocks
 * further attacks.
 */
using UnityEngine;

[System.Serializable]
public class ATKProperties
{
    public float Damage;
    public string AnimationClip;
    public AudioClip audioClip;
    public float animationSeconds;
}
