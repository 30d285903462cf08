/*
 * Marker with no members: ControlaWave.Alcanca treats a collider carrying it as a barrier.
 */
using UnityEngine;

public class Avanca : MonoBehaviour
{
}
