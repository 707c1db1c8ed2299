/*
 * Spins its object about a random axis at a random speed every frame until stopped, optionally
 * snapping it back to its unrotated local pose.
 */
using UnityEngine;

namespace Elbevo.Game
{
    public class BoxRotator : MonoBehaviour
    {
        private Vector3 _angularVelocity = Vector3.zero;

        public bool IsRotating => _angularVelocity != Vector3.zero;

        private void Update()
        {
            if (_angularVelocity != Vector3.zero)
                transform.Rotate(_angularVelocity * Time.deltaTime, Space.Self);
        }

        public void Rotate(float minSpeed = 180.0f, float maxSpeed = 360.0f)
        {
            var axis = Random.onUnitSphere;
            var speed = Random.Range(minSpeed, maxSpeed);
            // Angular velocity is in degrees per second along the unit axis, and Update scales it
            // by frame time.
            _angularVelocity = axis * speed;
        }

        public void StopRotation(bool resetToLocalZero = false)
        {
            _angularVelocity = Vector3.zero;
            if (resetToLocalZero)
                transform.localRotation = Quaternion.identity;
        }
    }
}
