/*
 * Finds a walking route for an entity through the block world with an A* search. CalculatePath
 * turns the entity and target positions into start and end nodes and a footprint size. FindPath
 * then keeps taking the cheapest open node from pathHeap, closes it and asks FindNeighbors for
 * reachable cells. Those come from walking and, when enabled, from ladder and wall climbing;
 * GetNeighborNode adds stepping up and dropping down. CheckPassable tests every candidate cell
 * against the footprint and the movement flags. Nodes live in nodeMap, keyed by position, and both
 * stores are reset at the start of each calculation.
 */
using System;
using UnityEngine;

namespace Legacy
{
    public class PathFinder
    {
        private IBlockAccess blockaccess;
        private PathHeap pathHeap;
        private PathNodeMap nodeMap;
        /// <summary>
        /// Scratch buffer that FindNeighbors fills for the node being expanded. One expansion
        /// writes at most 14 entries: four walk, two ladder and eight wall-climb.
        /// </summary>
        private PathNode[] neighbors;
        private bool canOpenDoors;
        private bool canBreakBlocks;
        private bool avoidWater;
        private bool canClimbWalls;
        private bool canClimbLadders;
        /// <summary>
        /// Set by each FindPath call, so it holds the caller's choice only for the search in
        /// progress.
        /// </summary>
        private bool shouldBreakWalls;
        private bool canDrown;
        /// <summary>
        /// Shared by all instances and created on the first Destruct, so the callback is not
        /// rebuilt on later calls.
        /// </summary>
        private static Action<object> releaseNode;
        /// <summary>
        /// _bDr sets canOpenDoors, _bMvBl canBreakBlocks, _bWa avoidWater and _bDrn canDrown.
        /// shouldBreakWalls is given per search instead.
        /// </summary>
        public PathFinder(IBlockAccess _ba, bool _bDr, bool _bMvBl, bool _bWa, bool _bDrn, bool _canClimbLadders, bool _bCanClimbWalls)
        {
            this.pathHeap = new PathHeap();
            this.nodeMap = new PathNodeMap();
            this.neighbors = new PathNode[32];
            this.blockaccess = _ba;
            this.canOpenDoors = _bDr;
            this.canBreakBlocks = _bMvBl;
            this.avoidWater = _bWa;
            this.canDrown = _bDrn;
            this.canClimbWalls = _bCanClimbWalls;
            this.canClimbLadders = _canClimbLadders;
        }

        /// <summary>
        /// Aims at the other entity's feet, using its horizontal position and the bottom of its
        /// bounding box.
        /// </summary>
        public PathEntity Calculate(Entity _fromEntity, Entity _toEntity, float _distance, bool _shouldBreakWalls)
        {
            return CalculatePath(_fromEntity, _toEntity.position.x, _toEntity.boundingBox.min.y, _toEntity.position.z, _distance, _shouldBreakWalls);
        }

        public PathEntity Calculate(Entity _entity, int _x, int _y, int _z, float _distance, bool _shouldBreakWalls)
        {
            // Adding 0.5 targets the centre of the block, e.g. block (3, 64, -2) becomes (3.5,
            // 64.5, -1.5).
            return CalculatePath(_entity, _x + 0.5f, _y + 0.5f, _z + 0.5f, _distance, _shouldBreakWalls);
        }

        /// <summary>
        /// Passes every node stored in nodeMap to its Release through the shared releaseNode
        /// callback.
        /// </summary>
        public void Destruct()
        {
            if (releaseNode == null)
            {
                releaseNode = delegate (object obj)
                {
                    (obj as PathNode).Release();
                };
            }
            System.Action<object> release = releaseNode;
            nodeMap.map(release);
        }

        private void ClearNodes()
        {
            nodeMap.Clear();
        }

