/*
 * Computes grid routes on a low-priority background thread so path searches don't stall the frame.
 * Callers queue a Context and yield on Exec until the worker removes it. The worker first fills
 * the shared idx array with path costs spreading out from the end grid (SetIndex). It then walks
 * from the start grid downhill along those costs to build the route (SetRoute). Init must run
 * before any search, because it allocates idx and starts the thread; Dispose stops the thread and
 * waits for it to exit.
 */
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using MeldavelMC.Unity;

public static class RouteSearch {
	/// <summary>
	/// Cost table shared by every search, one entry per map grid, indexed by Map.GridToIndex. Zero
	/// means not yet reached, and the end grid is 1. It is cleared and refilled for each context,
	/// so only one search can use it at a time.
	/// </summary>
	public static ulong[] idx;
	public static bool enabled { get; set; }
	/// <summary>
	/// Volatile so the worker sees a stop request at its next loop check without locking.
	/// </summary>
	private static volatile bool bShouldStop = false;
	private static Context currentContext = null;

	/// <summary>
	/// One search request: fill st and end through Init, queue it with Exec, then read route once
	/// it leaves the queue. The route list is reused across Init calls.
	/// </summary>
	public class Context {
		public List<Vector3> route;
		public Map.Grid st;
		public Map.Grid end;
		/// <summary>
		/// After a search this is false only if SetIndex reached st, or if st and end are the same
		/// grid; SetRoute runs only when it is false.
		/// </summary>
		public bool bError;

		public Context() {
			route = new List<Vector3>();
		}

		public void Init(Map.Grid _st, Map.Grid _end) {
			st = _st;
			end = _end;
			bError = false;
			route.Clear();
		}
	}

	private static Thread thread;
	/// <summary>
	/// The list itself serves as the lock object for every queue access. The head entry stays in
	/// the list while the worker processes it, so it still counts as queued until it is finished.
	/// </summary>
	private static volatile List<Context> contextQueue = new List<Context>();

