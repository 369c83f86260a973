// Stand-in for Unity's Standard Assets that src/ uses: CrossPlatformInputManager (reads UnityEngine.Input),
// ThirdPersonCharacter (moves its body the given way) and ProtectCameraFromWallClip (its pivot; no wall clipping here).
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        public static float GetAxis(string name) => Input.GetAxis(name);
        public static bool GetButtonDown(string name) => Input.GetButtonDown(name);
    }
}

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonCharacter : MonoBehaviour
    {
        /// <summary>Metres per second at full input.</summary>
        public float moveSpeed = 2f;
        public bool crouching, jumping;

        /// <summary>Called each fixed step: moves the body along move (at most full speed) and faces that way.</summary>
        public void Move(Vector3 move, bool crouch, bool jump)
        {
            if (move.magnitude > 1f) move.Normalize();
            transform.position += move * moveSpeed * Time.fixedDeltaTime;
            var flat = new Vector3(move.x, 0f, move.z);
            if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
            crouching = crouch;
            jumping = jump;
        }
    }
}

public class ProtectCameraFromWallClip : MonoBehaviour
{
    public Transform pivot;
}
