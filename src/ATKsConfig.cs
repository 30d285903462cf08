/*
 * The attack lists of a CombatController.
 */
using System.Collections.Generic;

[System.Serializable]
public class ATKsConfig
{
    public List<ATKProperties> LightAtks = new List<ATKProperties>();
    public List<ATKProperties> MediumAtks = new List<ATKProperties>();
    /// <summary>
    /// Scenes fills only LightAtks and RangedAtks; MediumAtks and HeavyAtks stay empty here.
    /// </summary>
    public List<ATKProperties> HeavyAtks = new List<ATKProperties>();
    public List<ATKProperties> RangedAtks = new List<ATKProperties>();
}