        private PathEntity CalculatePath(Entity entity, double targetX, double targetY, double targetZ, float maxDistance, bool shouldBreakWalls)
        {
            this.pathHeap.Clear();
            this.ClearNodes();
            bool savedAvoidWater = this.avoidWater;
            // Rounds the feet height to the nearest block, e.g. a bounding-box bottom of 63.6
            // gives FastFloorD(64.1) = 64.
            int startY = MathUtils.FastFloorD(entity.boundingBox.min.y + 0.5);

            // When the entity is in liquid, the start rises through the liquid column to the first
            // non-liquid cell above. Water avoidance is switched off for this search so the way
            // out of the water is not rejected, and the saved value is restored before each
            // return.
            if (this.canDrown && entity.IsInWater())
            {
                int type = this.blockaccess.GetBlock(MathUtils.FastFloor(entity.position.x), startY, MathUtils.FastFloor(entity.position.z)).type;
                while (Block.list[type].blockMaterial.IsLiquid)
                {
                    startY++;
                    type = this.blockaccess.GetBlock(MathUtils.FastFloor(entity.position.x), startY, MathUtils.FastFloor(entity.position.z)).type;
                }
                savedAvoidWater = this.avoidWater;
                this.avoidWater = false;
            }
            // Start is the cell under the bounding-box centre, and end is the target shifted back
            // by half the width and depth. Both are opened with no target, so the maxDistance
            // limit does not apply to them.
            PathNode start = this.OpenNode(MathUtils.FastFloor(entity.boundingBox.center.x), startY, MathUtils.FastFloor(entity.boundingBox.center.z), BlockFace.None, 0f, null, 0f);
            PathNode end = this.OpenNode(MathUtils.FastFloorD(targetX - (double)(entity.width / 2f)), MathUtils.FastFloorD(targetY), MathUtils.FastFloorD(targetZ - (double)(entity.depth / 2f)), BlockFace.None, 0f, null, 0f);
            // Start and end in the same cell leave nothing to walk, so no path is returned.
            if (start.Equals(end))
            {
                this.avoidWater = savedAvoidWater;
                return null;
            }
            // Used as a size triple holding the footprint's block counts, e.g. width 0.6, height
            // 1.8 and depth 0.6 give FastFloor of 1.6, 2.8 and 1.6, which is (1, 2, 1).
            PathNode entitySize = PathNode.Allocate(MathUtils.FastFloor(entity.width + 1f), MathUtils.FastFloor(entity.height + 1f), MathUtils.FastFloor(entity.depth + 1f));
            PathEntity result = this.FindPath(entity, start, end, entitySize, maxDistance, shouldBreakWalls);
            this.avoidWater = savedAvoidWater;
            return result;
        }

        /// <summary>
        /// Runs A* from start. It returns the full path once target is dequeued, otherwise a path
        /// to the closest node reached, or null when no node got closer than start.
        /// </summary>
        private PathEntity FindPath(Entity entity, PathNode start, PathNode target, PathNode entitySize, float maxDistance, bool shouldBreakWalls)
        {
            start.costFromStart = 0f;
            start.costToTarget = start.DistanceTo(target);
            start.totalCost = start.costToTarget;
            start.modifier = Vector3.zero;
            this.shouldBreakWalls = shouldBreakWalls;
            // A climbing entity keeps its current yaw on the start node.
            start.isClimbing = entity.Climbing;
            if (entity.Climbing)
            {
                start.hasYaw = true;
                start.yaw = entity.rotation.y;
            }
            
            // A start cell inside a solid block with plain free space above is marked as raised
            // one block. Otherwise a shaped block underneath supplies a slope offset with its
            // height zeroed, leaving only the horizontal shift.
            BlockValue blockValue = this.blockaccess.GetBlock(start.X, start.Y, start.Z);
            if (blockValue.type > 0)
            {
                Block block = Block.list[blockValue.type];
                if (block.IsSolid(blockValue, BlockFace.None))
                {
                    int passable = this.CheckPassable(entity, start, start.X, start.Y + 1, start.Z, entitySize, BlockFace.None);
                    if (passable == 1)
                    {
                        start.modifier = new Vector3(0f, 1f, 0f);
                    }
                }
            }
            else
            {
                blockValue = this.blockaccess.GetBlock(start.X, start.Y - 1, start.Z);
                if (blockValue.type > 0)
                {
                    Block block = Block.list[blockValue.type];
                    BlockFaceFlag blockedFaces = block.GetBlockedFaces(blockValue, 0f);
                    if (blockedFaces != BlockFaceFlag.None)
                    {
                        BlockFace face = BlockFaceFlags.ToBlockFace(blockedFaces);
                        start.modifier = block.GetSlopeOffset(blockValue, face, face, entity.rotationYaw);
                        start.modifier.y = 0f;
                    }
                }
            }

            this.pathHeap.Clear();
            this.pathHeap.Add(start);
            PathNode closest = start;
            while (!this.pathHeap.IsEmpty())
            {
                PathNode current = this.pathHeap.Dequeue();
                // Equality is by cell position, so reaching the target's cell ends the search.
                if (current.Equals(target))
                {
                    return this.CreatePath(start, target);
                }
                // The closest node is tracked by straight-line distance. While it is still the
                // start, a smaller Manhattan distance also counts, so a fallback path can form
                // even when early moves do not shorten the straight-line distance.
                if (current.DistanceTo(target) < closest.DistanceTo(target))
                {
                    closest = current;
                }
                else if (closest == start && current.ManhattanDistanceTo(target) < closest.ManhattanDistanceTo(target))
                {
                    closest = current;
                }
                // Closing before expansion makes OpenNodeWithOffset refuse this node, so no
                // neighbour can link back to it.
                current.isClosed = true;
                int neighborCount = this.FindNeighbors(entity, current, entitySize, target, maxDistance);
                for (int i = 0; i < neighborCount; i++)
                {
                    PathNode neighbor = this.neighbors[i];
                    float cost = current.costFromStart + current.DistanceTo(neighbor);
                    // A* relaxation: a node not yet queued, or one reached more cheaply, gets new
                    // previous and cost values. A queued node is re-keyed in the heap, and a new
                    // one is inserted with its total cost.
                    if (!neighbor.IsInOpenSet() || cost < neighbor.costFromStart)
                    {
                        neighbor.previous = current;
                        neighbor.costFromStart = cost;
                        neighbor.costToTarget = neighbor.DistanceTo(target);
                        if (neighbor.IsInOpenSet())
                        {
                            this.pathHeap.ChangeDistance(neighbor, neighbor.costFromStart + neighbor.costToTarget);
                        }
                        else
                        {
                            neighbor.totalCost = neighbor.costFromStart + neighbor.costToTarget;
                            this.pathHeap.Add(neighbor);
                        }
                    }
                }
            }
            // The heap ran out without reaching the target, so the result is a partial path to the
            // closest node, or null if no node beat the start.
            if (closest == start)
            {
                return null;
            }
            return this.CreatePath(start, closest);
        }

