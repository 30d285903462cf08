// Stand-in for the Unity engine's Cinemachine: the most recently activated live virtual camera
// follows its target, runs its extensions at the Body stage and places the main camera.
using System;
using System.Linq;
using UnityEngine;

namespace Unity.Cinemachine
{
    /// <summary>
    /// Each frame the enabled live virtual camera activated last sets the main camera's position:
    /// its Compute result, adjusted by enabled extensions on its object, plus the correction.
    /// </summary>
    public class SaveDuringPlay : Attribute { }

    public struct LensSettings
    {
        public float FieldOfView;
        public float Aspect;
    }

    public struct CameraState
    {
        public Vector3 RawPosition;
        public Vector3 PositionCorrection;
        public LensSettings Lens;
    }

    public static class CinemachineCore
    {
        public enum Stage { Body, Aim, Noise, Finalize }
        static int activations;

        internal static int Activated() => ++activations;

        internal static void Tick()
        {
            CinemachineVirtualCameraBase live = Host.Live<CinemachineVirtualCameraBase>()
                .Where(v => v.isActiveAndEnabled).OrderByDescending(v => v.activation).FirstOrDefault();
            Camera main = Camera.main;
            if (live == null || main == null) return;
            CameraState state = live.Compute();
            foreach (CinemachineExtension e in live.gameObject.components.OfType<CinemachineExtension>())
                if (e.enabled) e.Run(live, ref state);
            main.transform.position = state.RawPosition + state.PositionCorrection;
        }
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        internal int activation;
        void OnEnable() => activation = CinemachineCore.Activated();
        internal abstract CameraState Compute();
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform Follow;
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f, Aspect = 16f / 9f };

        // Keeps its own distance along z and the target's x and y.
        internal override CameraState Compute() => new CameraState
        {
            RawPosition = Follow == null ? transform.position : new Vector3(Follow.position.x, Follow.position.y, transform.position.z),
            Lens = m_Lens
        };
    }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);
        /// <summary>
        /// Called only with Stage.Body, unlike Cinemachine, which calls extensions after each
        /// pipeline stage.
        /// </summary>
        internal void Run(CinemachineVirtualCameraBase vcam, ref CameraState state) =>
            PostPipelineStageCallback(vcam, CinemachineCore.Stage.Body, ref state, Time.deltaTime);
    }
}
