/*
 * Unity component holding a radius and height for a character.
 */
using UnityEngine;

namespace Clip
{
    public class CustomCharacterController : MonoBehaviour
    {
        public float Radius;
        public float Height;
    }
}
