/*
 * Spins its object by one degree about z every frame, so the spin rate follows the frame rate.
 */
using UnityEngine;
using Com.Net;

namespace Com.Core
{
    internal class ThornController : MonoBehaviour
    {
        SpriteRenderer spriteRenderer;

        private void Awake()
        {
            spriteRenderer = this.GetComponent<SpriteRenderer>();
        }

        private void Update()
        {
            this.transform.Rotate(0, 0, 1);
        }
    }
}
