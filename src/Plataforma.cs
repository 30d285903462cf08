/*
 * Tells whether the game runs on a phone, where movement comes from touches.
 */
using UnityEngine;

public static class Plataforma
{
    public static bool Celular
    {
        get { return Application.isMobilePlatform; }
    }
}
