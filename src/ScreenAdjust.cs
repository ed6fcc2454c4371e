/*
 * Letterboxes or pillarboxes the attached camera once, at Start, so its viewport keeps a 16:9
 * ratio centred on the screen.
 */
using UnityEngine;

///-------------------------------------
/// カメラの描画を調整する
///-------------------------------------
public class ScreenAdjust : MonoBehaviour {

    void Start () {
        Camera camera = GetComponent<Camera >();
        if( camera == null ) return;

        float w = (float)camera.pixelWidth;
        float h = (float)camera.pixelHeight;

        float screenRate = w/h;

        //width = 1280 , height = 720 --> 1.7777...  -> 16:9
        if (screenRate < (1280.0f / 720.0f))
        {   // 細くね？  → 上下を補正
            // For a 4:3 screen, 1.333 / 1.778 = 0.75, so the viewport is 75% tall and starts 12.5%
            // from the bottom.
            float range = screenRate / (1280.0f / 720.0f);
            camera.rect = new Rect(0f, (1.0f - range) * 0.5f, 1f, range);
        }
        else if (screenRate > (1280.0f / 720.0f))
        {   // 太くね？ → 左右を補正
            // For a 2:1 screen, 1.778 / 2 = 0.889, so the viewport is 88.9% wide and starts about
            // 5.6% from the left.
            float range = (1280.0f / 720.0f) / screenRate;
            camera.rect = new Rect((1.0f - range) * 0.5f, 0f, range, 1f);
        }
    }
}
