/*
 * Loads one named asset bundle asynchronously as an object a coroutine can yield on. Each request
 * is linked into a circular list around the sentinel root_, and UpdateAll, called once a frame,
 * steps every request's state machine. A request borrows a DataReader from the entry_ pool, reads
 * the packed bytes, and returns the reader. It then creates the bundle from memory, loads its
 * first asset and unloads the bundle while keeping the asset, and on the next frame unlinks
 * itself. The static create_ set lets only one bundle per filename exist at a time; other requests
 * for the same name wait in CREATE.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameResourceRequest : CustomYieldInstruction
{
	static DataReader entry_; //! 読み込みの入口アドレス
	protected AssetBundle ab_;
	protected AssetBundleRequest abr_;
	private GameResourceRequest prev_;
	private GameResourceRequest next_;
	private UnityEngine.Object obj_;
	private string filename_;
	private DataReader reader_;
	private byte[] bytes_;
	private AssetBundleCreateRequest abcr_;
	private bool done_;
	private State state_;
	/// <summary>
	/// Sentinel whose next_ and prev_ point to itself while no request is pending.
	/// </summary>
	static GameResourceRequest root_ = new GameResourceRequest();
	static HashSet<string> create_ = new HashSet<string>(); 

	public GameResourceRequest(string filename)
	{
		// Inserts before root_, at the list tail, so UpdateAll visits requests in creation order.
		next_ = root_;
		prev_ = root_.prev_;
		prev_.next_ = this;
		next_.prev_ = this;

		filename_ = filename;
	}

	private GameResourceRequest()
	{
		next_ = prev_ = this;
	}

	public UnityEngine.Object asset
	{
		get { return obj_; }
	}

	public override bool keepWaiting
	{
		get { return !done_; }
	}

	public bool isDone
	{
		get { return done_; }
	}

	public static void Init()
	{
		// Builds a pool of four readers, so at most four requests read at once; the rest stay in
		// START until a reader comes back.
		for (int i = 0; i < 4; ++i) entry_ = new DataReader() { Next = entry_ };
	}

	public static void UpdateAll()
	{
		for (var gm = root_.next_; gm != root_;)
		{
			// next_ is saved first because Update in END unlinks gm and nulls its next_.
			GameResourceRequest tmp = gm.next_;
			gm.Update();
			gm = tmp;
		}
	}

	public static void DeleteAll()
	{
		for (GameResourceRequest gm = root_.next_; gm != root_; gm = gm.next_)
		{
			if (gm.reader_ != null) gm.reader_.Delete();
		}

		while (entry_ != null)
		{
			entry_.Delete();
			entry_ = entry_.Next;
		}
	}

	private void Update()
	{
		switch (state_)
		{
			case State.START:
				{
					if (entry_ != null)
					{
						reader_ = entry_;
						entry_ = entry_.Next;
						reader_.ReadAsync(filename_);
						state_ = State.READ_BYTES;
					}
				}
				break;
			case State.READ_BYTES:
				{
					if (reader_.Reading) return;

					bytes_ = reader_.GetAsync();

					//リーダーを入口に戻す
					reader_.Next = entry_;
					entry_ = reader_;
					reader_ = null;

					// A null result (unknown name, failed or short read) finishes the request with
					// asset left null.
					if (bytes_ == null)
					{
						done_ = true;
						state_ = State.END;
					}
					else if (create_.Add(filename_)) //同じアセットバンドルから作ってはならない
					{
						// A filename already in create_ has a bundle loaded, so this request keeps
						// its bytes and retries from CREATE each frame.
						abcr_ = AssetBundle.LoadFromMemoryAsync(bytes_);
						bytes_ = null;
						state_ = State.CREATE_ASYNC;
					}
					else state_ = State.CREATE;
				}
				break;
			case State.CREATE:
				{
					if (create_.Add(filename_))
					{
						abcr_ = AssetBundle.LoadFromMemoryAsync(bytes_);
						bytes_ = null;
						state_ = State.CREATE_ASYNC;
					}
				}
				break;
			case State.CREATE_ASYNC:
				{
					if (!abcr_.isDone) return;

					ab_ = abcr_.assetBundle;
					abcr_ = null;
					LoadAssetAsync();

					state_ = State.READ_OBJECT;
				}
				break;
			case State.READ_OBJECT:
				{
					if (!abr_.isDone) return;

					obj_ = abr_.asset;
					abr_ = null;

					//コルーチンを終える
					done_ = true;

					// Unload(false) frees the bundle but keeps obj_; removing the name from
					// create_ lets a waiting request for the same file go on.
					ab_.Unload(false);
					ab_ = null;

					create_.Remove(filename_);

					//このクラスを破棄する準備
					filename_ = null;
					state_ = State.END;
				}
				break;
			// Reached on the frame after done_ is set; unlinking here stops UpdateAll from
			// visiting the request again.
			case State.END:
				{
					//コルーチン用のリストから無くす
					prev_.next_ = next_;
					next_.prev_ = prev_;
				
					//リストの親子関係を破壊
					next_ = null;
					prev_ = null;
				
					//読み込みが完全に終わったら、変数の削除は自動
				}
				break;
		}
	}

	protected virtual void LoadAssetAsync()
	{
		// Only the first name from GetAllAssetNames is loaded; Generic loads that same name as
		// type Type.
		abr_ = ab_.LoadAssetAsync(ab_.GetAllAssetNames()[0]);
	}

	public class Generic<Type> : GameResourceRequest where Type : UnityEngine.Object
	{
		public Generic(string str) : base(str) { }
		protected override void LoadAssetAsync()
		{
			abr_ = ab_.LoadAssetAsync<Type>(ab_.GetAllAssetNames()[0]);
		}
	}

	private enum State
	{
		START,
		READ_BYTES,
		CREATE,
		CREATE_ASYNC,
		READ_OBJECT,
		END
	}
}
