/*
 * Builds an outline for a UI Text by stamping offset copies of its glyph vertices around an
 * ellipse. In lightning mode it instead stamps several rings that widen and fade outward.
 * ModifyMesh(VertexHelper) pulls the triangle stream into a reused list, and the private
 * ModifyMesh appends the shadow copies to it. The list is then written back as the mesh. Every
 * offset is divided by parentFontScale, which SetParentFontScale must keep in step with the text's
 * scale. The preset and setter methods only rewrite the fields that drive this loop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

[AddComponentMenu("UI/RichOutline")]
public class sysRichOutline : Outline
{
    public bool isLightningMode;
    UnityEngine.UI.Text __parentText;

    // 複数枚配置するコピー枚数
	public int copyCount = 16;
	// 親をの文字ベースにしたスケールを保持します
    private float parentFontScale = 1;

	// shadow試験+ライトニング用.
	public int maxLightningSize = 6;
	public int LightningCopyCount = 16;
	public float addLightningDist = 1;
	private List<UIVertex> list = new List<UIVertex>();

    UnityEngine.UI.Text parentText
    {
        get
        {
            // Unity's overloaded null check makes the lookup run again if the Text on this same
            // GameObject has been destroyed.
            if (__parentText == null)
            {
                __parentText = transform.GetComponent<UnityEngine.UI.Text>();
            }
            return __parentText;
        }
    }

    int capVertsCount(int baseVertsCount)
	{
		if( isLightningMode ){
			// Worked sizing: a 4-vertex base with 6 rings of 16 copies gives (4+2)*6*16*2 = 1152.
			return (baseVertsCount+2) * maxLightningSize * LightningCopyCount * 2;
		}

		return (baseVertsCount+2) * copyCount *2;
	}


	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive()) {
			return;
		}

		// The shared list field is refilled on each call rather than newly allocated.
		vh.GetUIVertexStream (list);
		ModifyMesh (list);

		// The mesh is rebuilt from the grown list, with shadows first and the text last so it
		// draws on top.
		vh.Clear ();
		vh.AddUIVertexTriangleStream (list);
	}

    private void ModifyMesh(List<UIVertex> verts)
    {
        if (!IsActive())
        {
            return;
        }
        var text = parentText;

		// Fully transparent text keeps its mesh with no outline. Returning here, before the
		// profiler starts, keeps Start and End paired.
		if (text.color.a <= 0) {
			return;
		}


		dbgProfiler.Start("sysRichOutline_ModifyMesh");

        //基本頂点数をセットしておく
        int start = 0;
		// ApplyShadow appends a copy of the given range and moves the originals by the offset, so
		// the unshifted text always sits in the last block. start and end then step onto that
		// block. With 6 vertices and 4 copies, vertices 0-5, 6-11, 12-17 and 18-23 become shadows
		// and 24-29 stay text.
		int end = verts.Count;
        // A scale of 2 halves every offset, so a distance of 1.5 becomes 0.75.
        float param_adjust = 1.0F / parentFontScale;           // 親のスケールによらずアウトラインの幅を均一になるように調整用
		if( isLightningMode ){
			float cur_color_alpha = effectColor.a;

			// 外に広がっていくようなSHADOW
			int loopCount = maxLightningSize;
			// With the default addLightningDist of 1, the ring radius grows 1, 2, 3 and so on.
			float add_parpos = 1.0f;
			for( int shadowLoop = 0; shadowLoop < loopCount; shadowLoop++ ){
				Vector2 size = new Vector2(add_parpos, add_parpos);
				// Alpha falls linearly per ring: with 6 rings, ring 0 keeps full alpha and ring 5
				// keeps one sixth.
				Color32 pixel = new Color(effectColor.r, effectColor.g, effectColor.b, cur_color_alpha - cur_color_alpha * shadowLoop / loopCount );




				for (int i = 0; i < LightningCopyCount; ++i)
				{
					//それぞれの方向へずらし取得した値をSHADOWとして追加する
					float x = Mathf.Sin(Mathf.PI * 2 * i / LightningCopyCount) * size.x * param_adjust;
					float y = Mathf.Cos(Mathf.PI * 2 * i / LightningCopyCount) * size.y * param_adjust;
					ApplyShadow(verts, pixel, start, verts.Count, x, y);

					start = end;
					end = verts.Count;
				}

				add_parpos += addLightningDist;
			}

		} else {
			// The outline fades together with the text: ApplyShadow multiplies in the text alpha.
			Color32 pixel = new Color(effectColor.r, effectColor.g, effectColor.b, effectColor.a);	// name,param共通.

			//基本頂点数分をコピーしてずらす.
			for (int i = 0; i < copyCount; ++i)
			{
				//それぞれの方向へずらし取得した値をSHADOWとして追加する
				float x = Mathf.Sin(Mathf.PI * 2 * i / copyCount) * effectDistance.x * param_adjust;
				float y = Mathf.Cos(Mathf.PI * 2 * i / copyCount) * effectDistance.y * param_adjust;
				ApplyShadow(verts, pixel, start, verts.Count, x, y);

				start = end;
				end = verts.Count;
			}
		}
		dbgProfiler.End();
    }

    /// <summary>
    /// テキストのフォントスケールを元に、
    /// 親とアウトラインのスケールを同期する
    /// </summary>
    /// <param name="scale"></param>
    public void SetParentFontScale(float scale)
    {
        parentFontScale = scale;
    }


	// EffectColorを設定する.
	public void SetEffectColor( float r, float g, float b, float a ){
		this.effectColor = new Color(r, g, b, a);
	}


	//================================================================================
	//【 SHADOWアルファのみ設定 】.
	//
	// 
	// float	alpha	設定するアルファ			.
	//================================================================================
	public void SetEffectAlpha( float alpha )
	{
		// Keeps the current RGB and replaces only the alpha.
		SetEffectColor( this.effectColor.r, effectColor.g, effectColor.b, alpha );
	}


	//================================================================================
	//【 SIZEを設定する】.
	//
	// 
	// float	size	effectDistance			.
	//================================================================================
	public void SetSize( float size ){
		// Both axes get the same distance, so the outline ring is circular.
		this.effectDistance = new Vector2(size, size);
	}


	//================================================================================
	//【 copy枚数を設定する】.
	//
	// 
	// int		count	visibleオブジェクトのコピー枚数	.
	//================================================================================
	public void SetCopyCount( int count ){
		copyCount = count;
	}


	//================================================================================
	//【 ライトニングモード切替】.
	//
	// 
	// bool		flag	ライトニングモードを使うかどうか	.
	//================================================================================
	public void SetLightningMode( bool flag ){
		isLightningMode = flag;
	}

	//================================================================================
	//【 ライトニングの大きさ】.
	//
	// 
	// int		count	ライトニングの段数	.
	//================================================================================
	public void SetLightningSize( int count ){
		maxLightningSize = count;
	}

	//================================================================================
	//【 ライトニングの枚数】.
	//
	// 
	// int		count	1段あたりのコピー枚数	.
	//================================================================================
	public void SetLightningCopyCount( int count ){
		LightningCopyCount = count;
	}



	//================================================================================
	//【 外枠色・サイズのプリセット設定 】.
	//
	// 
	// int		size	0〜5			.
	//================================================================================
	public void SetPresetOutlineSize( int size )
	{
		// Alpha is reset to opaque before any size is applied.
		SetEffectAlpha( 1f );

		switch (size) {
		case 1:
			SetSize( 0.5f );
			SetCopyCount( 3 );
			break;
		case 2:
			SetSize( 1f );
			SetCopyCount( 4 );
			break;
		case 3:
			SetSize( 1.5f );
			SetCopyCount( 5 );
			break;
		case 4:
			SetSize( 2f );
			SetCopyCount( 6 );
			break;
		default:
			// The explicit cases 1-4 give the same values as this formula. 0 yields distance 0
			// with 2 copies, and 5 yields 2.5 with 7.
			SetSize( size * 0.5f );
			SetCopyCount( 2 + size );
			break;
		}
	}



}
