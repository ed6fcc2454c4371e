/*
 * Debug panel that rewrites five Text labels every frame from save data: area, story progress,
 * time zone and chapter; the quest look-point name; the script file name; BGM and play time; and
 * the characters placed in the saved area. Start must resolve the child Text components before
 * Update uses them. Update does nothing until GameCommon reports that it is initialized.
 */
using UnityEngine;
using UnityEngine.UI;

//--------------------------------------------------------------------------------------------------------

public class SaveDebugArea : MonoBehaviour {
    private Text	m_nowArea;          // 現在のエリア.
    private Text	m_questLocSelect;   // クリック先の地点名.
    private Text	m_scriptName;       // スクリプト名.
    private Text	m_bgmName;          // ＢＧＭ名.
    private Text    m_AreaChara;        // エリアに配置されているキャラクター.

    void Start () {
        // Each path must match the child hierarchy. If a child is missing, Find returns null and
        // the GetComponent call throws NullReferenceException.
        m_nowArea           = transform.Find( "nowArea/Text" ).GetComponent<Text>();

        m_AreaChara         = transform.Find( "AreaChara/Text" ).GetComponent<Text>();

        m_questLocSelect    = transform.Find( "other/q_click_loc_main" ).GetComponent<Text>();

        m_scriptName        = transform.Find( "other/s_script_main" ).GetComponent<Text>();

        m_bgmName           = transform.Find( "bgm/bgm_main" ).GetComponent<Text>();
    }

    void Update () {
        // Returning early skips every dbSavedata read before initialization, and the labels keep
        // their previous text.
        if ( !GameCommon.isInitialized() ) return;

        // エリアＩＤ.
        int   areaID = dbSavedata.GetSaveAreaID();

        // Area ID 0 is shown as a fixed message instead of being looked up by name.
        if ( areaID == 0 ) {
            m_nowArea.text = "nowAreaID is zero";
        }
        else {
            // Story progress is padded with zeros to six digits, so 42 shows as 000042.
            m_nowArea.text = string.Format( "id[ {0} ] , name[ {1} ] , story[ {2} ] , time_zone[ {3} ] chapterName[ {4} ]", 
                                            areaID,
                                            dbArea.GetName( dbSavedata.GetSaveAreaID() ),
                                            dbSavedata.GetStoryProgress().ToString( "D6" ),
                                            dbSavedata.GetTimeZoneStr( dbSavedata.GetNowTimeZone() ),
                                            dbSavedata.GetChapterName()
                                          );
        }

        // クエスト系からの地点選択.
        m_questLocSelect.text = string.Format( "[ {0} ]", qsMain.getLookPointName() );

        // ｓｙｓ.
        m_scriptName.text = string.Format( "[ {0} ]", AdvEngineMain.GetAdvFileName() );

        // ｂｇｍ.
        m_bgmName.text = string.Format( "playingBgm[ {0} ] , advBgm[ {1} ] , bgmContinue[ {2} ] , Time[{3}:{4}:{5}]", 
                                            GameSound.GetPlayingBgmNo(),
                                            dbSavedata.GetNowAdvBGM(),
                                            dbSavedata.isAdvBgmCompelContinueMode().ToString(),
                                            dbSavedata.GetPlayTimeHour().ToString(),
                                            dbSavedata.GetPlayTimeMinute().ToString( "D2" ),
                                            dbSavedata.GetPlayTimeSecond().ToString( "D2" )
                                      );

        //--------------------------
        // エリアに配置されているキャラ.

        // 保存エリアにいるキャラクター分ループ.
        int comaEnum = dbSavedata.QuestAreaComaEnum( areaID );
        // The character count for the saved area drives the loop. A count of zero or less shows
        // None.
        if ( comaEnum > 0 ) {
            // The label is emptied first because each entry below is appended with +=; otherwise
            // entries would pile up across frames.
            m_AreaChara.text = string.Empty;

            for ( int i = 0; i < comaEnum; i ++ ) {
                dbSavedata.AreaChara areaChara = dbSavedata.QuestAreaComaEnumGetInfo( areaID, i );

                // A newline goes before every entry except the first, so the text has no trailing
                // newline.
                if ( i > 0 ) m_AreaChara.text += "\n";

                string str;
                str =  string.Format( "id[{0}] ", areaChara.CharaID );
                str += string.Format( "name[{0}] ", sysUtility.PaddingInBytes( areaChara.EntryName, 16 ) );
                str += string.Format( "inside[{0}] ", sysUtility.PaddingInBytes( areaChara.coma_inside_image, 20 ) );
                str += string.Format( "bg[{0}] ", sysUtility.PaddingInBytes( areaChara.coma_bg_image, 20 ) );
                str += string.Format( "isDisp[{0}] ", areaChara.coma_isDisp );
                m_AreaChara.text += str;
            }
        }
        else {
            m_AreaChara.text = "None";
        }
    }
}
