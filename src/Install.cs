/*
 * Downloads game content from a server into local storage, writes it to disk and records progress
 * in inst.bin so that an interrupted install resumes at the last finished entry, then loads the
 * startup scene. Update drives a state machine. START builds the server paths, local folders and
 * entry counts and reads inst.bin. MAIN runs one download step and one write step each frame. WAIT
 * pauses briefly, and END initialises resources and changes scene. Downloads overlap with writes:
 * a finished download is handed over through bytes_, and the next request starts while those bytes
 * are still being written. Entry indices span data, sound and movie ranges that GetType tells
 * apart; data entries share data.bin, while each sound or movie entry writes all its parts to its
 * own file.
 */
using UnityEngine;
using UnityEngine.UI;

using System.IO;

public class Install : MonoBehaviour
{
    /// <summary>
    /// Content root comes from the GAME_CONTENT_URL environment variable when it is set, otherwise
    /// from the built-in default; START appends a platform folder and a language folder to it.
    /// </summary>
    private static readonly string URL_BASE = System.Environment.GetEnvironmentVariable("GAME_CONTENT_URL") ?? "https://downloads.content-server.example/app_data/170818/";

    /// <summary>
    /// Flow is START, then MAIN, then WAIT, then END, then NONE; ERROR returns to MAIN. NONE has no
    /// case in Update, so once the scene load has been requested nothing more runs.
    /// </summary>
    enum State
    {
        START,
        MAIN,
        ERROR,

        WAIT,
        END,

        NONE,
    }
    /// <summary>
    /// Write sub-state inside MAIN: WAIT waits for downloaded bytes, DATA waits for the content
    /// write to finish, and INST waits for the progress record write to finish.
    /// </summary>
    enum StateWrite
    {
        WAIT,
        DATA,
        INST,
    }
    enum Type
    {
        DATA,
        SOUND,
        MOVIE,

        END,
    }

    /// <summary>
    /// The UI references are looked up by object name in Start; Update and UpdateText assume they
    /// were found.
    /// </summary>
    private Text text_progress_;
    private Text text_file_number_;
    private RectTransform progress_bar_;
    private GameObject go_main_;
    private GameObject go_error_;

    private State state_;

    private string local_path_;
    private string server_path_data_;
    private string server_path_sound_;
    private string server_path_movie_;

    /// <summary>
    /// Cumulative upper bounds of each range, in entries. For example, 10 data, 3 sound and 2 movie
    /// entries give 10, 13 and 15.
    /// </summary>
    private int[] type_max_;
    private int max_;
    /// <summary>
    /// Entry index of the next download. For sound and movie entries, read_now_no_ picks the part
    /// within that entry.
    /// </summary>
    private int read_now_;
    private int read_now_no_;

    private WWW www_;
    /// <summary>
    /// Buffer handed from the download step to the write step; null means the writer has taken the
    /// previous buffer and a new download may be stored.
    /// </summary>
    private byte[] bytes_;

    private float time_;

    private StateWrite state_write_;
    /// <summary>
    /// Count of entries whose files are fully written and whose progress is recorded in inst.bin;
    /// it trails read_now_.
    /// </summary>
    private int write_now_;
    /// <summary>
    /// Parts still to be written for the current sound or movie entry.
    /// </summary>
    private int write_now_cnt_;