	public static bool isSearching {
		get {
			return contextQueue.Count > 0 ? true : false;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public static void Init() {
		// When disabled, no table is allocated and no thread starts, so queued contexts are never
		// processed.
		if (enabled == false) { return; }
		// Clears any stop request left by Dispose, so a restart through Abort gets a running
		// worker.
		bShouldStop = false;
		idx = new ulong[Map.mapGridX * Map.mapGridY];
		if (thread == null) {
			thread = new Thread(WorkerThread);
			thread.IsBackground = true;
			thread.Priority = System.Threading.ThreadPriority.Lowest;
			thread.Start();
		}
	}
	
	/// <summary>
	/// 後始末とスレッド終了処理
	/// </summary>
	public static void Dispose() {
		if (thread != null) {
			bShouldStop = true;
			// Blocks the caller until the worker checks bShouldStop, which can take up to the
			// current 500 ms sleep or the rest of an ongoing search step.
			thread.Join();
		}
		thread = null;
		currentContext = null;
	}

	/// <summary>
	/// 考えてもらう。(非同期)
	/// </summary>
	/// <param name="context"></param>
	public static IEnumerator Exec(Context context) {
		lock (contextQueue) {
			// A context that is already queued is not added twice; the caller just waits on the
			// existing entry.
			if (!contextQueue.Contains(context)) {
				contextQueue.Enqueue(context);
			}
		}
		// Returns to the coroutine caller every frame until the worker removes the context, or
		// until RemoveQueue or ClearQueue removes it.
		while (IsQueued(context)) {
			yield return null;
		}
	}

	private static bool IsQueued(Context c) {
		lock (contextQueue) {
			return contextQueue.Contains(c);
		}
	}

	/// <summary>
	/// 中断する。
	/// </summary>
	public static void Abort() {
		Dispose();
		// Restarts the worker by stopping it and starting a new one. Contexts still in the queue
		// are not cleared by this.
		Init();
	}

	/// <summary>
	/// 指定されているContextを処理キューから削除する。
	/// </summary>
	/// <param name="c"></param>
	public static void RemoveQueue(Context c) {
		lock (contextQueue) { contextQueue.Remove(c); }
	}

	/// <summary>
	/// 処理キューをクリアする。
	/// </summary>
	public static void ClearQueue() {
		lock (contextQueue) { contextQueue.Clear(); }
	}

	/// <summary>
	/// 指定されているContextはいま処理してる場合はtrue。
	/// 処理してない場合はfalse。
	/// </summary>
	public static bool IsCurrentSearching(Context c) {
		return currentContext == c ? true : false;
	}

	#region thread procedures

	/// <summary>
	/// スレッド処理
	/// </summary>
	static void WorkerThread() {
		// Polls the queue and sleeps 500 ms while it is empty. It takes the head under the lock
		// but processes it outside the lock, and removes it only after SetIndex and SetRoute have
		// finished.
		while ( !bShouldStop ) {
			if (contextQueue.Count <= 0) {
				Thread.Sleep(500);
			} else {
				lock (contextQueue) { currentContext = contextQueue.Count > 0 ? contextQueue[0] : null; }
				// Covers the case where the queue was emptied between the unlocked Count check and
				// taking the lock.
				if (currentContext == null) { continue; }

				SetIndex(currentContext);
				if (bShouldStop == false && currentContext.bError == false) {
					SetRoute(currentContext);
				}

				lock (contextQueue) { contextQueue.Remove(currentContext); }
				currentContext = null;
			}
		}
	}

	/// <summary>
	/// Paired with offset_y, this gives the four orthogonal neighbours: left, right, down and up.
	/// There are no diagonals.
	/// </summary>
	static int[] offset_x = new int[]{-1, 1, 0, 0};
	static int[] offset_y = new int[]{0, 0, -1, 1};

	/// <summary>
	/// 番号を作成する。
	/// </summary>
	/// <param name="context"></param>
	static void SetIndex(Context context) {
		// Spreads costs outward from the end grid. A neighbour's number becomes its parent's
		// number plus the neighbour's own move cost, and it is updated and queued again whenever a
		// smaller number is found. For example, if end is 1 and a neighbour has cost 2, the
		// neighbour gets 3; if a cell with cost 1 is then reached from a grid numbered 3, it gets
		// 4.
		Queue<Map.Grid> gridQue = new Queue<Map.Grid>();

		System.Array.Clear(idx, 0, idx.Length);
		Thread.Sleep(1);

		idx[Map.GridToIndex(context.end)] = 1;
		// If start equals end, only the end is numbered and bError keeps the false value set by
		// Context.Init, so SetRoute gives a one-point route.
		if (context.end.IsEqual(context.st)) { return; }
		gridQue.Enqueue(context.end);
		bool isError = false;
		int sleepCount = 0;
		while (bShouldStop == false && gridQue.Count > 0) {
			Map.Grid baseGrid = gridQue.Dequeue();
			if (baseGrid.isValid == false) { continue; }
			ulong baseIdx = idx[Map.GridToIndex(baseGrid)];
			
			for (int i = 0; i < offset_x.Length; ++i) {
				Map.Grid grid = new Map.Grid(baseGrid.x + offset_x[i], baseGrid.y + offset_y[i]);
				if (grid.isValid == false) { continue; }
				
				ulong gridIdx = idx[Map.GridToIndex(grid)];
				ulong newGridIdx = baseIdx + (ulong)Map.cell[Map.GridToIndex(grid)].GetMoveCost();
				// Skips a neighbour only if it is already numbered with a value no larger than the
				// new one. An unnumbered (zero) neighbour is always taken.
				if (gridIdx > 0 && gridIdx <= newGridIdx) {
					continue;
				}
				
				idx[Map.GridToIndex(grid)] = newGridIdx;
				if (grid.IsEqual(context.st)) { isError = true; }
				gridQue.Enqueue(grid);
			}

			// Sleeps about 1 ms after every 128 dequeued grids to yield the CPU during long
			// searches.
			if ((++sleepCount) > 128) {
				Thread.Sleep(1);
				sleepCount = 0;
			}
		}
		context.bError = !isError;
	}
	
	/// <summary>
	/// 生成された番号から、戻る方向を判定して、ルート情報を作成する。
	/// </summary>
	/// <param name="context"></param>
	static void SetRoute(Context context) {
		// Starts at st and repeatedly steps to the neighbour with the smallest nonzero number that
		// is strictly below the current one, adding each grid's world position. The walk stops
		// when no neighbour is lower, which normally happens at the end grid, numbered 1. If
		// stopped early, the route is left partial.
		Map.Grid maxGrid;
		Map.Grid baseGrid = context.st;
		Thread.Sleep(1);
		int sleepCount = 0;
		do {
			context.route.Add(Map.GridToWorld(baseGrid, true));

			ulong maxIdx = idx[Map.GridToIndex(baseGrid)];
			maxGrid = null;

			for (int i = 0; i < offset_x.Length; ++i) {
				Map.Grid grid = new Map.Grid();
				grid.x = baseGrid.x + offset_x[i];
				grid.y = baseGrid.y + offset_y[i];
				if (grid.isValid == false) { continue; }
				int gridIdx = Map.GridToIndex(grid);
				if (idx[gridIdx] <= 0) { continue; }
				if (maxIdx <= idx[gridIdx]) { continue; }
				maxIdx = idx[gridIdx];
				maxGrid = grid;
			}

			baseGrid = maxGrid;
			if ((++sleepCount) > 128) {
				Thread.Sleep(1);
				sleepCount = 0;
			}
		} while (bShouldStop == false && maxGrid != null);
	}

	#endregion
}
