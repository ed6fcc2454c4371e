/*
 * Overlays a float and its four bytes at the same memory offset, so bytes written through d0 to d3
 * read back as f, and the reverse. d0 is the lowest-addressed byte.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace Garrimex{
    /// <summary>
    /// バイトからフロートへのキャスト
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Explicit)]
    public struct CastingFloat
    {
        [FieldOffset(0)]
        public float f;
        [FieldOffset(0)]
        public byte d0;
        [FieldOffset(1)]
        public byte d1;
        [FieldOffset(2)]
        public byte d2;
        [FieldOffset(3)]
        public byte d3;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CastingFloat(byte dat0, byte dat1, byte dat2, byte dat3)
        {
            // f is assigned first because every field must be set. The byte writes that follow
            // overwrite it; reversing the order would zero the bytes.
            f = 0;
            d0 = dat0;
            d1 = dat1;
            d2 = dat2;
            d3 = dat3;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dat0">該当値0</param>
        public CastingFloat(float dat0)
        {
            // The bytes are cleared first, so assigning f last leaves its bit pattern intact.
            d3 = d2 = d1 = d0 = 0;
            f = dat0;
        }
    }
}
