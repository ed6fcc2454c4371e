/*
 * Times nested code sections with a stack of stopwatches. Start pushes a new one, and End pops the
 * most recent and logs a warning when it ran longer than one 60 fps frame. Start and End calls
 * must pair in last-in, first-out order.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// 処理時間の計測(デバッグ用). Start と End で囲んだ区間(入れ子可)が1フレームを超えたら警告を出す.
/// </summary>
public class dbgProfiler
{
	/// <summary>
	/// 1000/60 is about 16.7 ms.
	/// </summary>
	const double FrameMs = 1000.0 / 60.0;

	static Stack<KeyValuePair<string, Stopwatch>> stack_ = new Stack<KeyValuePair<string, Stopwatch>>();

	public static void Start( string name )
	{
		stack_.Push( new KeyValuePair<string, Stopwatch>( name, Stopwatch.StartNew() ) );
	}

	public static void End()
	{
		// Start のない End は無視
		if( stack_.Count == 0 ) return;
		// Pops the most recent Start, so an inner section must end before its outer one.
		KeyValuePair<string, Stopwatch> sample = stack_.Pop();
		double ms = sample.Value.Elapsed.TotalMilliseconds;
		if( ms > FrameMs )
		{
			UnityEngine.Debug.LogWarning( "dbgProfiler: " + sample.Key + " " + ms.ToString( "F1" ) + "ms" );
		}
	}
}
