using UnityEngine;

namespace Elbevo.Game
{
    /// <summary>
    /// Sits on the game camera; turning it turns the camera-relative movement of IntentBuilder.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        public static CameraManager Instance { get; set; }

        [SerializeField] private float rotationStep = 90f;

        private void Awake()
        {
            Instance = this;
        }

        public void RotateRight()
        {
            transform.Rotate(Vector3.up * rotationStep, Space.World);
        }

        public void RotateLeft()
        {
            transform.Rotate(Vector3.up * -rotationStep, Space.World);
        }
    }
}
