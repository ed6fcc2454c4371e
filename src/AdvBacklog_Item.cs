/*
 * Fills one backlog row in the scroll view and animates that row's voice icon. UpdateItem copies
 * the speaker and display text for its index and narrows long speaker names. It shows the voice
 * icon only for lines that have a voice, and animates it only on the last clicked row while a
 * voice is playing. ClickItem records the index and plays the voice, and the next UpdateItem picks
 * that up. The icon's child objects and images are looked up on first use and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class AdvBacklog_Item : UIBehaviour, sysUiScrollViewItemInterface
{
    public Text txtSpeaker;
	public Text txtLogText;
	public GameObject VoiceIcon;
	private GameObject __VoiceBody;
    private GameObject m_VoiceBody
    {
        get
        {
            if (__VoiceBody == null)
            {
                __VoiceBody = VoiceIcon.transform.FindDeep("body");
            }
            return __VoiceBody;
        }
    }
	private GameObject __VoiceRingEffect;
    private GameObject m_VoiceRingEffect
    {
        get
        {
            if (__VoiceRingEffect == null)
            {
                __VoiceRingEffect = VoiceIcon.transform.FindDeep("ring_effect");
            }
            return __VoiceRingEffect;
        }
    }
    private Image __IconImage;
	private Image m_IconImage
    {
        get
        {
            // The body must be found before its Image can be read.
            if (__IconImage == null &&
                m_VoiceBody != null)
            {
                __IconImage = m_VoiceBody.transform.GetComponent<Image>();
            }
            return __IconImage;
        }
    }
    private Image __IconEffect;
    private Image m_IconEffect
    {
        get
        {
            if (__IconEffect == null)
            {
                __IconEffect = m_VoiceRingEffect.transform.GetComponent<Image>();
            }
            return __IconEffect;
        }
    }
    public float changeTime = 0.1f;
	public float RingEffectTime = 0.1f;
	public Sprite[] spr;
	private bool m_isPlaying = false;
	private int index;
	private float current;
	private float currentEffectTime;
	
    // アニメーション開始
	public void animPlay()
	{
		if (!m_isPlaying)
		{
			// spr needs at least four sprites. Setting index to 4 makes the first frame change
			// wrap to 0. Setting both timers to 9999 forces a frame change and a ring pulse on the
			// first animControl call.
			index = 4;
			m_IconImage.sprite = spr[3];
			current = 9999f;
			currentEffectTime = 9999f;
			m_VoiceRingEffect.SetActive(true);
			m_isPlaying = true;
		}
	}
	
    // アニメーション停止
	public void animStop()
	{
		if (m_isPlaying)
		{
			index = 4;
			m_IconImage.sprite = spr[3];
			current = 0f;
			m_VoiceRingEffect.SetActive(false);
			m_isPlaying = false;
		}
	}
	
    // アニメーションコントロール
	private void animControl()
	{
		if (!m_isPlaying)
		{
			return;
		}
		
		current += Time.deltaTime;
		if (current >= changeTime)
		{
			// Cycles the frames 0, 1, 2, 3, moving one step every changeTime seconds.
			index++;
			if (index >= 4)
			{
				index = 0;
			}
			m_IconImage.sprite = spr[index];
			current = 0f;
		}
		currentEffectTime += Time.deltaTime;
		if (currentEffectTime >= RingEffectTime)
		{
			// Each pulse restarts the ring fully opaque at scale 1, then fades it out and grows it
			// to 1.6 over RingEffectTime.
			m_IconEffect.DOKill();
			m_IconEffect.SetAlpha(1f);
			m_IconEffect.DOFade(0f, RingEffectTime);
			
			m_VoiceRingEffect.transform.SetLocalScale(1f, 1f, 1f);
			m_VoiceRingEffect.transform.DOKill();
			m_VoiceRingEffect.transform.DOScale(new Vector3(1.6f, 1.6f, 1f), RingEffectTime);
			
			currentEffectTime = 0f;
		}
	}
	
    // 更新
    public void UpdateItem(int index)
    {
		txtSpeaker.text = AdvBacklog.GetItemSpeaker(index);
		txtLogText.text = AdvBacklog.GetItemLogText(index);
		
		// Width is counted in units, where ASCII characters count 0.5 and others count 1. Above 5
		// units the name is squeezed. For example, 8 non-ASCII characters give 1 - (8 - 5 + 1) *
		// 0.06 = 0.76.
		float MAX = 5f;
		float nowSize = 0f;
        for(int i=0; i < txtSpeaker.text.Length; ++i)
        {
			if (sysUtility.isAscii(txtSpeaker.text[i]))
			{
				nowSize += 0.5f;
			}
			else
			{
				nowSize += 1f;
			}
        }
		float changeSizeX = 1f;
		if (nowSize > MAX)
		{
			float changeSize = 0.06f;
			changeSizeX = 1f - ((nowSize - MAX + 1f) * changeSize);
		}
		
		txtSpeaker.transform.SetLocalScaleX(changeSizeX);
		
		string currentVoice = AdvBacklog.GetItemVoice(index);
		if (currentVoice != string.Empty)
		{
			VoiceIcon.SetActive(true);
			// The argument to GetLastClickIndex is unused; only the stored click index is
			// compared.
			if (AdvBacklog.GetLastClickIndex(index) != index)
			{
				animStop();
			}
			else
			{
				animPlay();
			}
			// The animation advances only when UpdateItem is called.
			animControl();
			
			// Stops the icon once no voice is playing, even on the last clicked row.
			if (!GameSound.isPlayingVoice())
			{
				animStop();
			}
		}
		else
		{
			VoiceIcon.SetActive(false);
		}
    }

    // クリック
    public void ClickItem(int index)
    {
		string voice = AdvBacklog.GetItemVoice(index);
		if (voice == string.Empty)
		{
			return;
		}
		
		// Records the row before playing, so later updates animate this row's icon.
		AdvBacklog.SetLastClickIndex(index);
		AdvBacklog.SetVoicePlayInBacklog();
		// Stops any current voice before the new one starts.
		GameSound.StopVoice();
		GameSound.PlayVoice(voice);
    }
}
