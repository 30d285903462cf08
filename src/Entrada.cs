/*
 * Player input. On desktop, movement is the raw Horizontal and Vertical axes; on a phone it is the
 * first touch's drag from where it began, normalized, and zero without a touch. Ataque, Esquiva
 * and Poder are the Fire1, Fire2 and Fire3 presses of this frame.
 */
using UnityEngine;

public static class Entrada
{
    public static Vector2 Mover(bool celular)
    {
        if (!celular)
        {
            return new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        }
        if (Input.touchCount == 0)
        {
            return Vector2.zero;
        }
        Touch toque = Input.GetTouch(0);
        return (toque.position - toque.rawPosition).normalized;
    }

    public static bool Ataque
    {
        get { return Input.GetButtonDown("Fire1"); }
    }

    public static bool Esquiva
    {
        get { return Input.GetButtonDown("Fire2"); }
    }

    public static bool Poder
    {
        get { return Input.GetButtonDown("Fire3"); }
    }
}