        /// <summary>
        /// Writes candidate moves into neighbors and returns how many were written. Walking is
        /// tried on every call, ladder and wall climbing only when their flags are set.
        /// </summary>
        private int FindNeighbors(Entity entity, PathNode current, PathNode entitySize, PathNode target, float maxDistance)
        {
            int count = 0;
            count = this.AddWalkNeighbors(count, entity, current, entitySize, target, maxDistance);
            if (this.canClimbLadders)
            {
                count = this.AddLadderNeighbors(count, entity, current, entitySize, target, maxDistance);
            }
            if (this.canClimbWalls)
            {
                count = this.AddWallClimbNeighbors(count, entity, current, entitySize, target, maxDistance);
            }
            return count;
        }

        /// <summary>
        /// Tries the four horizontal neighbours. stepHeight is 1 only if the cell above current is
        /// plain passable. The block under the footprint's centre decides which faces block leaving
        /// this cell.
        /// </summary>
        private int AddWalkNeighbors(int count, Entity entity, PathNode current, PathNode entitySize, PathNode target, float maxDistance)
        {
            int stepHeight = 0;
            if (this.CheckPassable(entity, current, current.X, current.Y + 1, current.Z, entitySize, BlockFace.None) == 1)
            {
                stepHeight = 1;
            }
            // Reads the block under the footprint centre, e.g. size (3, 2, 3) at (10, 64, 10)
            // reads (11, 64, 11).
            Vector3i position = new Vector3i(current.X + entitySize.X / 2, current.Y, current.Z + entitySize.Z / 2);
            BlockValue blockValue = this.blockaccess.GetBlock(position.x, position.y, position.z);
            Block block = Block.list[blockValue.type];
            bool canStep = stepHeight > 0;
            bool hasBlockedFaces = false;
            BlockFaceFlag blockedFaces = block.GetBlockedFaces(blockValue, entity.rotationYaw);
            // A shaped block keeps the step-up only when its own step height is at most one block.
            if (blockedFaces != BlockFaceFlag.None)
            {
                hasBlockedFaces = true;
                canStep = (canStep && block.GetStepHeight(blockValue, BlockFace.None) <= 1f);
            }
            if (!canStep)
            {
                stepHeight = 0;
            }
            bool northBlocked = (blockedFaces & BlockFaceFlag.North) == BlockFaceFlag.North;
            bool southBlocked = (blockedFaces & BlockFaceFlag.South) == BlockFaceFlag.South;
            bool eastBlocked = (blockedFaces & BlockFaceFlag.East) == BlockFaceFlag.East;
            bool westBlocked = (blockedFaces & BlockFaceFlag.West) == BlockFaceFlag.West;
            // Z+1 is North, Z-1 South, X+1 East and X-1 West, and each face is passed on to the
            // neighbour check.
            if (canStep || !northBlocked || (this.shouldBreakWalls && !hasBlockedFaces))
            {
                count = this.TryAddNeighbor(count, entity, current, block, blockValue, current.X, current.Y, current.Z + 1, entitySize, stepHeight, target, maxDistance, BlockFace.North);
            }
            if (canStep || !southBlocked || (this.shouldBreakWalls && !hasBlockedFaces))
            {
                count = this.TryAddNeighbor(count, entity, current, block, blockValue, current.X, current.Y, current.Z - 1, entitySize, stepHeight, target, maxDistance, BlockFace.South);
            }
            if (canStep || !eastBlocked || (this.shouldBreakWalls && !hasBlockedFaces))
            {
                count = this.TryAddNeighbor(count, entity, current, block, blockValue, current.X + 1, current.Y, current.Z, entitySize, stepHeight, target, maxDistance, BlockFace.East);
            }
            if (canStep || !westBlocked || (this.shouldBreakWalls && !hasBlockedFaces))
            {
                count = this.TryAddNeighbor(count, entity, current, block, blockValue, current.X - 1, current.Y, current.Z, entitySize, stepHeight, target, maxDistance, BlockFace.West);
            }
            return count;
        }

