// Stand-in for the EVP vehicle physics: no physics runs; the host sets speed as the vehicle would reach it,
// and steerInput holds the steering the driver gives (-1 to 1).
using UnityEngine;

namespace EVP
{
    public class VehicleController : MonoBehaviour
    {
        public float maxSpeedForward = 27;
        public float speed;
        public float steerInput;
    }
}
