/*
 * The Animator state names of NPCs, played by Character under these exact names. IDLE comes first
 * and is the default.
 */
public enum CharacterStates
{
    IDLE,
    WALK,
    ATK_MELEE,
    ATK_RANGED,
    DAMAGE,
    DEATH
}