        /// <summary>
        /// Appends the node only when GetNeighborNode accepts the move.
        /// </summary>
        private int TryAddNeighbor(int count, Entity entity, PathNode current, Block block, BlockValue blockValue, int x, int y, int z, PathNode entitySize, int stepHeight, PathNode target, float maxDistance, BlockFace face)
        {
            PathNode node = this.GetNeighborNode(entity, current, block, blockValue, x, y, z, entitySize, stepHeight, face, target, maxDistance);
            if (node != null)
            {
                this.neighbors[count++] = node;
            }
            return count;
        }

        private int AddLadderNeighbors(int count, Entity entity, PathNode current, PathNode entitySize, PathNode target, float maxDistance)
        {
            count = this.AddLadderClimbNeighbors(count, entity, current, entitySize, target, maxDistance);
            return count;
        }

        /// <summary>
        /// Needs at least two stacked ladder blocks counted from current's cell. With n blocks, the
        /// candidates sit n+1 and n blocks above current, e.g. three ladders give offsets 4 and 3.
        /// Each candidate is kept only if a horizontal neighbour at that height is plain passable
        /// and OpenNodeWithOffset accepts it.
        /// </summary>
        private int AddLadderClimbNeighbors(int count, Entity entity, PathNode current, PathNode entitySize, PathNode target, float maxDistance)
        {
            int climbHeight = this.CountClimbableBlocks(entity, current, current.X, current.Y, current.Z, 1, entitySize, true);
            if (climbHeight < 2)
            {
                return count;
            }
            climbHeight++;
            float yaw = 0f;
            BlockValue blockValue = this.blockaccess.GetBlock(current.X, current.Y, current.Z);
            if (blockValue.type > 0)
            {
                Block block = Block.list[blockValue.type];
                // The yaw comes from the faces the ladder block blocks and is stored on every
                // climb node added here.
                yaw = BlockFaceFlags.YawForDirection(BlockFaceFlags.ToBlockFace(block.GetBlockedFaces(blockValue, 0f)));
            }
            for (int i = 0; i < 2; i++)
            {
                int offset = climbHeight - i;
                if (this.HasOpenSide(entity, current, current.X, current.Y + offset, current.Z, entitySize))
                {
                    PathNode node = this.OpenNode(current.X, current.Y + offset, current.Z, BlockFace.None, 0f, target, maxDistance);
                    if (node != null)
                    {
                        node.isClimbing = true;
                        node.hasYaw = true;
                        node.yaw = yaw;
                        this.neighbors[count++] = node;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// True when at least one of the four horizontal neighbours at height y gives result 1.
        /// Liquid (result 2) does not count.
        /// </summary>
        private bool HasOpenSide(Entity entity, PathNode current, int x, int y, int z, PathNode entitySize)
        {
            return this.CheckPassable(entity, current, x, y, z + 1, entitySize, BlockFace.North) == 1 || this.CheckPassable(entity, current, x, y, z - 1, entitySize, BlockFace.South) == 1 || this.CheckPassable(entity, current, x + 1, y, z, entitySize, BlockFace.East) == 1 || this.CheckPassable(entity, current, x - 1, y, z, entitySize, BlockFace.West) == 1;
        }

        /// <summary>
        /// Counts qualifying blocks in an unbroken run from y, stepping by step (+1 from every
        /// caller) and capped at 1000. In ladder mode a block qualifies if it is a ladder the
        /// footprint fits into; otherwise it must be solid and not liquid. The first air or
        /// non-qualifying block ends the count.
        /// </summary>
        private int CountClimbableBlocks(Entity entity, PathNode current, int x, int y, int z, int step, PathNode entitySize, bool ladderMode)
        {
            int count = 0;
            for (int i = 0; i < 1000; i++)
            {
                int blockY = y + i * step;
                BlockValue blockValue = this.blockaccess.GetBlock(x, blockY, z);
                int type = blockValue.type;
                bool climbable = type > 0;
                if (climbable)
                {
                    Block block = Block.list[type];
                    if (ladderMode)
                    {
                        if (!block.IsLadder())
                        {
                            climbable = false;
                        }
                        else if (this.CheckPassable(entity, current, x, blockY, z, entitySize, BlockFace.None) != 1)
                        {
                            climbable = false;
                        }
                    }
                    else if (block.blockMaterial.IsLiquid || !block.IsSolid(blockValue, BlockFace.None))
                    {
                        climbable = false;
                    }
                }
                if (!climbable)
                {
                    break;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Checks each horizontal side for a climbable wall, and each side can add up to two nodes.
        /// </summary>
        private int AddWallClimbNeighbors(int count, Entity entity, PathNode current, PathNode entitySize, PathNode target, float maxDistance)
        {
            count = this.TryAddWallClimbNeighbor(count, entity, current, current.X, current.Y, current.Z + 1, entitySize, target, maxDistance, BlockFace.North);
            count = this.TryAddWallClimbNeighbor(count, entity, current, current.X, current.Y, current.Z - 1, entitySize, target, maxDistance, BlockFace.South);
            count = this.TryAddWallClimbNeighbor(count, entity, current, current.X + 1, current.Y, current.Z, entitySize, target, maxDistance, BlockFace.East);
            count = this.TryAddWallClimbNeighbor(count, entity, current, current.X - 1, current.Y, current.Z, entitySize, target, maxDistance, BlockFace.West);
            return count;
        }

        /// <summary>
        /// The wall column is counted at the neighbouring cell (x, y, z), but the candidates are
        /// placed above current and take the yaw of the wall side. The offset rule is the same as
        /// for ladders: a count of n tries n+1 and n.
        /// </summary>
        private int TryAddWallClimbNeighbor(int count, Entity entity, PathNode current, int x, int y, int z, PathNode entitySize, PathNode target, float maxDistance, BlockFace face)
        {
            int climbHeight = this.CountClimbableBlocks(entity, current, x, y, z, 1, entitySize, false);
            if (climbHeight < 2)
            {
                return count;
            }
            climbHeight++;
            for (int i = 0; i < 2; i++)
            {
                int offset = climbHeight - i;
                if (this.HasOpenSide(entity, current, current.X, current.Y + offset, current.Z, entitySize))
                {
                    PathNode node = this.OpenNode(current.X, current.Y + offset, current.Z, BlockFace.None, 0f, target, maxDistance);
                    if (node != null)
                    {
                        node.isClimbing = true;
                        node.hasYaw = true;
                        node.yaw = BlockFaceFlags.YawForDirection(face);
                        this.neighbors[count++] = node;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Picks the face in faces that is opposite face.
        /// </summary>
        private BlockFace GetOppositeFace(BlockFace face, BlockFaceFlag faces)
        {
            return BlockFaceFlags.ToBlockFace(BlockFaceFlags.OppositeFaceFlag(face) & faces);
        }

        /// <summary>
        /// Resolves a move from current into (x, y, z). The move is taken directly when the cell is
        /// passable, stepped up by stepHeight when the direct move fails, and then dropped to the
        /// first support below.
        /// </summary>
        private PathNode GetNeighborNode(Entity entity, PathNode current, Block block, BlockValue blockValue, int x, int y, int z, PathNode entitySize, int stepHeight, BlockFace face, PathNode target, float maxDistance)
        {
            PathNode node = null;
            int passable = this.CheckPassable(entity, current, x, y, z, entitySize, face);
            // Result 2 means liquid the entity may enter. It is taken as is, with no step or fall.
            if (passable == 2)
            {
                return this.GetMoveNode(entity, current, block, blockValue, x, y, z, entitySize, face, target, maxDistance);
            }
            bool canDrop = true;
            if (passable == 1 || this.shouldBreakWalls)
            {
                node = this.GetMoveNode(entity, current, block, blockValue, x, y, z, entitySize, face, target, maxDistance);
                // A raised modifier means the move lands on a slope or step. It needs free space
                // one cell higher and rules out both a further step and a fall.
                if (node != null && node.modifier.y > 0f)
                {
                    if (this.CheckPassable(entity, current, x, y + 1, z, entitySize, BlockFace.None) != 1)
                    {
                        node = null;
                    }
                    stepHeight = 0;
                    canDrop = false;
                }
            }
            // Any upward move must clear the block above current. If that block blocks its bottom
            // or the travel face, the climb is cancelled, or with wall breaking only the modifier
            // is flattened.
            if ((node != null && node.modifier.y > 0f) || (node == null && stepHeight > 0))
            {
                BlockValue aboveValue = this.blockaccess.GetBlock(current.X, current.Y + 1, current.Z);
                int type = aboveValue.type;
                if (type > 0)
                {
                    Block aboveBlock = Block.list[type];
                    BlockFaceFlag blockedFaces = aboveBlock.GetBlockedFaces(aboveValue, entity.rotationYaw);
                    // Only the bottom face and the face toward the move matter here.
                    blockedFaces &= (BlockFaceFlag.Bottom | BlockFaceFlags.FromBlockFace(face));
                    if (blockedFaces != BlockFaceFlag.None)
                    {
                        if (this.shouldBreakWalls)
                        {
                            if (node != null)
                            {
                                node.modifier = Vector3.zero;
                            }
                        }
                        else
                        {
                            node = null;
                            stepHeight = 0;
                        }
                    }
                }
            }
            // Fallback step-up: if no node came from the direct move, try the same column
            // stepHeight higher and carry on from there.
            if (node == null && stepHeight > 0 && passable != -3 && passable != -4 && this.CheckPassable(entity, current, x, y + stepHeight, z, entitySize, face) == 1)
            {
                node = this.GetMoveNode(entity, current, block, blockValue, x, y + stepHeight, z, entitySize, face, target, maxDistance);
                y += stepHeight;
            }
            // Only flat moves fall. Each free cell below is counted, and a fourth free cell
            // rejects the move, so a node ends at most three cells below y. For example, from 64 a
            // landing at 61 works only if 60 is not free. Liquid below with avoidWater also
            // rejects the move, and a sloped landing stops the fall early.
            if (node != null && canDrop && node.modifier.y <= 0f)
            {
                int dropCount = 0;
                passable = 0;
                while (y > 0)
                {
                    passable = this.CheckPassable(entity, current, x, y - 1, z, entitySize, BlockFace.None);
                    if (this.avoidWater && passable == -1)
                    {
                        return null;
                    }
                    if (passable != 1)
                    {
                        break;
                    }
                    if (++dropCount >= 4)
                    {
                        return null;
                    }
                    y--;
                    if (y > 0)
                    {
                        node = this.GetMoveNode(entity, current, block, blockValue, x, y, z, entitySize, BlockFace.None, target, maxDistance);
                        if (node != null && node.modifier.y > 0f)
                        {
                            break;
                        }
                    }
                }
                if (passable == -2)
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>
        /// Chooses where the modifier comes from. If current's block blocks the face toward the
        /// move, the slope offset is read from current's cell between face and its opposite;
        /// otherwise it is read from the destination cell with the opposite face.
        /// </summary>
        private PathNode GetMoveNode(Entity entity, PathNode current, Block block, BlockValue blockValue, int x, int y, int z, PathNode entitySize, BlockFace face, PathNode target, float maxDistance)
        {
            BlockFaceFlag blockedFaces = block.GetBlockedFaces(blockValue, entity.rotationYaw);
            if ((blockedFaces & BlockFaceFlags.FromBlockFace(face)) != BlockFaceFlag.None)
            {
                return this.OpenNodeWithOffset(x, y, z, current.X, current.Y, current.Z, face, BlockFaceFlags.OppositeFace(face), entity.rotationYaw, target, maxDistance);
            }
            return this.OpenNode(x, y, z, BlockFaceFlags.OppositeFace(face), entity.rotationYaw, target, maxDistance);
        }

        /// <summary>
        /// Same as OpenNodeWithOffset, with the modifier read from the node's own cell.
        /// </summary>
        private PathNode OpenNode(int x, int y, int z, BlockFace face, float rotation, PathNode target, float maxDistance)
        {
            return this.OpenNodeWithOffset(x, y, z, x, y, z, face, face, rotation, target, maxDistance);
        }

        /// <summary>
        /// Returns the node for (x, y, z), creating and registering it on first use so each cell
        /// has one node per search. A closed node, or one at or beyond maxDistance from target,
        /// yields null. The modifier comes from block (dx, dy, dz): a slope offset if it blocks
        /// face, otherwise a vertical offset of its step height, and zero for air.
        /// </summary>
        private PathNode OpenNodeWithOffset(int x, int y, int z, int dx, int dy, int dz, BlockFace face, BlockFace otherFace, float rotation, PathNode target, float maxDistance)
        {
            int hash = PathNode.MakeHash(x, y, z);
            PathNode node = (PathNode)this.nodeMap.Lookup(hash);
            if (node == null)
            {
                node = PathNode.Allocate(x, y, z);
                this.nodeMap.Add(hash, node);
            }
            if (node.isClosed)
            {
                return null;
            }
            if (target != null && node.DistanceTo(target) >= maxDistance)
            {
                return null;
            }
            Vector3 res = Vector3.zero;
            BlockValue blockValue = this.blockaccess.GetBlock(dx, dy, dz);
            int type = blockValue.type;
            if (type > 0)
            {
                Block block = Block.list[type];
                BlockFaceFlag blockedFaces = block.GetBlockedFaces(blockValue, rotation) & BlockFaceFlags.FromBlockFace(face);
                if (blockedFaces != BlockFaceFlag.None)
                {
                    res = block.GetSlopeOffset(blockValue, face, otherFace, rotation);
                }
                else
                {
                    res = new Vector3(0f, block.GetStepHeight(blockValue, BlockFace.None), 0f);
                }
            }
            return node.StoreModifier(face, res);
        }


        private bool IsLedgeTooHigh(int x, int y, int z, int maxHeight)
        {
            int depth = 0;
            while (y >= 0)
            {
                BlockValue blockValue = this.blockaccess.GetBlock(x, y, z);
                int type = blockValue.type;
                if (type > 0)
                {
                    Block block = Block.list[type];
                    if (block.IsMovementBlocked(blockValue, BlockFaceFlag.None))
                    {
                        return false;
                    }
                }
                if (++depth > maxHeight)
                {
                    return false;
                }
                y--;
            }
            return false;
        }

        /// <summary>
        /// Tests whether the footprint fits with its lowest cells at (x, y, z) when entered through
        /// face. It returns 0 when blocked, -1 when canDrown and avoidWater meet liquid, 2 when
        /// canDrown meets liquid otherwise, and 1 for plain free space. The first blocking cell
        /// ends the scan, while liquid only marks the result.
        /// </summary>
        private int CheckPassable(Entity entity, PathNode current, int x, int y, int z, PathNode entitySize, BlockFace face)
        {
            if (this.IsLedgeTooHigh(x, y, z, entity.MaxLedgeHeight))
            {
                return 0;
            }
            bool result = false;
            BlockFace direction = BlockFaceFlags.OppositeFace(face);
            Vector3 origin = new Vector3(current.X, current.Y, current.Z);
            // Half extents round up: size 1 gives 0, a single column. Size 2 gives floor(1.0) = 1,
            // three columns from x-1 to x+1, and size 3 also gives 1.
            int halfWidth = (int)Math.Floor((entitySize.X - 1) / 2.0 + 0.5);
            int halfDepth = (int)Math.Floor((entitySize.Z - 1) / 2.0 + 0.5);
            for (int bx = x - halfWidth; bx <= x + halfWidth; bx++)
            {
                // Flags the faces between footprint cells: West on every column but the first and
                // East on every column but the last. The same pattern gives Bottom and Top for
                // rows, and South and North for depth.
                BlockFaceFlag xSides = BlockFaceFlag.None;
                if (bx > x - halfWidth)
                {
                    xSides |= BlockFaceFlag.West;
                }
                if (bx < x + halfWidth)
                {
                    xSides |= BlockFaceFlag.East;
                }
                for (int by = y; by < y + entitySize.Y; by++)
                {
                    BlockFaceFlag ySides = BlockFaceFlag.None;
                    if (by > y)
                    {
                        ySides |= BlockFaceFlag.Bottom;
                    }
                    if (by < y + entitySize.Y - 1)
                    {
                        ySides |= BlockFaceFlag.Top;
                    }
                    for (int bz = z - halfDepth; bz <= z + halfDepth; bz++)
                    {
                        BlockFaceFlag zSides = BlockFaceFlag.None;
                        if (bz > z - halfDepth)
                        {
                            zSides |= BlockFaceFlag.South;
                        }
                        if (bz < z + halfDepth)
                        {
                            zSides |= BlockFaceFlag.North;
                        }
                        BlockValue blockValue = this.blockaccess.GetBlock(bx, by, bz);
                        int type = blockValue.type;
                        if (type > 0)
                        {
                            Block block = Block.list[type];
                            // In the target column at current's height, the face toward current is
                            // dropped from the check, because that is the face being crossed.
                            bool isOrigin = bx == x && by == current.Y && bz == z;
                            BlockFaceFlag sides = BlockFaceFlag.None;
                            // With a travel direction, the block may not block any inner footprint
                            // face or any face that FrontSidesFromPosition reports relative to
                            // current.
                            if (direction != BlockFace.None)
                            {
                                sides = (xSides | zSides);
                                sides |= BlockFaceFlags.FrontSidesFromPosition(new Vector3i(bx, by, bz), origin);
                                if (sides != BlockFaceFlag.None)
                                {
                                    BlockFaceFlag blockedSides = block.GetBlockedFaces(blockValue, entity.rotationYaw) & sides;
                                    if (isOrigin)
                                    {
                                        blockedSides &= ~BlockFaceFlags.FromBlockFace(direction);
                                        sides &= ~BlockFaceFlags.FromBlockFace(direction);
                                    }
                                    if (blockedSides != BlockFaceFlag.None)
                                    {
                                        return 0;
                                    }
                                }
                            }
                            // Ladders skip the liquid, door and movement-blocked tests.
                            if (!block.IsLadder())
                            {
                                bool isDoor = Block.list[type].HasTag(BlockTags.Door);
                                bool isOpenDoor = isDoor && DoorHelper.IsDoorOpen(blockValue.meta);
                                // With canDrown, liquid is either rejected at once under
                                // avoidWater or marks the result as 2. In the second case it still
                                // goes on to the movement test.
                                if (block.blockMaterial.IsLiquid && this.canDrown)
                                {
                                    if (!this.avoidWater)
                                    {
                                        result = true;
                                    }
                                    else
                                    {
                                        return -1;
                                    }
                                }
                                else if (isDoor && !this.canOpenDoors && !isOpenDoor)
                                {
                                    return 0;
                                }
                                // A movement-blocking block stops the footprint unless blocks may
                                // be broken and it is either a door, or a window with a footprint
                                // one cell tall (ySides empty).
                                if (block.IsMovementBlocked(blockValue, sides) && (!this.canBreakBlocks || (!Block.list[type].HasTag(BlockTags.Door) && (ySides != BlockFaceFlag.None || !Block.list[type].HasTag(BlockTags.Window)))))
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                }
            }
            if (result)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Follows previous links from end to size the array, and stops with an error log and null
        /// past 1000 nodes. It then fills the array back to front, so index 0 is start and the last
        /// index is end, e.g. start → a → end gives [start, a, end].
        /// </summary>
        private PathEntity CreatePath(PathNode start, PathNode end)
        {
            int count = 1;
            for (PathNode node = end; node.previous != null; node = node.previous)
            {
                count++;
                if (count > 1000)
                {
                    Log.Error("createEntityPath: loop detected!");
                    return null;
                }
            }
            PathNode[] points = new PathNode[count];
            PathNode point = end;
            points[--count] = point;
            while (point.previous != null)
            {
                point = point.previous;
                points[--count] = point;
            }
            return new PathEntity(points);
        }
    }
}
