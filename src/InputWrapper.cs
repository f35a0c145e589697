/*
 * Samples named input axes once per frame into public flags. Movement flags are level-based and
 * true while held; Fire, Camera, Quit and Reset are edge-triggered and true only on the frame the
 * axis first passes 0.9.
 */
using UnityEngine;

namespace Crossing
{
    /// <summary>
    /// Wrapper around the unity input axes to make input more understandable.
    /// </summary>
    public class InputWrapper : MonoBehaviour
    {
        public static InputWrapper Instance;

        public bool Forward;
        public bool Back;
        public bool Right;
        public bool Left;
        private bool lastFire;
        private bool currentFire;
        public bool Fire;
        private bool lastCamera;
        private bool currentCamera;
        public bool Camera;
        private bool lastQuit;
        private bool currentQuit;
        public bool Quit;
        private bool lastReset;
        private bool currentReset;
        public bool Reset;

        protected void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            Forward = Input.GetAxis("forward") > 0.9f;
            Back = Input.GetAxis("back") > 0.9f;
            // Steering uses a 0.1 dead zone either side, while forward and back need more than
            // 0.9.
            Right = Input.GetAxis("steering") > 0.1f;
            Left = Input.GetAxis("steering") < -0.1f;

            // The previous state must be saved before the new sample overwrites current; a held
            // button gives true once, then false until released and pressed again.
            lastFire = currentFire;
            currentFire = Input.GetAxis("fire") > 0.9f;
            Fire = currentFire && !lastFire;

            lastCamera = currentCamera;
            currentCamera = Input.GetAxis("camera") > 0.9f;
            Camera = currentCamera && !lastCamera;

            lastQuit = currentQuit;
            currentQuit = Input.GetAxis("quit") > 0.9f;
            Quit = currentQuit && !lastQuit;

            lastReset = currentReset;
            currentReset = Input.GetAxis("reset") > 0.9f;
            Reset = currentReset && !lastReset;
        }
    }
}
