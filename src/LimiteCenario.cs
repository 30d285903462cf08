/*
 * Cinemachine extension that keeps a perspective camera's view inside the stage rectangle on the
 * plane at planoZ. After the Body stage it works out the visible half-height and half-width at
 * that plane from the field of view and aspect. It then clamps the camera centre so the view edges
 * stay within the borders, and applies the difference as a position correction.
 */
using UnityEngine;
using Unity.Cinemachine;

// Limita a câmera virtual à área do cenário.
[ExecuteAlways]
[SaveDuringPlay]
[AddComponentMenu("")] // Oculta do menu
public class LimiteCenario : CinemachineExtension
{
    [Tooltip("Borda esquerda do cenário (mundo)")]
    public float esquerda;

    [Tooltip("Borda direita do cenário (mundo)")]
    public float direita;

    [Tooltip("Borda de baixo do cenário (mundo)")]
    public float baixo;

    [Tooltip("Borda de cima do cenário (mundo)")]
    public float topo;

    [Tooltip("Z do plano do cenário")]
    public float planoZ;

    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage,
        ref CameraState state,
        float deltaTime)
    {
        if (stage != CinemachineCore.Stage.Body) return;

        // Earlier corrections are included, so this clamp stacks with other extensions.
        var pos = state.RawPosition + state.PositionCorrection;
        // Falls back to 16:9 when the lens reports no aspect.
        float aspecto = state.Lens.Aspect > 0f ? state.Lens.Aspect : 16f / 9f;
        float distancia = Mathf.Abs(planoZ - pos.z);

        // Metade da área visível no plano: a área precisa caber inteira ou é centralizada.
        float meiaAltura = Mathf.Tan(state.Lens.FieldOfView * 0.5f * Mathf.Deg2Rad) * distancia;
        // Example: a 60° FOV at distance 10 gives a half-height of tan 30°·10 ≈ 5.77 and a
        // half-width of about 10.26 at 16:9.
        float meiaLargura = meiaAltura * aspecto;

        float x = Limitar(pos.x, esquerda, direita, meiaLargura);
        float y = Limitar(pos.y, baixo, topo, meiaAltura);

        // aplica o limite como correção de posição no estágio Body
        state.PositionCorrection += new Vector3(x - pos.x, y - pos.y, 0f);
    }

    // Uma câmera maior que o cenário fica centralizada nele em vez de tremer nas bordas.
    static float Limitar(float valor, float min, float max, float meia)
    {
        if (max <= min) return valor;
        // Borders 0 to 30 with a half-width of 10.26 keep X between 10.26 and 19.74. A stage only
        // 15 wide is narrower than the 20.5 view, so the camera is centred at 7.5.
        return (max - min <= meia * 2f) ? (min + max) * 0.5f : Mathf.Clamp(valor, min + meia, max - meia);
    }
}