    private Garrimex.File.Writer writer_inst_;
    private Garrimex.File.Writer writer_data_;
    private Garrimex.BinaryBuilder builder_ = new Garrimex.BinaryBuilder(null);
    /// <summary>
    /// Four-byte scratch buffer that builder_ fills for both inst.bin records: the header word and
    /// the progress count.
    /// </summary>
    private byte[] bytes_inst_ = new byte[4];

    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.fullScreen = true;
        Input.multiTouchEnabled = false;
        // Passing true includes inactive children, so the error panel and the main panel are found
        // even when they start hidden.
        var list = gameObject.GetComponentsInChildren<RectTransform>(true);
        foreach (var obj in list)
        {
            if (obj.name == "txtProgress")
            {
                text_progress_ = obj.GetComponent<Text>();
                text_progress_.text = string.Empty;
            }
            else if (obj.name == "txtFileNumber")
            {
                text_file_number_ = obj.GetComponent<Text>();
                text_file_number_.text = string.Empty;
            }
            else if (obj.name == "ProgressBarMovable")
            {
                progress_bar_ = obj;
            }
            else if (obj.name == "main")
                go_main_ = obj.gameObject;
            else if (obj.name == "error")
                go_error_ = obj.gameObject;
        }
    }
    private void OnDestroy()
    {
        // Closes any writer left open if the object is destroyed mid-install, then gives the
        // screen back its normal sleep behaviour.
        if (writer_inst_ != null)
        {
            writer_inst_.Close();
            writer_inst_ = null;
        }
        if (writer_data_ != null)
        {
            writer_data_.Close();
            writer_data_ = null;
        }
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    // Update is called once per frame
    void Update()
    {
        // Garrimex.Input is refreshed before the state switch so that ERROR sees this frame's Edge
        // value.
        Garrimex.Input.Update();
        //----------------------------
        switch (state_)
        {
            case State.START:
                {
                    //--------------------
                    string plat = "Android/";
                    // The platform folder is fixed here, and the language folder comes from
                    // GameCore.getLangBase().
                    var url = URL_BASE + plat + GameCore.getLangBase() + "/";
                    server_path_data_ = url + "Data/";
                    server_path_sound_ = url + "Sound/";
                    server_path_movie_ = url + "Movie/";
                    //-
                    local_path_ = Define.LOCAL_PATH;
                    if (!Directory.Exists(local_path_))
                        Directory.CreateDirectory(local_path_);
                    if (!Directory.Exists(local_path_ + "/Sound"))
                        Directory.CreateDirectory(local_path_ + "/Sound");
                    if (!Directory.Exists(local_path_ + "/Movie"))
                        Directory.CreateDirectory(local_path_ + "/Movie");
                    // The trailing slash is added only after the directories are created, so later
                    // paths such as "Sound/" + name and "inst.bin" can be appended directly.
                    local_path_ += "/";
                    //-
                    type_max_ = new int[(int)Type.END];
                    // Sound and movie bounds add the earlier counts, so a single index runs across
                    // all three lists and GetType can compare it against plain thresholds.
                    type_max_[(int)Type.DATA] = ListData.Binary.Length;
                    type_max_[(int)Type.SOUND] = ListData.Binary.Length + ListSound.List.Length;
                    type_max_[(int)Type.MOVIE] = ListData.Binary.Length + ListSound.List.Length + ListMovie.List.Length;
                    max_ = type_max_[(int)Type.MOVIE];
                    //-
                    uint kRev = 0x883FFC69;
                    // inst.bin holds a 4-byte kRev word followed by a 4-byte entry count. A
                    // missing file, one shorter than 8 bytes or a mismatched first word restarts
                    // the install from entry 0.
                    var inst = Garrimex.File.Read(local_path_ + "inst.bin");
                    if (inst == null || inst.Length < 8)
                        write_now_ = 0;
                    else
                    {
                        var reader = new Garrimex.BinaryReader(inst);
                        uint check = (uint)reader.GetInt();
                        if (check != kRev)
                            write_now_ = 0;
                        else
                        {
                            write_now_ = reader.GetInt();
                            // A recorded count at or past max_ means every entry was already
                            // installed, so START skips straight to END.
                            if (write_now_ >= max_)
                            {
                                state_ = State.END;
                                break;
                            }
                        }
                    }
                    // Reading restarts at the first entry not yet recorded, and at its first part,
                    // so a partly written sound or movie entry is downloaded again in full.
                    read_now_ = write_now_;
                    read_now_no_ = 0;
                    //-
                    writer_inst_ = new Garrimex.File.Writer(local_path_ + "inst.bin", true);
                    // The header word is written at the start of inst.bin; later progress updates
                    // seek past these 4 bytes.
                    builder_.Set(bytes_inst_);
                    builder_.Add(kRev);
                    writer_inst_.Write(bytes_inst_);
                    // data.bin is opened here only when resuming inside the data range. Sound and
                    // movie writers are opened lazily in the StateWrite.WAIT step.
                    var now_type = GetType(read_now_);
                    if (now_type == Type.DATA)
                    {
                        writer_data_ = new Garrimex.File.Writer(local_path_ + "data.bin", false);
                        // The seek offset is 8 MiB times the entries already written; for example,
                        // write_now_ = 3 gives 25,165,824.
                        writer_data_.Seek(1024 * 1024 * 8 * write_now_);
                    }
                    //-
                    UpdateText();
                    go_main_.SetActive(true);
                    //-
                    state_ = State.MAIN;
                }
                break;
            case State.MAIN:
                {
                    //最大まで行ってなかったら
                    if (read_now_ < max_)
                    {
                        var type = GetType(read_now_);
                        //-- インターネットからの読み込み。
                        if (www_ == null)
                        {
                            string path = string.Empty;
                            switch (type)
                            {
                                case Type.DATA:
                                    {
                                        int no = read_now_;
                                        path = server_path_data_ + ListData.Binary[no];
                                        break;
                                    }
                                case Type.SOUND:
                                    {
                                        // Sound entries are numbered from the end of the data
                                        // range, so index 11 with 10 data entries picks
                                        // ListSound.List[1].
                                        int no = read_now_ - type_max_[(int)Type.DATA];
                                        path = server_path_sound_ + ListSound.List[no].list[read_now_no_];
                                        break;
                                    }
                                case Type.MOVIE:
                                    {
                                        int no = read_now_ - type_max_[(int)Type.SOUND];
                                        path = server_path_movie_ + ListMovie.List[no].list[read_now_no_];
                                        break;
                                    }
                            }
                            // The request runs in the background and is polled on later frames
                            // through www_.error and www_.isDone.
                            www_ = new WWW(path);
                        }
                        else
                        {
                            //--- エラーが発生した
                            if (www_.error != null)
                            {
                                // read_now_ is not advanced here, so when ERROR hands control back
                                // to MAIN, the same file is requested again.
                                www_.Dispose();
                                www_ = null;
                                go_error_.SetActive(true);
                                state_ = State.ERROR;
                            }
                            else if (www_.isDone && (bytes_ == null))
                            {
                                bytes_ = www_.bytes;
                                www_.Dispose();
                                www_ = null;
                                switch (type)
                                {
                                    case Type.DATA:
                                        {
                                            read_now_++;
                                            break;
                                        }
                                    case Type.SOUND:
                                        {
                                            // Steps through the entry's parts. For an entry with 3
                                            // parts, read_now_no_ goes 0, 1, 2; after the third
                                            // download it reaches 3, the entry index advances, and
                                            // the part index resets.
                                            read_now_no_++;
                                            int no = read_now_ - type_max_[(int)Type.DATA];
                                            if (ListSound.List[no].list.Length <= read_now_no_)
                                            {
                                                read_now_++;
                                                read_now_no_ = 0;
                                            }
                                            break;
                                        }
                                    case Type.MOVIE:
                                        {
                                            read_now_no_++;
                                            int no = read_now_ - type_max_[(int)Type.SOUND];
                                            if (ListMovie.List[no].list.Length <= read_now_no_)
                                            {
                                                read_now_++;
                                                read_now_no_ = 0;
                                            }
                                            break;
                                        }
                                }

                            }
                        }
                    }
                    //-
                    var write_type = GetType(write_now_);
                    switch (state_write_)
                    {
                        case StateWrite.WAIT:
                            if (bytes_ != null)
                            {
                                // Each downloaded byte is XORed in place with the same constant
                                // before being written.
                                for (int cnt = 0; cnt < bytes_.Length; cnt++)
                                    bytes_[cnt] ^= 0x39;
                                switch (write_type)
                                {
                                    // On the first part of a sound entry, its output file is
                                    // opened and the part count is loaded. Later parts reuse the
                                    // open writer. Data entries rely on the writer opened in
                                    // START.
                                    case Type.SOUND:
                                        {
                                            if (writer_data_ == null)
                                            {
                                                int no = write_now_ - type_max_[(int)Type.DATA];
                                                writer_data_ = new Garrimex.File.Writer(local_path_ + "Sound/" + ListSound.List[no].name, true);
                                                write_now_cnt_ = ListSound.List[no].list.Length;
                                            }
                                            break;
                                        }
                                    case Type.MOVIE:
                                        {
                                            if (writer_data_ == null)
                                            {
                                                int no = write_now_ - type_max_[(int)Type.SOUND];
                                                writer_data_ = new Garrimex.File.Writer(local_path_ + "Movie/" + ListMovie.List[no].name, true);
                                                write_now_cnt_ = ListMovie.List[no].list.Length;
                                            }
                                            break;
                                        }
                                }
                                writer_data_.WriteAsync(bytes_);
                                // Clearing bytes_ right after starting the asynchronous write lets
                                // the download step store the next file while this one is being
                                // written.
                                bytes_ = null;
                                state_write_ = StateWrite.DATA;
                            }
                            break;
                        case StateWrite.DATA:
                            if (!writer_data_.Writing)
                            {
                                bool next = true;
                                switch (write_type)
                                {
                                    case Type.DATA:
                                        {
                                            // After the last data entry, the file length is set to
                                            // the current position and data.bin is closed. Every
                                            // data entry counts as complete, so next stays true.
                                            if (write_now_ >= ListData.Binary.Length-1)
                                            {
                                                writer_data_.Length = (uint)writer_data_.Position;
                                                writer_data_.Close();
                                                writer_data_ = null;
                                            }
                                            break;
                                        }
                                    case Type.SOUND:
                                        {
                                            // While parts remain, next is false, so no progress is
                                            // recorded and the step returns to WAIT for the next
                                            // part of the same entry.
                                            --write_now_cnt_;
                                            if (write_now_cnt_ <= 0)
                                            {
                                                writer_data_.Length = (uint)writer_data_.Position;
                                                writer_data_.Close();
                                                writer_data_ = null;
                                            }
                                            else {
                                                next = false;
                                            }
                                            break;
                                        }
                                    case Type.MOVIE:
                                        {
                                            --write_now_cnt_;
                                            if (write_now_cnt_ <= 0)
                                            {
                                                writer_data_.Length = (uint)writer_data_.Position;
                                                writer_data_.Close();
                                                writer_data_ = null;
                                            }
                                            else {
                                                next = false;
                                            }
                                            break;
                                        }
                                }
                                //--
                                if (next)
                                {
                                    // Progress is recorded only after an entry's file is fully
                                    // written: write_now_ + 1 goes at offset 4, after the header.
                                    // An interruption mid-entry therefore replays that whole
                                    // entry.
                                    builder_.Set(bytes_inst_);
                                    builder_.Add(write_now_ + 1);
                                    writer_inst_.Seek(4);
                                    writer_inst_.WriteAsync(bytes_inst_);

                                    state_write_ = StateWrite.INST;
                                }
                                else
                                {
                                    state_write_ = StateWrite.WAIT;
                                }
                            }
                            break;
                        case StateWrite.INST:
                            if (!writer_inst_.Writing)
                            {
                                // write_now_ advances only after the progress record is on disk,
                                // keeping memory and inst.bin in step.
                                write_now_++;
                                UpdateText();
                                if (write_now_ < max_)
                                    state_write_ = StateWrite.WAIT;
                                else
                                {
                                    // After the last entry, the progress file is closed, "Finish"
                                    // is shown, and WAIT holds it for half a second.
                                    writer_inst_.Close();
                                    writer_inst_ = null;
                                    //---
                                    time_ = 0.5f;
                                    text_file_number_.text = "Finish";
                                    state_ = State.WAIT;
                                }

                            }
                            break;
                    }
                    //--
                    break;
                }
            case State.WAIT:
                {
                    time_ -= Time.deltaTime;
                    if (time_ <= 0.0f)
                    {
                        // Garrimex.Memory is cleared before END, which runs GameResources.Init and
                        // requests the scene load once by moving to NONE.
                        Garrimex.Memory.Clear();
                        state_ = State.END;
                    }
                    break;
                }
            case State.END:
                {
                    GameResources.Init();
                    UnityEngine.SceneManagement.SceneManager.LoadScene("startup");
                    state_ = State.NONE;
                    break;
                }
            case State.ERROR:
                {
                    // The error panel stays up until Garrimex.Input.Edge is true; returning to
                    // MAIN with www_ null then retries the failed file.
                    if (Garrimex.Input.Edge)
                    {
                        go_error_.SetActive(false);
                        state_ = State.MAIN;
                    }
                    break;
                }
        }//switch.
    }
    private void UpdateText()
    {
        // Bar width runs from 16 to 800 units. For example, 50 of 200 gives rate 0.25, a width of
        // 784 × 0.25 + 16 = 212, "25%" and "50 / 200". Below 1% the width stays at 16 and the bar
        // is hidden.
        float rate = (float)write_now_ / max_;
        var size = progress_bar_.sizeDelta;
        size.x = (rate < 0.01f) ? 16.0f : 784.0f * rate + 16.0f;
        progress_bar_.sizeDelta = size;
        if (size.x == 16.0f)
        {
            if (progress_bar_.gameObject.activeSelf)
                progress_bar_.gameObject.SetActive(false);
        }
        else
        {
            if (!progress_bar_.gameObject.activeSelf)
                progress_bar_.gameObject.SetActive(true);
        }
        text_progress_.text = string.Format("{0}%", (int)(rate * 100));
        text_file_number_.text = string.Format("{0} / {1}", write_now_, max_);
    }
    private Type GetType(int no)
    {
        // Compares the index against the cumulative bounds in order. With bounds 10, 13 and 15,
        // index 9 is DATA, 12 is SOUND, 14 is MOVIE, and 15 or more is END.
        if(no < type_max_[(int)Type.DATA])
        {
            return Type.DATA;
        }
        if (no < type_max_[(int)Type.SOUND])
        {
            return Type.SOUND;
        }
        if (no < type_max_[(int)Type.MOVIE])
        {
            return Type.MOVIE;
        }
        return Type.END;
    }
}
