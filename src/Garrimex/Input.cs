/*
 * Samples touches once per Update call: Push is true while any touch is down, and Edge only on the
 * call where touching begins.
 */
using UnityEngine;

namespace Garrimex{
    /// <summary>
    /// 入力クラス
    /// </summary>
    public class Input
    {
        /// <summary>
        /// 押し続けた
        /// </summary>
        public static bool Push = false;
        public static bool Edge;

        /// <summary>
        /// アップデート
        /// </summary>
        public static void Update()
        {
            Touch[] touches = UnityEngine.Input.touches;
            bool touching = (touches != null) && touches.Length > 0;
            // Edge reads the previous Push before it is overwritten.
            Edge = !Push && touching;
            Push = touching;
        }
    }
}
