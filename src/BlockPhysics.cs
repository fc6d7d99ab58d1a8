/*
 * Finds blocks that have lost support and hands them to the world as falling blocks, working in
 * small time-budgeted steps on a Unity coroutine. Removing or placing a block first updates
 * per-cell stability through StabilityCalculator, then queues nearby cells. Cells left at
 * stability 0 go to an isolation search that collects their whole connected body. Partly supported
 * cells go to a layered check that weighs mass against support. Both searches add the cells that
 * fail to fallingPositions, which each tick moves through pendingBlocks and pendingFalls before
 * World2.AddFallingBlock is called for cells that still hold a block. Initialize must run first,
 * because Awake builds every collection and the coroutine is started there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BlockPhysics
{
	private World2 world;

	private MonoBehaviour monoBehaviour;

	private StabilityCalculator stabilityCalculator;

	private BlockPhysics.ReservedStateOne reservedStateOne;

	private BlockPhysics.ReservedStateTwo reservedStateTwo;

	/// <summary>
	/// Cells chosen to fall but not yet handed on; the searches add to it while holding a lock on
	/// the set itself, and ProcessFallingBlocks removes entries under the same lock.
	/// </summary>
	private HashSet<Vector3i> fallingPositions;

	/// <summary>
	/// Cells with stability 1 to 14 waiting for physicsStability; producers stop adding once it
	/// holds maxQueuedStability entries.
	/// </summary>
	private Queue<Vector3i> stabilityQueue;

	/// <summary>
	/// Cells whose stability became 0, waiting for physicsIsolation; it has no size cap, unlike
	/// stabilityQueue.
	/// </summary>
	private Queue<Vector3i> isolationQueue;

	private Queue<BlockPhysics.PendingBlock> pendingBlocks;

	private Queue<BlockPhysics.PendingFall> pendingFalls;

	/// <summary>
	/// Fifteen sets indexed by stability value; GetLowerLayer fills them.
	/// </summary>
	private HashSet<Vector3i>[] stabilityLayerPositions;

	/// <summary>
	/// Cells from the latest physicsStability call, kept parallel to debugColors with one colour
	/// per cell.
	/// </summary>
	private List<Vector3i> debugPositions;

	private List<Color> debugColors;

	private List<Vector3i> supportPositions;

	/// <summary>
	/// Most rings physicsStability expands before it gives up with no result.
	/// </summary>
	public int maxSearchDepth = 20;

	public float stabilityScale = 1f;

	public float neighbourWeight = 0.5f;

	public float debugDuration = 5f;

	public float gizmoRadius = 2f;

	public float maxFallDistance = 5f;

	public int stabilityLayers = 12;

	public float massFactor = 0.5f;

	[Range(0f, 2f)]
	public float updateInterval = 0.1f;

	[Range(10f, 10000f)]
	public int maxIsolationSize = 1000;

	[Range(10f, 1000f)]
	public int maxQueuedStability = 200;

	/// <summary>
	/// Per-tick limit, shared by the falling stage and both queue loops because the enumerator
	/// restarts its stopwatch only once per tick.
	/// </summary>
	[Range(100f, 10000f)]
	public int timeBudgetMicroseconds = 10000;

	/// <summary>
	/// Order matters: Awake must build the queues before the coroutine's first step reads them. The
	/// coroutine runs on the given MonoBehaviour, so it lives only as long as that component runs
	/// coroutines.
	/// </summary>
	public void Initialize(MonoBehaviour _monoBeavhiour, World2 _world)
	{
		world = _world;
		stabilityCalculator = new StabilityCalculator(_world);
		Awake();
		monoBehaviour = _monoBeavhiour;
		monoBehaviour.StartCoroutine(UpdatePhysicsIterator());
	}

	~BlockPhysics()
	{
	}

	public void OnChunksLoaded(List<Chunk> _chunks)
	{
	}

	public void OnChunkLoaded(Chunk _chunk)
	{
	}

	public void OnChunkUnloaded(Chunk _chunk)
	{
	}

	public void OnBlockRemoved(int _worldX, int _worldY, int _worldZ)
	{
		// Stability is recalculated before the neighbours are read, so the checks below see values
		// that no longer include the removed cell.
		stabilityCalculator.RecalculateAround(new Vector3i(_worldX, _worldY, _worldZ));
		Vector3i removedPosition = new Vector3i(_worldX, _worldY, _worldZ);
		Vector3i[] allDirections = Vector3i.AllDirections;
		foreach (Vector3i direction in allDirections)
		{
			Vector3i neighbour = removedPosition + direction;
			if (world.GetBlock(neighbour).type == 0)
			{
                continue;
			}
			// A neighbour left at 0 was reached by no propagated stability and goes to the
			// isolation search. Values 1 to 14 get the layered load check while that queue has
			// room, and 15 is skipped.
			int stability = world.GetStability(neighbour);
			if (stability == 0)
			{
				isolationQueue.Enqueue(neighbour);
			}
			else if (stability < 15 && stabilityQueue.Count < maxQueuedStability)
			{
				stabilityQueue.Enqueue(neighbour);
			}
		}
	}

	public void OnBlockPlaced(int _worldX, int _worldY, int _worldZ, BlockValue _blockValue)
    {
		// The placed cell itself is queued so physicsStability can test whether it carries its own
		// mass.
		stabilityCalculator.UpdateOnBlockChange(new Vector3i(_worldX, _worldY, _worldZ), _blockValue);
		if (stabilityQueue.Count < maxQueuedStability)
		{
			stabilityQueue.Enqueue(new Vector3i(_worldX, _worldY, _worldZ));
		}
	}

	/// <summary>
	/// Breadth-first search through every non-air cell connected to _start across the six faces; it
	/// never reads stability. It returns null as soon as the body reaches maxIsolationSize cells,
	/// otherwise the whole body. With the default 1000, a 999-cell body is returned, but adding the
	/// 1000th cell aborts the search.
	/// </summary>
	private List<Vector3i> physicsIsolation(Vector3i _start)
	{
		HashSet<Vector3i> visited = new HashSet<Vector3i>();
		Queue<Vector3i> queue = new Queue<Vector3i>();
		queue.Enqueue(_start);
		visited.Add(_start);
		while (queue.Any())
		{
			Vector3i current = queue.Dequeue();
			Vector3i[] allDirections = Vector3i.AllDirections;
			foreach (Vector3i direction in allDirections)
			{
				Vector3i neighbour = current + direction;
				if (world.GetBlock(neighbour).type != 0 && !visited.Contains(neighbour))
				{
					visited.Add(neighbour);
					if (visited.Count >= maxIsolationSize)
					{
						return null;
					}
					queue.Enqueue(neighbour);
				}
			}
		}
		return visited.Distinct().ToList();
	}

	/// <summary>
	/// Grows outward from _start one ring at a time, up to maxSearchDepth rings, and compares the
	/// running mass of all expanded cells with the current ring's support. When mass first exceeds
	/// support, every expanded cell is returned to fall. If no ring is overloaded, the result is
	/// null.
	/// </summary>
	private List<Vector3i> physicsStability(Vector3i _start)
	{
		List<Vector3i> result = null;
		this.debugPositions.Clear();
		this.debugColors.Clear();
		this.supportPositions.Clear();
		// A grounded start has nothing to check.
		if (this.world.GetStability(_start) == 15)
		{
			this.supportPositions.Add(_start);
			return null;
		}
		HashSet<Vector3i> hashSet = new HashSet<Vector3i>();
		hashSet.Add(_start);
		HashSet<Vector3i> visited = hashSet;
		Queue<Vector3i> currentLayer = new Queue<Vector3i>();
		currentLayer.Enqueue(_start);
		Queue<Vector3i> nextLayer = new Queue<Vector3i>();
		int groundSupport = 0;
		int mass = 0;
		int i = 0;
		while (i < this.maxSearchDepth)
		{
			// Support restarts each ring from the grounded total found so far, while mass keeps
			// growing across rings.
			int support = groundSupport;
			foreach (Vector3i position in currentLayer)
			{
				BlockValue block = this.world.GetBlock(position);
				// Without Block.list every mass counts as 0.
				mass += ((Block.list != null) ? Block.list[block.type].blockMaterial.mass : 0);
				Vector3i[] allDirectionsShuffled = Vector3i.AllDirectionsShuffled;
				foreach (Vector3i direction in allDirectionsShuffled)
				{
					Vector3i neighbour = position + direction;
					int stability = this.world.GetStability(neighbour);
					if (stability == 15)
					{
						BlockValue neighbourBlock = this.world.GetBlock(neighbour);
						int connection = block.GetConnectionStrength(neighbourBlock);
						support += connection;
						groundSupport += connection;
						this.supportPositions.Add(neighbour);
					}
					else if (stability > 0 && visited.Add(neighbour))
					{
						nextLayer.Enqueue(neighbour);
						// A supporting cell directly below adds 100000, which outweighs any ring
						// mass below that.
						if (direction.Equals(Vector3i.down))
						{
							support += 100000;
						}
						else
						{
							support += block.GetConnectionStrength(this.world.GetBlock(neighbour));
						}
					}
				}
			}
			this.debugPositions.AddRange(currentLayer);
			// Lerp clamps mass/support to 0..1, so the debug colour runs from blue for light load
			// to red at or above equal load.
			Color item = Color.Lerp(Color.blue, Color.red, mass / (float)support);
			for (int j = 0; j < currentLayer.Count; j++)
			{
				this.debugColors.Add(item);
			}
			// Example: _start has mass 50, one stability-15 neighbour of strength 20 and one
			// stability-8 side neighbour of strength 10. Support is 30, 50 > 30, and the result is
			// {_start}.
			if (mass > support)
			{
				// visited also holds the ring just found; removing nextLayer leaves only the cells
				// whose mass was counted.
				result = visited.Except(nextLayer).ToList<Vector3i>();
				break;
			}
			// No new cells means the expanded body carried all its mass, so nothing falls.
			if (nextLayer.IsEmpty<Vector3i>())
			{
				break;
			}
			currentLayer.Clear();
			foreach (Vector3i next in nextLayer)
			{
				currentLayer.Enqueue(next);
			}
			nextLayer.Clear();
			i++;
		}
		return result;
	}

	/// <summary>
	/// Treats the first cell's stability as the level of the whole layer. It collects neighbours
	/// one level higher, or at the same level directly below, and hashSet.Add counts each only
	/// once. _support adds the connection strength from the layer cell that first found the
	/// neighbour, plus 100000 per neighbour found downward.
	/// </summary>
	private HashSet<Vector3i> GetSupportingLayer(HashSet<Vector3i> _layer, out int _support)
	{
		HashSet<Vector3i> hashSet = new HashSet<Vector3i>();
		_support = 0;
		if (_layer.IsEmpty<Vector3i>())
		{
			return hashSet;
		}
		int stability = this.world.GetStability(_layer.First<Vector3i>());
		foreach (Vector3i position in _layer)
		{
			BlockValue block = this.world.GetBlock(position);
			Vector3i[] allDirectionsShuffled = Vector3i.AllDirectionsShuffled;
			for (int i = 0; i < allDirectionsShuffled.Length; i++)
			{
				Vector3i direction = allDirectionsShuffled[i];
				Vector3i neighbour = position + direction;
				int neighbourStability = this.world.GetStability(neighbour);
				if ((neighbourStability == stability + 1 || (neighbourStability == stability && direction.Equals(Vector3i.down))) && hashSet.Add(neighbour))
				{
					BlockValue neighbourBlock = this.world.GetBlock(neighbour);
					_support += block.GetConnectionStrength(neighbourBlock);
					if (direction.Equals(Vector3i.down))
					{
						_support += 100000;
					}
				}
			}
		}
		return hashSet;
	}

	/// <summary>
	/// Returns neighbours one level below the first cell's stability. It also records both those
	/// and same-level neighbours in stabilityLayerPositions at their stability index.
	/// </summary>
	private HashSet<Vector3i> GetLowerLayer(HashSet<Vector3i> _layer)
	{
		HashSet<Vector3i> hashSet = new HashSet<Vector3i>();
		if (_layer.IsEmpty<Vector3i>())
		{
			return hashSet;
		}
		int stability = this.world.GetStability(_layer.First<Vector3i>());
		foreach (Vector3i position in _layer)
		{
			Vector3i[] allDirectionsShuffled = Vector3i.AllDirectionsShuffled;
			for (int i = 0; i < allDirectionsShuffled.Length; i++)
			{
				Vector3i neighbour = position + allDirectionsShuffled[i];
				int neighbourStability = this.world.GetStability(neighbour);
				if (neighbourStability == stability - 1)
				{
					hashSet.Add(neighbour);
					this.stabilityLayerPositions[neighbourStability].Add(neighbour);
				}
				if (neighbourStability == stability)
				{
					this.stabilityLayerPositions[neighbourStability].Add(neighbour);
				}
			}
		}
		return hashSet;
	}

	/// <summary>
	/// Steps down through ever-lower layers from GetLowerLayer until one comes back empty. The
	/// inner call binds to this same HashSet overload, because its argument matches that type
	/// exactly.
	/// </summary>
	private int getMassSum(HashSet<Vector3i> _layer)
	{
		int massSum = 0;
		if (_layer.IsEmpty<Vector3i>())
		{
			return massSum;
		}
		HashSet<Vector3i> lowerLayer;
		for (HashSet<Vector3i> currentLayer = _layer; currentLayer.Any<Vector3i>(); currentLayer = lowerLayer)
		{
			lowerLayer = this.GetLowerLayer(currentLayer);
			massSum += this.getMassSum(lowerLayer);
		}
		return massSum;
	}

	/// <summary>
	/// Sums GetBlockMass over the cells; an empty sequence gives 0.
	/// </summary>
	private int getMassSum(IEnumerable<Vector3i> _positions)
	{
		return _positions.Sum(new Func<Vector3i, int>(this.GetBlockMass));
	}

	/// <summary>
	/// Starting at int.MinValue makes the result always one of the six neighbour values.
	/// </summary>
	private int GetMaxNeighbourStability(Vector3i _position)
	{
		int maxStability = int.MinValue;
		Vector3i[] allDirections = Vector3i.AllDirections;
		foreach (Vector3i direction in allDirections)
		{
			int stability = this.world.GetStability(_position + direction);
			if (stability > maxStability)
			{
				maxStability = stability;
			}
		}
		return maxStability;
	}

	private void unionWithHashSetPositions(IList<Vector3i> _positions)
	{
		lock (this.fallingPositions)
		{
            this.fallingPositions.UnionWith(_positions);
		}
	}

	private BlockPhysics.PendingFall CreatePendingFall(BlockPhysics.PendingBlock _pendingBlock)
	{
		return new BlockPhysics.PendingFall
		{
			position = _pendingBlock.position
		};
	}

	private BlockPhysics.PendingBlock CreatePendingBlock(Vector3i _position)
	{
		BlockPhysics.PendingBlock pendingBlock = new BlockPhysics.PendingBlock(this.world, _position);
		return pendingBlock;
	}

	/// <summary>
	/// Every queue and set field stays null until this runs.
	/// </summary>
	protected void Awake()
	{
		this.stabilityLayerPositions = new HashSet<Vector3i>[15];
		for (int i = 0; i < 15; i++)
		{
			this.stabilityLayerPositions[i] = new HashSet<Vector3i>();
		}
		this.fallingPositions = new HashSet<Vector3i>();
		this.stabilityQueue = new Queue<Vector3i>();
		this.isolationQueue = new Queue<Vector3i>();
		this.pendingBlocks = new Queue<BlockPhysics.PendingBlock>();
		this.pendingFalls = new Queue<BlockPhysics.PendingFall>();
		this.debugPositions = new List<Vector3i>();
		this.debugColors = new List<Color>();
		this.supportPositions = new List<Vector3i>();
	}

	protected void Start()
	{
	}

	protected IEnumerator UpdatePhysicsIterator()
	{
		// Unity's coroutine runner steps this hand-written enumerator through MoveNext.
		return new BlockPhysics.UpdatePhysicsEnumerator(this);
	}

	/// <summary>
	/// Moves cells through three stages under one time budget: fallingPositions to pendingBlocks,
	/// then to pendingFalls, then to World2.AddFallingBlock. Work left over when the budget runs
	/// out stays queued for the next tick. Once the last stage starts, it empties pendingFalls
	/// completely. Disposing the Timer reports the time spent.
	/// </summary>
	private void ProcessFallingBlocks()
	{
		if (this.fallingPositions.IsEmpty<Vector3i>() && this.pendingBlocks.IsEmpty<BlockPhysics.PendingBlock>() && this.pendingFalls.IsEmpty<BlockPhysics.PendingFall>())
		{
			return;
		}
		using (Timer timer = new Timer(string.Empty))
		{
			while (this.fallingPositions.Any<Vector3i>() && timer.ElapsedMicroseconds < this.timeBudgetMicroseconds)
			{
				lock (this.fallingPositions)
				{
					// Each item is read and removed under the lock, so a search adding cells
					// cannot interleave with it.
					Vector3i position = this.fallingPositions.First<Vector3i>();
					this.fallingPositions.Remove(position);
					BlockPhysics.PendingBlock pendingBlock = this.CreatePendingBlock(position);
					if (pendingBlock != null)
					{
                        this.pendingBlocks.Enqueue(pendingBlock);
					}
				}
			}
			while (this.pendingBlocks.Any<BlockPhysics.PendingBlock>() && timer.ElapsedMicroseconds < this.timeBudgetMicroseconds)
			{
				BlockPhysics.PendingBlock state = this.pendingBlocks.Dequeue();
				BlockPhysics.PendingFall item = this.CreatePendingFall(state);
				this.pendingFalls.Enqueue(item);
			}
			if (this.pendingFalls.Any<BlockPhysics.PendingFall>() && timer.ElapsedMicroseconds < this.timeBudgetMicroseconds)
			{
				foreach (BlockPhysics.PendingFall pendingFall in this.pendingFalls)
				{
					// Cells that became air after they were queued are skipped.
					if (this.world.GetBlock(pendingFall.position).type != 0)
					{
						this.world.AddFallingBlock(pendingFall.position.x, pendingFall.position.y, pendingFall.position.z, false);
					}
				}
				this.pendingFalls.Clear();
			}
		}
	}

	private void SaveState()
	{
	}

	private int GetBlockMass(Vector3i _position)
	{
		return (Block.list != null) ? Block.list[this.world.GetBlock(_position).type].blockMaterial.mass : 0;
	}

	public class IntSextet
	{
		public readonly int part1;
		public readonly int part2;
		public readonly int part3;
		public readonly int part4;
		public readonly int part5;
		public readonly int part6;

		public IntSextet(int _part1, int _part2, int _part3, int _part4, int _part5, int _part6)
		{
			this.part1 = _part1;
			this.part2 = _part2;
			this.part3 = _part3;
			this.part4 = _part4;
			this.part5 = _part5;
			this.part6 = _part6;
		}
	}

	/// <summary>
	/// Each MoveNext call is one physics tick. The fields keep the last dequeued position and the
	/// last search result.
	/// </summary>
	public class UpdatePhysicsEnumerator : IDisposable, IEnumerator, IEnumerator<object>
	{
		internal MicroStopwatch stopwatch;

		internal Vector3i currentIsolationPosition;

		internal List<Vector3i> isolatedPositions;

		internal Vector3i currentStabilityPosition;

		internal List<Vector3i> stabilityPositions;

		/// <summary>
		/// 0 before the first step and 1 after each yield; any other value ends the enumeration.
		/// </summary>
		internal int state;

		internal object current;

		internal BlockPhysics physicsCalculator;

		public UpdatePhysicsEnumerator(BlockPhysics _sp)
		{
			physicsCalculator = _sp;
			stopwatch = MicroStopwatch.CreateStarted();
		}

		object IEnumerator<object>.Current
		{
			get
			{
				return this.current;
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return this.current;
			}
		}

		public bool MoveNext()
		{
			int previousState = state;
			// Set to -1 first, so a step that throws leaves later calls returning false.
			state = -1;
			switch (previousState)
			{
			case 0:
				break;
			case 1:
				break;
			default:
				return false;
			}
			// Stops for good once the application is no longer playing.
			if (!Application.isPlaying)
			{
				state = -1;
				return false;
			}
			// The stopwatch also covers ProcessFallingBlocks, so the queue loops get only what
			// that stage leaves. With the default 10000, a falling stage taking 8000 leaves about
			// 2000.
			stopwatch.ResetAndRestart();
			physicsCalculator.ProcessFallingBlocks();
			// Isolation runs before stability, so cells at 0 are served first when the budget is
			// tight.
			while (stopwatch.ElapsedMicroseconds < physicsCalculator.timeBudgetMicroseconds && physicsCalculator.isolationQueue.Count > 0 && physicsCalculator.isolationQueue.Any<Vector3i>())
			{
				currentIsolationPosition = physicsCalculator.isolationQueue.Dequeue();
				isolatedPositions = physicsCalculator.physicsIsolation(currentIsolationPosition);
				if (isolatedPositions != null)
				{
					physicsCalculator.unionWithHashSetPositions(isolatedPositions);
				}
			}
			while (stopwatch.ElapsedMicroseconds < physicsCalculator.timeBudgetMicroseconds && physicsCalculator.stabilityQueue.Count > 0 && physicsCalculator.stabilityQueue.Any<Vector3i>())
			{
				currentStabilityPosition = physicsCalculator.stabilityQueue.Dequeue();
				stabilityPositions = physicsCalculator.physicsStability(currentStabilityPosition);
				if (stabilityPositions != null)
				{
					physicsCalculator.unionWithHashSetPositions(stabilityPositions);
				}
			}
			stopwatch.Stop();
			// Unity waits updateInterval seconds before it calls MoveNext again.
			current = new WaitForSeconds(physicsCalculator.updateInterval);
			state = 1;
			return true;
		}

		/// <summary>
		/// Later MoveNext calls return false.
		/// </summary>
		public void Dispose()
		{
			state = -1;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}
	}

	public class PendingFall
	{
		public Vector3i position;
	}

	/// <summary>
	/// Only the position is stored.
	/// </summary>
	public class PendingBlock
	{
		public Vector3i position;

		public PendingBlock(World2 _world, Vector3i _pos)
		{
			position = _pos;
		}
	}

	public class ReservedStateOne
	{
	}

	public class ReservedStateTwo
	{
	}
}
