/*
 * The attack lists a melee attack is picked from.
 */
public enum ATKType
{
    LIGHT,
    MEDIUM,
    HEAVY,
    SPECIAL
}
