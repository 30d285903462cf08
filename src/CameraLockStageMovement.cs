/*
 * Cinemachine extension that runs after the Body stage and clamps the camera's raw Y into
 * min_yPosition..max_yPosition. X and Z are left untouched.
 */
using UnityEngine;
using Unity.Cinemachine;
/// <summary>Keeps the camera's Y position between two values.</summary>
[ExecuteInEditMode]
[SaveDuringPlay]
[AddComponentMenu("")] // Hide in menu
public class CameraLockStageMovement : CinemachineExtension
{
    [Tooltip("Lock the camera's X position to this value")]
    public float min_yPosition;

    public float max_yPosition;
    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage, ref CameraState state,
        float deltaTime)
    {
        if (stage == CinemachineCore.Stage.Body)
        {
            var pos = state.RawPosition;
            // Example: with a range of 0 to 3, a raw Y of 4.2 becomes 3 and -1 becomes 0.
            if (pos.y > max_yPosition)
            {
                pos.y = max_yPosition;
            }else if(pos.y < min_yPosition)
            {
                pos.y = min_yPosition;
            }
            state.RawPosition = pos;
        }
    }
}
