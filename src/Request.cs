/*
 * Makes coroutines take turns in arrival order. Get appends a request, and only the head is marked
 * done, so only its holder stops waiting; Next drops the head and releases the following one. The
 * manager wraps the queue and times with a Stopwatch how long each holder keeps the head.
 */
using UnityEngine;
using System.Diagnostics;

public class CoroutineRequest : CustomYieldInstruction
{
	private CoroutineRequest next_;
	private bool done_;

	public override bool keepWaiting
	{
		get { return !done_; }
	}

	public bool isDone
	{
		get { return done_; }
		set { done_ = value; }
	}

	public CoroutineRequest Next
	{
		get { return next_; }
		set { next_ = value; }
	}
}

public class CoroutineRequestQueue
{
	private CoroutineRequest head_;

	public bool IsNext
	{
		get { return head_ != null; }
	}

	public CoroutineRequest Get()
	{
		var request = new CoroutineRequest();
		if (head_ == null)
		{
			head_ = request;
			// The first request into an empty queue is released at once.
			request.isDone = true;
		}
		else
		{
			// Walks to the tail, so Get takes time linear in queue length.
			var node = head_;
			while (node.Next != null) node = node.Next;
			node.Next = request;
		}
		return request;
	}

	public void Next()
	{
		if (head_ == null) return;
		head_ = head_.Next;
		if (head_ != null) head_.isDone = true;
	}
}

public class CoroutineRequestManager
{
	private CoroutineRequestQueue queue_ = new CoroutineRequestQueue();
	private Stopwatch sw_ = new Stopwatch();

	public CoroutineRequest Get()
	{
		CoroutineRequest request = queue_.Get();
		if (request.isDone) sw_.Start();
		return request;
	}

	public float End()
	{
		double delta_time = 0.0;

		if (sw_.IsRunning)
		{
			sw_.Stop();
			// Seconds the head was held, e.g. 5,000,000 ticks at a Frequency of 10,000,000 give
			// 0.5; zero if the watch was not running.
			delta_time = (double)sw_.ElapsedTicks / Stopwatch.Frequency;
			sw_.Reset();
		}

		queue_.Next();
		// Restarts timing for the newly released head, if there is one.
		if (queue_.IsNext) sw_.Start();

		return (float)delta_time;
	}
}
