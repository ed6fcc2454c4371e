/*
 * Unloads unused Unity assets, then forces collections until two successive managed-heap readings
 * are equal.
 */
using UnityEngine;

namespace Garrimex{
    /// <summary>
    /// メモリクラス
    /// </summary>
    public class Memory{

        /// <summary>
        /// 未使用アセットを解放し、メモリ量が変化しなくなるまでGCを行う.
        /// </summary>
        public static void Clear()
        {
            // アセットをクリア.
            Resources.UnloadUnusedAssets();

            // -1 never equals a real size, so at least one collection runs. Readings of 900, 700
            // and 700 give two collections and then a break.
            long memSize = -1;
            for(;;)
            {
                long totalMem = System.GC.GetTotalMemory( false );
                
                if ( totalMem == memSize )
                    break;

                // GC.
                System.GC.Collect();

                // メモリ量が前回と一致するまで繰り返す.
                memSize = totalMem;
            }
        }
    }
}
