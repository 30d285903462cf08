/*
 * Cinemachine extension that runs after the Body stage. It clamps the camera's raw Y between
 * min_yPosition and max_yPosition and never lets X decrease. actualX remembers the furthest X
 * reached and starts at float.MinValue, so the first frame passes unchanged.
 */
using UnityEngine;
using Unity.Cinemachine;
/// <summary>Keeps the camera's Y position between two values and never lets it move back along X.</summary>
[ExecuteInEditMode]
[SaveDuringPlay]
[AddComponentMenu("")] // Hide in menu
public class cameralock : CinemachineExtension
{
    float actualX = float.MinValue;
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
            if (pos.y > max_yPosition)
            {
                pos.y = max_yPosition;
            }else if(pos.y < min_yPosition)
            {
                pos.y = min_yPosition;
            }
            // Example: after reaching x=12, a raw X of 10 is held at 12.
            if(pos.x < actualX)
            {
                pos.x = actualX;
            }
            actualX = pos.x;
            state.RawPosition = pos;
        }
    }
}
