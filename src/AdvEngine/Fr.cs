/*
 * Plain data holders: FrWork is a component that keeps two Fr slots, each pairing a GameObject
 * with a delete flag, alongside flags, scale, position and a lazily cached CanvasGroup;
 * AdvFrNowInfo bundles a state string with two ints.
 */
using UnityEngine;

namespace AdvEngine
{
    public class Fr
    {
        public bool delete;
        public GameObject gameObj;
    }

    public class FrWork : MonoBehaviour
    {
        /// <summary>
        /// Both elements start null, so each Fr must be created before use.
        /// </summary>
        public Fr[] bg = new Fr[2];
        public bool use;
        public bool isSetup;
        public bool reqRootDel;
        public bool delete;
        public int del_effect_type;
        public bool FrLoading;
        public bool reqRootMove;
        public int typeRootMove;
        public float actionTime;
        public GameObject rootObj;

        public int bgIndex;
        public float scaleX;
        public float scaleY;
        public float posX;
        public float posY;

        public CanvasGroup __CanvasGroup;

        public CanvasGroup m_CanvasGroup
        {
            get
            {
                // Unity's null check also catches a destroyed component, which forces a fresh
                // lookup; if none exists, every access searches again.
                if (__CanvasGroup == null)
                {
                    __CanvasGroup = transform.GetComponent<CanvasGroup>();
                }
                return __CanvasGroup;
            }
        }
    }

    public class AdvFrNowInfo
    {
        public string state;
        public int pos_type;
        public int move_type;

        /// <summary>
        /// The third argument, iet, is stored as move_type.
        /// </summary>
        public AdvFrNowInfo(string s, int pt, int iet)
        {
            state = s;
            pos_type = pt;
            move_type = iet;
        }
    }
}
