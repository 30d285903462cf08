/*
 * Strategies of the enemy AI. INITIALIZE comes first, so a fresh or dead NPC stays inert until a
 * wave or the enemy manager sets it to CHASE.
 */
public enum EnemyAIStates
{
    INITIALIZE,
    STAY,
    CHASE,
    FLEE,
    ATTACK
}
