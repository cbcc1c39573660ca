/*
 * Plans walking paths with A* over a square grid of half-unit cells built from a per-scene
 * walkability mask, and answers point queries about where a character may stand. LoadMask reads
 * the mask and calls BuildGrid, which marks a grid cell walkable only when its whole 3x3 block of
 * mask cells is open; FindPath, IsWalkable and the position helpers all depend on that load having
 * succeeded. Callers queue requests with EnqueueRequest, and Update drains the queue each frame
 * within a time budget, running each search through coroutines on GamePortal and handing the
 * result to the caller's callback. The search keeps its state in shared fields (startNode,
 * endNode, currentNode, the ID-indexed open and closed arrays and the openHeap min-heap), so only
 * one search can be in progress at a time. ConvertPointsToCells blocks grid cells for a while and
 * RestoreCells reopens them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using log4net;

namespace Game
{
    internal sealed class GridPathfinder
    {
        /// <summary>
        /// Eagerly created singleton held in the static field instance; the constructor is private,
        /// so this is the only way to reach the pathfinder.
        /// </summary>
        public static GridPathfinder Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Matches the 0.5 world units per cell used as a literal throughout: world-to-cell
        /// conversions multiply by 2 or divide by 0.5, and cell centres add 0.25.
        /// </summary>
        public float CellSize
        {
            get
            {
                return 0.5f;
            }
        }

        private GridPathfinder()
        {
        }

        public void Init()
        {
        }

        /// <summary>
        /// Fills the shared startNode and endNode that FindPath and EstimateCost(int, int) read;
        /// either may be null when its point is off the grid or has no walkable cell in its 3x3
        /// block.
        /// </summary>
        private void SetEndpoints(Vector3 start, Vector3 end)
        {
            this.startNode = this.FindNearestNode(start);
            this.endNode = this.FindNearestNode(end);
        }

        /// <summary>
        /// Returns the point itself if its mask cell is open. Otherwise it scans the 3x3 cells
        /// around it, column by column and z within each column, and returns the centre of the
        /// first open one. Example: (1.3, 2.1) maps to cell (2, 4); if that cell is blocked and (1,
        /// 3) is open, pos becomes (0.75, 1.75). If nothing is open, pos stays zero and the result
        /// is false.
        /// </summary>
        public bool TryGetWalkablePosition(float x, float z, out Vector2 pos)
        {
            pos = Vector2.zero;
            if (this.IsWalkable(x, z))
            {
                pos = new Vector2(x, z);
                return true;
            }
            // Multiplying by 2 turns world units into half-unit cell indices, and FloorToInt keeps
            // negative coordinates in the correct cell.
            int cellX = Mathf.FloorToInt(x * 2f);
            int cellZ = Mathf.FloorToInt(z * 2f);

            for (int i = cellX - 1; i <= cellX + 1; i++)
            {
                for (int j = cellZ - 1; j <= cellZ + 1; j++)
                {
                    if (this.IsWalkable(i, j))
                    {
                        pos = new Vector2((float)i * 0.5f + 0.25f, (float)j * 0.5f + 0.25f);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Needs the whole 3x3 cell block around a point to be open. Its fallback searches next to
        /// the player, not next to the target: it steps one cell from the player's cell toward the
        /// target and returns the first candidate centre whose area is open.
        /// </summary>
        public bool TryFindFreePosition(float x, float z, out Vector2 pos)
        {
            pos = Vector2.zero;
            if (GridPathfinder.Instance.IsAreaWalkable(x, z))
            {
                pos.x = x;
                pos.y = z;
                return true;
            }

            // Direction from the player to the target in the XZ plane, stored as (x, z) in a
            // Vector2.
            Vector2 normalized = new Vector2(x, z) - new Vector2(PlayerMover.Instance.Pos.x, PlayerMover.Instance.Pos.z);
            normalized.Normalize();
            Vector2[] directions = new Vector2[5];
            int signX;
            int signZ;
            // When the direction lies on an axis, its other component is ±1 after normalising. The
            // first three candidates then cover the forward cell and both cells beside it, and the
            // last two are pure sideways steps.
            if (normalized.x == 0f)
            {
                directions[0] = new Vector2(-1f, normalized.y);
                directions[1] = new Vector2(0f, normalized.y);
                directions[2] = new Vector2(1f, normalized.y);
                directions[3] = new Vector2(-1f, 0f);
                directions[4] = new Vector2(1f, 0f);
            }
            else if (normalized.y == 0f)
            {
                directions[0] = new Vector2(normalized.x, -1f);
                directions[1] = new Vector2(normalized.x, 0f);
                directions[2] = new Vector2(normalized.x, 1f);
                directions[3] = new Vector2(0f, -1f);
                directions[4] = new Vector2(0f, 1f);
            }
            else
            {
                // For a diagonal direction, only the two axis steps and the diagonal step toward
                // the target are tried; the two zero offsets are always rejected below. Example: a
                // player at (10.1, 5.3) is in cell (20, 10); direction (0.6, 0.8) gives signs (1,
                // 1), so the first candidate is cell (21, 10) with centre (10.75, 5.25).
                signX = ((normalized.x > 0f) ? 1 : -1);
                signZ = ((normalized.y > 0f) ? 1 : -1);
                directions[0] = new Vector2((float)signX, 0f);
                directions[1] = new Vector2((float)signX, (float)signZ);
                directions[2] = new Vector2(0f, (float)signZ);
                directions[3] = new Vector2(0f, 0f);
                directions[4] = new Vector2(0f, 0f);
            }
            int playerX = Mathf.FloorToInt(PlayerMover.Instance.Pos.x * 2f);
            int playerZ = Mathf.FloorToInt(PlayerMover.Instance.Pos.z * 2f);
            Vector2[] candidates = directions;
            for (int i = 0; i < candidates.Length; i++)
            {
                Vector2 offset = candidates[i];
                pos = new Vector2(((float)playerX + offset.x) * 0.5f + 0.25f, ((float)playerZ + offset.y) * 0.5f + 0.25f);
                // A zero offset would give back the player's own cell, so it never counts as a
                // free position, even when open.
                if (this.IsAreaWalkable(pos.x, pos.y) && (offset.x != 0f || offset.y != 0f))
                {
                    return true;
                }
            }
            // On failure, pos still holds the last candidate tried rather than zero.
            return false;
        }

        /// <summary>
        /// Requests are appended and Update serves them oldest first, so the callback runs on a
        /// later frame, not inside this call.
        /// </summary>
        public void EnqueueRequest(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
        {
            PathRequest item = new PathRequest(startPos, endPos, listMethod);
            this.pendingRequests.Add(item);
        }

        public void ToggleGizmos()
        {
            this.showGizmos = !this.showGizmos;
        }

        public int GetHalfWidth()
        {
            return this.halfWidth;
        }

        public int GetWidth()
        {
            return this.gridWidth;
        }

        /// <summary>
        /// Must be called once per frame. At the end of every frameInterval it stores the number of
        /// frames counted in that window as framesPerSecond. It then spends up to 1000 /
        /// framesPerSecond milliseconds starting queued searches; at 60 this is 16 ms with integer
        /// division. At least one request is taken whenever the queue is non-empty, because elapsed
        /// starts at 0.
        /// </summary>
        public void Update()
        {
            this.frameTimer -= Time.deltaTime;
            this.frameCounter++;
            if (this.frameTimer <= 0f)
            {
                this.framesPerSecond = this.frameCounter;
                this.totalFrames += this.frameCounter;
                this.secondsElapsed++;
                this.frameTimer = this.frameInterval;
                this.frameCounter = 0;
            }
            float elapsed = 0f;
            float budget = (float)(1000 / this.framesPerSecond);
            while (this.pendingRequests.Count > 0 && elapsed < budget)
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // Unity runs a newly started coroutine up to its first yield at once. RunRequest
                // starts FindPathRoutine, which calls FindPath before yielding, so the whole
                // search and its callback run inside this stopwatch.
                GamePortal.Instance.StartCoroutine(this.RunRequest(this.pendingRequests[0].StartPoint, this.pendingRequests[0].EndPoint, this.pendingRequests[0].OnPathFound));
                this.pendingRequests.RemoveAt(0);
                stopwatch.Stop();
                // ElapsedMilliseconds is a whole number, so a search shorter than 1 ms adds 0
                // toward the budget.
                elapsed += (float)stopwatch.ElapsedMilliseconds;
                this.totalProcessTime += (float)stopwatch.ElapsedMilliseconds;
                this.processedRequests++;
            }
        }

        /// <summary>
        /// Reads config/mask/&lt;sceneName&gt;.mask through maskLoader. The grid is square, with
        /// each side equal to the mask width, its origin at 0, and an extent of half the width in
        /// world units, since each world unit holds two cells. Example: width 200 gives halfWidth
        /// 100, extent (100, 100) and a 200 x 200 grid in BuildGrid. On failure only the dimensions
        /// are zeroed, which makes IsWalkable false for every cell.
        /// </summary>
        public void LoadMask(string sceneName)
        {
            string path = string.Format("config/mask/{0}.mask", sceneName);
            if (this.maskLoader.Load(path) && this.maskLoader.Mask != null)
            {
                this.maskLoaded = true;
                this.gridHeight = (this.gridWidth = this.maskLoader.Mask.Width);
                this.halfWidth = this.gridWidth / 2;
                this.gridOrigin = new Vector2(0f, 0f);
                this.gridExtent = new Vector2((float)(this.gridWidth / 2), (float)(this.gridHeight / 2));
                this.BuildGrid();
                return;
            }
            this.gridWidth = 0;
            this.gridHeight = 0;
        }

        /// <summary>
        /// World-coordinate form of the 3x3 area test; BuildGrid uses it to decide each grid cell.
        /// </summary>
        public bool IsAreaWalkable(float x, float z)
        {
            int cellX = Mathf.FloorToInt(x * 2f);
            int cellZ = Mathf.FloorToInt(z * 2f);
            return this.IsAreaWalkable(cellX, cellZ);
        }

        public bool IsWalkable(float x, float z)
        {
            int cellX = Mathf.FloorToInt(x * 2f);
            int cellZ = Mathf.FloorToInt(z * 2f);
            return this.IsWalkable(cellX, cellZ);
        }

        /// <summary>
        /// Draws only grid cells that are not walkable. A cell is green when the mask itself is
        /// open there (so it was closed by the 3x3 area rule or by MarkPointsBlocked) and red when
        /// the mask blocks it. Each cube is one cell wide and 5 units tall, centred 5 units above
        /// the node height.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (this.showGizmos && this.grid != null)
            {
                for (int i = 0; i < this.grid.GetLength(1); i++)
                {
                    for (int j = 0; j < this.grid.GetLength(0); j++)
                    {
                        if (!this.grid[j, i].Walkable)
                        {
                            if (this.IsWalkable(j, i))
                            {
                                Gizmos.color = new Color(0f, 0.8f, 0f, 0.3f);
                            }
                            else
                            {
                                Gizmos.color = new Color(0.8f, 0f, 0f, 0.3f);
                            }
                            Gizmos.DrawCube(new Vector3(this.grid[j, i].WeightA, this.grid[j, i].Height + 5f, this.grid[j, i].WeightB), new Vector3(0.5f, 5f, 0.5f));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing maskLoaded makes FindPath return at once and IsWalkable report false, while the
        /// grid arrays stay allocated.
        /// </summary>
        public void Release()
        {
            this.maskLoaded = false;
        }

        /// <summary>
        /// Also zeroes the dimensions; the grid array is kept until the next successful LoadMask
        /// rebuilds it.
        /// </summary>
        public void Reset()
        {
            this.maskLoaded = false;
            this.halfWidth = 0;
            this.gridWidth = 0;
        }

        private void SetRank(int id, int F)
        {
            foreach (RankedItem item in this.openHeap)
            {
                if (item.ID == id)
                {
                    item.Rank = F;
                }
            }
        }

        /// <summary>
        /// Cost of one step: 10 when the two cells share a row or column, and 14 for a diagonal,
        /// close to 10 times √2. ExpandStraightNeighbours relies on the value 14 to filter
        /// diagonals out.
        /// </summary>
        private int GetMoveCost(int x, int y, int j, int i)
        {
            if (x == j || y == i)
            {
                return 10;
            }
            return 14;
        }

        /// <summary>
        /// Both arrays are indexed by node ID, so their size must be columns * rows; a non-null
        /// slot means the node is in that set.
        /// </summary>
        private void AllocateNodeArrays(int size)
        {
            this.openNodes = new PathNode[size];
            this.closedNodes = new PathNode[size];
        }

        private PathNode GetOpenNode(int id)
        {

            if (this.openNodes[id] == null)
            {
                return null;
            }
            return this.openNodes[id];
        }

        /// <summary>
        /// Removes and returns the lowest-rank ID from the binary min-heap in openHeap, or -1 when
        /// the heap is empty. The last item moves to the root and sinks, swapping with the smaller
        /// of its children at 2i+1 and 2i+2 until no child is smaller. Each move updates HeapIndex
        /// in openNodes so UpdateRank can find the item, and on equal ranks the item stops sinking.
        /// </summary>
        private int PopLowest()
        {
            if (this.openHeap.Count == 1)
            {
                int id = this.openHeap[0].ID;
                this.openHeap.RemoveAt(0);
                return id;
            }
            if (this.openHeap.Count > 1)
            {
                int lowestId = this.openHeap[0].ID;
                this.openHeap[0] = this.openHeap[this.openHeap.Count - 1];
                this.openHeap.RemoveAt(this.openHeap.Count - 1);
                // The item moved to the root must have its HeapIndex reset before sinking starts.
                this.openNodes[this.openHeap[0].ID].HeapIndex = 0;
                int index = 0;
                bool sifting = true;
                while (sifting)
                {
                    int left = index * 2 + 1;
                    int right = index * 2 + 2;
                    if (left >= this.openHeap.Count)
                    {
                        break;
                    }
                    int smallest = left;
                    if (right < this.openHeap.Count && this.openHeap[right].Rank < this.openHeap[left].Rank)
                    {
                        smallest = right;
                    }
                    if (this.openHeap[index].Rank <= this.openHeap[smallest].Rank)
                    {
                        break;
                    }
                    RankedItem temp = this.openHeap[index];
                    this.openHeap[index] = this.openHeap[smallest];
                    this.openHeap[smallest] = temp;
                    this.openNodes[this.openHeap[index].ID].HeapIndex = index;
                    this.openNodes[this.openHeap[smallest].ID].HeapIndex = smallest;
                    index = smallest;
                }
                return lowestId;
            }
            return -1;
        }

        /// <summary>
        /// Appends the item and lifts it while its rank is strictly below its parent's; the parent
        /// sits at (i - 1) / 2 with integer division, so index 5 has parent 2. The caller must
        /// store the node in openNodes first, because HeapIndex is written there.
        /// </summary>
        private void PushNode(RankedItem ns)
        {
            if (this.openHeap.Count == 0)
            {
                this.openHeap.Add(ns);
                this.openNodes[ns.ID].HeapIndex = 0;
                return;
            }
            this.openHeap.Add(ns);
            bool sifting = true;
            int index = this.openHeap.Count - 1;
            this.openNodes[ns.ID].HeapIndex = index;
            while (sifting)
            {
                int parentIndex = Mathf.FloorToInt((float)((index - 1) / 2));
                if (index == 0)
                {
                    sifting = false;
                    this.openNodes[this.openHeap[index].ID].HeapIndex = 0;
                }
                else
                {
                    if (this.openHeap[index].Rank >= this.openHeap[parentIndex].Rank)
                    {
                        sifting = false;
                        continue;
                    }
                    RankedItem temp = this.openHeap[parentIndex];
                    this.openHeap[parentIndex] = this.openHeap[index];
                    this.openHeap[index] = temp;
                    this.openNodes[this.openHeap[index].ID].HeapIndex = index;
                    this.openNodes[this.openHeap[parentIndex].ID].HeapIndex = parentIndex;
                    index = parentIndex;
                }
            }
        }

        /// <summary>
        /// Writes a new rank into an item already in the heap and sifts it only upward, as PushNode
        /// does. That is enough because the expand methods call it only after G, and so F, has
        /// dropped.
        /// </summary>
        private void UpdateRank(int id, int F)
        {
            bool sifting = true;
            int index = this.openNodes[id].HeapIndex;
            this.openHeap[index].Rank = F;
            while (sifting)
            {
                int parentIndex = Mathf.FloorToInt((float)((index - 1) / 2));
                if (index == 0)
                {
                    sifting = false;
                    this.openNodes[this.openHeap[index].ID].HeapIndex = 0;
                }
                else
                {
                    if (this.openHeap[index].Rank >= this.openHeap[parentIndex].Rank)
                    {
                        sifting = false;
                        continue;
                    }
                    RankedItem temp = this.openHeap[parentIndex];
                    this.openHeap[parentIndex] = this.openHeap[index];
                    this.openHeap[index] = temp;
                    this.openNodes[this.openHeap[index].ID].HeapIndex = index;
                    this.openNodes[this.openHeap[parentIndex].ID].HeapIndex = parentIndex;
                    index = parentIndex;
                }
            }
        }

        /// <summary>
        /// Maps a world position to its cell; both branches compute (pos - origin) / 0.5. An
        /// off-grid position returns null. An unwalkable cell falls back to the first walkable cell
        /// of its 3x3 block, scanning rows of z upward and x within each row, which is the first
        /// found rather than the closest. The result is a new node copied from the grid entry.
        /// </summary>
        private PathNode FindNearestNode(Vector3 pos)
        {
            short cellX = ((this.gridOrigin.x >= 0f) ? ((short)Mathf.FloorToInt((pos.x - this.gridOrigin.x) / 0.5f)) : ((short)Mathf.FloorToInt((pos.x + Mathf.Abs(this.gridOrigin.x)) / 0.5f)));
            short cellZ = ((this.gridOrigin.y >= 0f) ? ((short)Mathf.FloorToInt((pos.z - this.gridOrigin.y) / 0.5f)) : ((short)Mathf.FloorToInt((pos.z + Mathf.Abs(this.gridOrigin.y)) / 0.5f)));
            if (cellX < 0 || (int)cellX >= this.gridWidth || cellZ < 0 || (int)cellZ >= this.gridHeight)
            {
                return null;
            }
            if (this.grid[(int)cellX, (int)cellZ].Walkable)
            {
                return new PathNode(cellX, cellZ, this.grid[(int)cellX, (int)cellZ].Height, this.grid[(int)cellX, (int)cellZ].ID, this.grid[(int)cellX, (int)cellZ].WeightA, this.grid[(int)cellX, (int)cellZ].WeightB, this.grid[(int)cellX, (int)cellZ].Walkable);
            }
            short startZ = (short)(cellZ - 1);
            short startX = (short)(cellX - 1);
            short z = startZ;
            while ((int)z < (int)cellZ + 2)
            {
                short x = startX;
                while ((int)x < (int)cellX + 2)
                {
                    if ((int)z > -1 && (int)z < this.grid.GetLength(1) && (int)x > -1 && (int)x < this.grid.GetLength(0) && this.grid[(int)x, (int)z].Walkable)
                    {
                        return new PathNode(x, z, this.grid[(int)x, (int)z].Height, this.grid[(int)x, (int)z].ID, this.grid[(int)x, (int)z].WeightA, this.grid[(int)x, (int)z].WeightB, this.grid[(int)x, (int)z].Walkable);
                    }
                    x += 1;
                }
                z += 1;
            }
            return null;
        }

        /// <summary>
        /// Runs a full A* search synchronously. It reports through listMethod on every path except
        /// when no grid or mask is loaded, where it returns without calling back. A start that
        /// can't be resolved, an end with no usable substitute, or an exhausted open set each give
        /// an empty list.
        /// </summary>
        public void FindPath(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
        {
            if (this.grid == null || !this.maskLoaded)
            {
                return;
            }

            List<Vector3> path = new List<Vector3>();
            bool exactEnd = true;
            this.SetEndpoints(startPos, endPos);
            if (this.startNode != null)
            {
                if (this.endNode == null)
                {
                    // Turns off the end trimming below, since the final cell is only near the
                    // requested target.
                    exactEnd = false;
                    this.FindAlternativeEnd(endPos);
                    if (this.endNode == null)
                    {
                        this.searchAttempts = 0;
                        listMethod(new List<Vector3>());
                        return;
                    }
                }
                // Both ID-indexed arrays have the same length, so clearing closedNodes with
                // openNodes.Length clears it entirely.
                Array.Clear(this.openNodes, 0, this.openNodes.Length);
                Array.Clear(this.closedNodes, 0, this.openNodes.Length);
                if (this.openHeap.Count > 0)
                {
                    this.openHeap.Clear();
                }
                this.openNodes[this.startNode.ID] = this.startNode;
                this.PushNode(new RankedItem(this.startNode.ID, this.startNode.F));
                bool found = false;
                while (!found)
                {
                    // An empty open set means every reachable cell was closed without meeting the
                    // end node, so no path exists.
                    if (this.openHeap.Count == 0)
                    {
                        listMethod(new List<Vector3>());
                        return;
                    }
                    int id = this.PopLowest();
                    this.currentNode = this.openNodes[id];
                    this.closedNodes[this.currentNode.ID] = this.currentNode;
                    this.openNodes[id] = null;
                    // Nodes are compared by ID because endNode is a separate copy, not the object
                    // stored in the open set.
                    if (this.currentNode.ID == this.endNode.ID)
                    {
                        found = true;
                    }
                    else if (this.allowDiagonal)
                    {
                        this.ExpandNeighbours();
                    }
                    else
                    {
                        this.ExpandStraightNeighbours();
                    }
                }
                // Walks parent links back from the end. The loop stops at the first node without a
                // parent and does not add that node, so the list holds the cells after it up to
                // the end, in reverse order.
                while (this.currentNode.parent != null)
                {
                    path.Add(new Vector3(this.currentNode.WeightA, this.currentNode.Height, this.currentNode.WeightB));
                    this.currentNode = this.currentNode.parent;
                }
                path.Reverse();
                // Smoothing for paths of three or more points that end at the requested cell. The
                // second-to-last point is dropped when the end is closer to the point before it
                // than that point is to the second-to-last point. The first point is dropped when
                // the second point is closer to startPos than to the first point.
                if (path.Count > 2 && exactEnd)
                {
                    if (Vector3.Distance(path[path.Count - 1], path[path.Count - 3]) < Vector3.Distance(path[path.Count - 3], path[path.Count - 2]))
                    {
                        path.RemoveAt(path.Count - 2);
                    }
                    if (Vector3.Distance(path[1], startPos) < Vector3.Distance(path[0], path[1]))
                    {
                        path.RemoveAt(0);
                    }
                }
                // Reset after each request so the ring search in FindAlternativeEnd starts again
                // from zero.
                this.searchAttempts = 0;
                listMethod(path);
                return;
            }
            this.searchAttempts = 0;
            listMethod(new List<Vector3>());
        }

        /// <summary>
        /// Expands all eight neighbours of currentNode. A neighbour is skipped when it is off the
        /// grid, unwalkable or closed, or when it is higher by maxStepUp or more, or lower by
        /// maxStepDown or more. New neighbours get currentNode as parent and are pushed; open ones
        /// are re-parented when the route through currentNode is cheaper.
        /// </summary>
        private void ExpandNeighbours()
        {
            int x = this.currentNode.x;
            int y = this.currentNode.y;
            for (int i = y - 1; i < y + 1 + 1; i++)
            {
                for (int j = x - 1; j < x + 1 + 1; j++)
                {
                    if (i > -1 && i < this.grid.GetLength(1) && j > -1 && j < this.grid.GetLength(0) && (i != y || j != x) && this.grid[j, i].Walkable && !this.IsClosed(this.grid[j, i].ID) && ((this.grid[j, i].Height - this.currentNode.Height < this.maxStepUp && this.grid[j, i].Height - this.currentNode.Height >= 0f) || (this.currentNode.Height - this.grid[j, i].Height < this.maxStepDown && this.currentNode.Height >= this.grid[j, i].Height)))
                    {
                        if (!this.IsOpen(this.grid[j, i].ID))
                        {
                            PathNode node = new PathNode(this.grid[j, i].x, this.grid[j, i].y, this.grid[j, i].Height, this.grid[j, i].ID, this.grid[j, i].WeightA, this.grid[j, i].WeightB, this.grid[j, i].Walkable, this.currentNode);
                            // H is measured to endNode, which must already be set by SetEndpoints
                            // or FindAlternativeEnd.
                            node.H = this.EstimateCost((int)this.grid[j, i].x, (int)this.grid[j, i].y);
                            node.G = this.GetMoveCost(x, y, j, i) + this.currentNode.G;
                            node.F = node.H + node.G;
                            this.openNodes[node.ID] = node;
                            this.PushNode(new RankedItem(node.ID, node.F));
                        }
                        else
                        {
                            PathNode existing = this.GetOpenNode(this.grid[j, i].ID);
                            if (this.currentNode.G + this.GetMoveCost(x, y, j, i) < this.openNodes[this.grid[j, i].ID].G)
                            {
                                existing.parent = this.currentNode;
                                existing.G = this.currentNode.G + this.GetMoveCost(x, y, j, i);
                                existing.F = existing.G + existing.H;
                                this.UpdateRank(existing.ID, existing.F);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as ExpandNeighbours but limited to the four edge-sharing neighbours, since a move
        /// cost below 14 means same row or column. FindPath uses it when allowDiagonal is false.
        /// </summary>
        private void ExpandStraightNeighbours()
        {
            int x = this.currentNode.x;
            int y = this.currentNode.y;
            for (int i = y - 1; i <= y + 1; i++)
            {
                for (int j = x - 1; j <= x + 1; j++)
                {
                    if (i > -1 && i < this.grid.GetLength(1) && j > -1 && j < this.grid.GetLength(0) && (i != y || j != x) && this.GetMoveCost(x, y, j, i) < 14 && this.grid[j, i].Walkable && !this.IsClosed(this.grid[j, i].ID) && ((this.grid[j, i].Height - this.currentNode.Height < this.maxStepUp && this.grid[j, i].Height - this.currentNode.Height >= 0f) || (this.currentNode.Height - this.grid[j, i].Height < this.maxStepDown && this.currentNode.Height >= this.grid[j, i].Height)))
                    {
                        if (!this.IsOpen(this.grid[j, i].ID))
                        {
                            PathNode node = new PathNode(this.grid[j, i].x, this.grid[j, i].y, this.grid[j, i].Height, this.grid[j, i].ID, this.grid[j, i].WeightA, this.grid[j, i].WeightB, this.grid[j, i].Walkable, this.currentNode);
                            node.H = this.EstimateCost((int)this.grid[j, i].x, (int)this.grid[j, i].y);
                            node.G = this.GetMoveCost(x, y, j, i) + this.currentNode.G;
                            node.F = node.H + node.G;
                            this.openNodes[node.ID] = node;
                            this.PushNode(new RankedItem(node.ID, node.F));
                        }
                        else
                        {
                            PathNode existing = this.GetOpenNode(this.grid[j, i].ID);
                            if (this.currentNode.G + this.GetMoveCost(x, y, j, i) < this.openNodes[this.grid[j, i].ID].G)
                            {
                                existing.parent = this.currentNode;
                                existing.G = this.currentNode.G + this.GetMoveCost(x, y, j, i);
                                existing.F = existing.G + existing.H;
                                this.UpdateRank(existing.ID, existing.F);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves an end point whose cell is unusable. An off-grid position returns at once and
        /// leaves endNode null. Otherwise it searches rings of radius 1, 2, 3 and so on around the
        /// cell until one ring has a walkable cell or searchAttempts reaches 20. Within that ring,
        /// the cell with the lowest EstimateCost to the target wins, and the first one found wins a
        /// tie.
        /// </summary>
        private void FindAlternativeEnd(Vector3 pos)
        {
            int cellX = ((this.gridOrigin.x >= 0f) ? Mathf.FloorToInt((pos.x - this.gridOrigin.x) / 0.5f) : Mathf.FloorToInt((pos.x + Mathf.Abs(this.gridOrigin.x)) / 0.5f));
            int cellZ = ((this.gridOrigin.y >= 0f) ? Mathf.FloorToInt((pos.z - this.gridOrigin.y) / 0.5f) : Mathf.FloorToInt((pos.z + Mathf.Abs(this.gridOrigin.y)) / 0.5f));
            if (cellX < 0 || cellX >= this.gridWidth || cellZ < 0 || cellZ >= this.gridHeight)
            {
                return;
            }
            PathNode target = this.grid[cellX, cellZ];
            List<PathNode> candidates = new List<PathNode>();
            int radius = 1;
            while (candidates.Count < 1 && this.searchAttempts < 20f)
            {
                candidates = this.GetRingNodes(cellX, cellZ, radius);
                radius++;
                this.searchAttempts++;
            }
            if (candidates.Count > 0)
            {
                int bestCost = 99999999;
                PathNode best = null;
                foreach (PathNode candidate in candidates)
                {
                    int cost = this.EstimateCost(target, candidate);
                    if (cost < bestCost)
                    {
                        bestCost = cost;
                        best = candidate;
                    }
                }
                this.endNode = new PathNode(best.x, best.y, best.Height, best.ID, best.WeightA, best.WeightB, best.Walkable);
            }
        }

        /// <summary>
        /// Returns the walkable cells on the border of the (2r + 1)-wide square centred on (x, z);
        /// a cell is kept only if its row or column lies on the square's edge. Example: r = 1
        /// checks the 8 cells around the centre and r = 2 checks 16.
        /// </summary>
        private List<PathNode> GetRingNodes(int x, int z, int r)
        {
            List<PathNode> nodes = new List<PathNode>();
            for (int i = z - r; i < z + r + 1; i++)
            {
                for (int j = x - r; j < x + r + 1; j++)
                {
                    if (i > -1 && j > -1 && i < this.grid.GetLength(0) && j < this.grid.GetLength(1) && (i < z - r + 1 || i > z + r - 1 || j < x - r + 1 || j > x + r - 1) && this.grid[j, i].Walkable)
                    {
                        nodes.Add(this.grid[j, i]);
                    }
                }
            }
            return nodes;
        }

        private bool IsClosed(int id)
        {
            return this.closedNodes[id] != null;
        }

        private bool IsOpen(int id)
        {
            return this.openNodes[id] != null;
        }

        /// <summary>
        /// Heuristic: the Manhattan cell distance to endNode times (10 + 10 * heuristicWeight),
        /// with a negative weight treated as 0. Example: 3 columns and 2 rows away with weight 0
        /// gives 50, and weight 1 gives 100, so the estimate counts for more against G.
        /// </summary>
        private int EstimateCost(int x, int y)
        {
            int weight = (this.heuristicWeight < 0) ? 0 : this.heuristicWeight;
            return (int)Mathf.Abs((float)(x - this.endNode.x)) * (10 + 10 * weight) + (int)Mathf.Abs((float)(y - this.endNode.y)) * (10 + 10 * weight);
        }

        /// <summary>
        /// Same scaled Manhattan distance, between two nodes. FindAlternativeEnd uses it only to
        /// compare candidates, so the scale never changes which one wins.
        /// </summary>
        private int EstimateCost(PathNode a, PathNode b)
        {
            int weight = (this.heuristicWeight < 0) ? 0 : this.heuristicWeight;
            return (int)Mathf.Abs((float)(a.x - b.x)) * (10 + 10 * weight) + (int)Mathf.Abs((float)(a.y - b.y)) * (10 + 10 * weight);
        }

        /// <summary>
        /// FindPath runs in full on the coroutine's first step, before the yield.
        /// </summary>
        private IEnumerator FindPathRoutine(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
        {
            this.FindPath(startPos, endPos, listMethod);
            yield return null;
        }

        private IEnumerator RunRequest(Vector3 startPos, Vector3 endPos, Action<List<Vector3>> listMethod)
        {
            yield return GamePortal.Instance.StartCoroutine(this.FindPathRoutine(startPos, endPos, listMethod));
            yield break;
        }

        /// <summary>
        /// True only when the cell and all eight neighbours pass IsWalkable, so any cell on the
        /// grid's outer edge fails because a neighbour lies outside it.
        /// </summary>
        private bool IsAreaWalkable(int x, int z)
        {
            for (int i = x - 1; i <= x + 1; i++)
            {
                for (int j = z - 1; j <= z + 1; j++)
                {
                    if (!this.IsWalkable(i, j))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A set mask bit means blocked; cells out of range, and every cell while no mask is
        /// loaded, count as not walkable.
        /// </summary>
        public bool IsWalkable(int x, int z)
        {
            return this.maskLoaded && this.maskLoader.Mask != null && x >= 0 && x < this.gridWidth && z >= 0 && z < this.gridHeight && !this.maskLoader.Mask.GetMask(x, z);
        }

        /// <summary>
        /// Fills grid with one node per half-unit cell, indexed grid[column, row], with ID = row *
        /// columns + column and its world position at the cell centre. Example: with 200 columns,
        /// cell (3, 2) gets ID 403 and centre (1.75, 1.25). Every node starts at height 0.
        /// </summary>
        private void BuildGrid()
        {
            int originX = (int)this.gridOrigin.x;
            int originZ = (int)this.gridOrigin.y;
            int extentX = (int)this.gridExtent.x;
            int extentZ = (int)this.gridExtent.y;
            short columns = (short)((int)((float)(extentX - originX) / 0.5f));
            short rows = (short)((int)((float)(extentZ - originZ) / 0.5f));
            this.grid = new PathNode[(int)columns, (int)rows];
            int size = (int)((long)columns * (long)rows);
            this.AllocateNodeArrays(size);
            int walkableCount = 0;
            int totalCount = 0;
            for (short i = 0; i < rows; i += 1)
            {
                for (short j = 0; j < columns; j += 1)
                {
                    float worldX = (float)originX + (float)j * 0.5f + 0.25f;
                    float worldZ = (float)originZ + (float)i * 0.5f + 0.25f;
                    int id = (int)i * (int)columns + j;
                    // With the origin at 0, this centre maps back to mask cell (j, i), so each
                    // grid cell lines up with one mask cell and takes the result of that cell's
                    // 3x3 area test.
                    bool walkable = this.IsAreaWalkable(worldX, worldZ);
                    totalCount++;
                    if (walkable)
                    {
                        walkableCount++;
                    }
                    this.grid[(int)j, (int)i] = new PathNode(j, i, 0f, id, worldX, worldZ, walkable);
                }
            }
        }

        /// <summary>
        /// Turns each world point into a grid cell and marks the cell unwalkable if it was
        /// walkable, returning only the cells it changed. A duplicate point or an already blocked
        /// cell is not listed, so RestoreCells later reopens only cells that this call closed.
        /// </summary>
        private List<Vector2> MarkPointsBlocked(List<Vector3> vList)
        {
            List<Vector2> list = new List<Vector2>();
            foreach (Vector3 current in vList)
            {
                int cellX = (this.gridOrigin.x < 0f) ? Mathf.FloorToInt((current.x + Mathf.Abs(this.gridOrigin.x)) / 0.5f) : Mathf.FloorToInt((current.x - this.gridOrigin.x) / 0.5f);
                int cellZ = (this.gridOrigin.y < 0f) ? Mathf.FloorToInt((current.z + Mathf.Abs(this.gridOrigin.y)) / 0.5f) : Mathf.FloorToInt((current.z - this.gridOrigin.y) / 0.5f);
                if (cellX >= 0 && cellX < this.grid.GetLength(0) && cellZ >= 0 && cellZ < this.grid.GetLength(1) && this.grid[cellX, cellZ].Walkable)
                {
                    this.grid[cellX, cellZ].Walkable = false;
                    list.Add(new Vector2((float)cellX, (float)cellZ));
                }
            }
            return list;
        }

        /// <summary>
        /// Calls back synchronously with the cells just blocked; that list is what RestoreCells
        /// expects.
        /// </summary>
        public void ConvertPointsToCells(List<Vector3> points, Action<List<Vector2>> listMethod)
        {
            listMethod(this.MarkPointsBlocked(points));
        }

        /// <summary>
        /// Reopens cells given as (column, row); the values are whole numbers, so the casts lose
        /// nothing.
        /// </summary>
        public void RestoreCells(List<Vector2> ids)
        {
            foreach (Vector2 current in ids)
            {
                this.grid[(int)current.x, (int)current.y].Walkable = true;
            }
        }

        private const float DefaultCellSize = 0.5f;

        private static readonly GridPathfinder instance = new GridPathfinder();

        private static readonly ILog Log = LogManager.GetLogger(typeof(GridPathfinder));

        /// <summary>
        /// Ring count used by FindAlternativeEnd.
        /// </summary>
        private int searchAttempts;

        /// <summary>
        /// Running statistics kept by Update, together with totalFrames, totalProcessTime and
        /// processedRequests.
        /// </summary>
        private int secondsElapsed;

        private int totalFrames;

        private float totalProcessTime;

        /// <summary>
        /// Target of the current search; EstimateCost(int, int) measures to it.
        /// </summary>
        private PathNode endNode;

        /// <summary>
        /// Node most recently popped; the expand methods work outward from it, and path building
        /// walks back from it.
        /// </summary>
        private PathNode currentNode;

        private PathNode startNode;

        private int processedRequests;

        /// <summary>
        /// Open set indexed by node ID; each entry's HeapIndex mirrors its position in openHeap.
        /// </summary>
        private PathNode[] openNodes;

        private PathNode[] closedNodes;

        private List<PathRequest> pendingRequests = new List<PathRequest>();

        private int frameCounter;

        /// <summary>
        /// World position of the corner of grid cell (0, 0), with y holding z; LoadMask sets it to
        /// zero.
        /// </summary>
        private Vector2 gridOrigin;

        /// <summary>
        /// Far corner in world units; BuildGrid derives its column and row counts as (extent -
        /// origin) / 0.5.
        /// </summary>
        private Vector2 gridExtent;

        private PathNode[,] grid;

        /// <summary>
        /// Seconds left in the current frame-rate window.
        /// </summary>
        private float frameTimer = 1f;

        /// <summary>
        /// Starts at 60, so the budget is 16 ms until the first window ends.
        /// </summary>
        private int framesPerSecond = 60;

        private int halfWidth;

        private int gridHeight;

        private bool showGizmos;

        /// <summary>
        /// Binary min-heap of (ID, rank) pairs ordered by F.
        /// </summary>
        private List<RankedItem> openHeap = new List<RankedItem>();

        private int heuristicWeight;

        /// <summary>
        /// Exclusive limit on the height gained in one step; maxStepDown limits descent the same
        /// way.
        /// </summary>
        private float maxStepUp = 0.1f;

        private bool maskLoaded;

        private AreaMaskLoader maskLoader = new AreaMaskLoader();

        private float maxStepDown = 0.1f;

        /// <summary>
        /// Selects ExpandNeighbours when true and ExpandStraightNeighbours when false.
        /// </summary>
        private bool allowDiagonal = true;

        private int gridWidth;

        private float frameInterval = 1f;
    }
}
