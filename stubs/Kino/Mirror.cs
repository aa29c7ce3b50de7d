// Stands in for the game's modified Kino.Mirror kaleidoscope effect: no rendering, only its instance and constant rotation.
using UnityEngine;

namespace Kino
{
    public class Mirror : MonoBehaviour
    {
        public static Mirror instance;

        private float rotation_speed;
        private bool rotating;

        void Awake()
        {
            instance = this;
        }

        void Update()
        {
            if (rotating)
            {
                transform.Rotate(Vector3.forward * rotation_speed * Time.deltaTime);
            }
        }

        public void SetConstantRotation(float speed, bool on)
        {
            rotation_speed = speed;
            rotating = on;
        }
    }
}
