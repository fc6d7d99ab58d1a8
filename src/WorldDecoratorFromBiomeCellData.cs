/*
 * Decorates a chunk using it and its +X, +Z and +X+Z neighbours in three passes. First it samples
 * biome and sub-biome index over a 17 by 17 grid starting at the chunk origin into the shared bdMC
 * and subbiomeIdxMC arrays, reading terrain heights from whichever chunk owns each sample. Second,
 * per column, it levels lot density and marks lots against decoration, lays road blocks, decals,
 * fill and top blocks or model prefabs, then tries a biome decoration prefab where decoration is
 * still fully allowed. Last it places at most one decoration block per column, checking and
 * marking a footprint around large blocks. The EnumDecoAllowed flags written earlier gate every
 * later placement, so the pass order matters.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class WorldDecoratorFromBiomeCellData : IWorldDecorator
{
    /// <summary>
    /// Sample grid side; indices at or past Chunk.Width fall in the neighbour chunks.
    /// </summary>
    private const int modelCellSize = 17;

    private IBiomeProvider biomeProvider;
    private DynamicPrefabDecorator prefabDecorator;
    private Dictionary<uint, List<ushort>> permGroundPath = new Dictionary<uint, List<ushort>>();
    /// <summary>
    /// Scratch arrays refilled at the start of each call and indexed x + z × modelCellSize; x 3, z
    /// 2 is entry 37.
    /// </summary>
    private BiomeDefinition[] bdMC = new BiomeDefinition[modelCellSize * modelCellSize];
    private int[] subbiomeIdxMC = new int[modelCellSize * modelCellSize];

    public WorldDecoratorFromBiomeCellData(IBiomeProvider _biomeProvider, DynamicPrefabDecorator _prefabDecorator)
    {
        biomeProvider = _biomeProvider;
        prefabDecorator = _prefabDecorator;
    }

    public void DecorateChunkOverlapping(World _world, Chunk _chunk, Chunk cXp1Z, Chunk cXZp1, Chunk cXp1Zp1, int seed)
    {
        Chunk chunk1 = _chunk;
        // Random derived from the chunk coordinates and the seed; every random choice below draws
        // from it in sequence, so adding, removing or reordering draws changes which decorations
        // appear.
        System.Random gameRandom = MathUtils.CreateRandom(_chunk.X, _chunk.Z, seed);
        // The sampling and footprint checks read all three neighbours, so decoration is skipped
        // with a warning when any is absent.
        if (cXp1Z == null || cXZp1 == null || cXp1Zp1 == null)
        {
            global::Log.Warning("Adjacent chunk missing on decoration " + _chunk);
            return;
        }
        int blockWorldPosX = _chunk.GetBlockWorldPosX(0);
        int blockWorldPosZ = _chunk.GetBlockWorldPosZ(0);
        for (int i = 0; i < modelCellSize; i++) // 289
        {
            for (int j = 0; j < modelCellSize; j++)
            {
                float intensity;
                BiomeDefinition biomeAt = biomeProvider.GetBiomeAt(blockWorldPosX + i, blockWorldPosZ + j, out intensity);
                bdMC[i + (j * modelCellSize)] = biomeAt;

                Chunk chunk = _chunk;
                // Chooses the chunk that owns sample (i, j): low x and z stay here, high x goes to
                // the +X neighbour, high z to +Z, both high to the diagonal one.
                if (i < Chunk.Width && j < Chunk.Width)
                {
                    chunk = _chunk;
                }
                else if (i >= Chunk.Width && j < Chunk.Width)
                {
                    chunk = cXp1Z;
                }
                else if (i < Chunk.Width && j >= Chunk.Width)
                {
                    chunk = cXZp1;
                }
                else
                {
                    chunk = cXp1Zp1;
                }

                // The sub-biome index, -1 for none, is stored next to the biome at the same grid
                // index.
                int subBiomeIdx = biomeProvider.GetSubBiomeIdxAt(biomeAt, blockWorldPosX + i, chunk.GetTerrainHeight(World.toBlockXZ(i), World.toBlockXZ(j)), blockWorldPosZ + j, intensity);
                subbiomeIdxMC[i + j * modelCellSize] = subBiomeIdx;
            }
        }

        // This pass covers only this chunk's own columns, not the 17th row and column.
        for (int i = 0; i < Chunk.Width; i++)
        {
            for (int j = 0; j < Chunk.Width; j++)
            {
                BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(_world.Seed, blockWorldPosX + i, blockWorldPosZ + j);
                if (surrounding != null)
                {
                    BiomeCell.Lot lot;
                    // A non-Air result means the column lies on a lot, whose data comes back
                    // through lot.
                    BlockValue lotVal = surrounding.GetBlockValueOnLot(new Vector2(blockWorldPosX + i, blockWorldPosZ + j), out lot);
                    if (!lotVal.Equals(BlockValue.Air))
                    {
                        // Height 0 means the terrain generator has not fixed the lot level yet, so
                        // no levelling happens.
                        if (lot.Height > 0)
                        {
                            if (lot.Type.Equals(BiomeCell.LotType.CityBlock) || lot.Township.Equals(BiomeCell.TownshipType.Wilderness))
                            {
                                // In the layer just below lot height a solid cell is made fully
                                // solid at -128 and an air cell fully air at 127, leaving a sharp
                                // surface at the lot level; city blocks first fill an empty cell
                                // there with the block below it.
                                if (_chunk.GetDensity(i, (int)lot.Height - 1, j) < 0)
                                {
                                    if (lot.Type.Equals(BiomeCell.LotType.CityBlock))
                                    {
                                        if (_chunk.GetBlock(i, (int)lot.Height - 1, j).Equals(BlockValue.Air))
                                        {
                                            _chunk.SetBlock(_world, i, (int)lot.Height - 1, j, _chunk.GetBlock(i, (int)lot.Height - 2, j));
                                        }
                                    }
                                    _chunk.SetDensity(ChunkIndexing.toChunkXZ(i, j), (int)lot.Height - 1, -128);
                                }
                                else
                                {
                                    _chunk.SetDensity(ChunkIndexing.toChunkXZ(i, j), (int)lot.Height - 1, 127);
                                }
                            }
                        }

                        // Town lots forbid all decoration; wilderness lots still allow small
                        // decorations.
                        if (!lot.Township.Equals(BiomeCell.TownshipType.Wilderness))
                        {
                            _chunk.SetDecoAllowedAt(i, j, EnumDecoAllowed.Nothing);
                        }
                        else
                        {
                            _chunk.SetDecoAllowedAt(i, j, EnumDecoAllowed.NoBigOnlySmall);
                        }
                    }
                    else
                    {
                        BiomeCell.PathInfo info = surrounding.GetPathInfoFromPoint(new Vector2(blockWorldPosX + i, blockWorldPosZ + j));
                        if (info.HasData)
                        {
                            // Only highways and country roads get surface blocks here; other path
                            // types leave the column unchanged.
                            if (info.path.Type.Equals(BiomeCell.PathType.Highway) || info.path.Type.Equals(BiomeCell.PathType.CountryRoad))
                            {
                                // Columns within the radius are paved; columns out to twice the
                                // radius only lose large decorations.
                                if (info.distance <= info.path.Radius)
                                {
                                    byte pathHeight = _chunk.GetHeight(i, j);
                                    // The path material is written only where the surface cell is
                                    // solid.
                                    if (_chunk.GetDensity(i, pathHeight, j) < 0)
                                    {
                                        _chunk.SetBlock(_world, i, pathHeight, j, info.path.PathMaterial);
                                    }

                                    byte pathType = info.path.Type.Equals(BiomeCell.PathType.CountryRoad) ? ((byte)0) : ((byte)1);
                                    // The POI entry is looked up by a fixed colour key, one for
                                    // country roads and another for highways.
                                    PoiMapElement pme = _world.gamePrefabs.getPoiForColor(Convert.ToUInt32("3d3f47", 16));
                                    if (info.path.Type.Equals(BiomeCell.PathType.CountryRoad))
                                    {
                                        pme = _world.gamePrefabs.getPoiForColor(Convert.ToUInt32("806f52", 16));
                                    }

                                    if (pme == null)
                                    {
                                        // continue skips the rest of this column, including the
                                        // prefab decoration step further down.
                                        continue;
                                    }

                                    int pathY = pathHeight;
                                    if (pathY < 0)
                                    {
                                        pathY = chunk1.GetTerrainHeight(i, j);
                                    }

                                    // An entry with a block places road blocks; one without a
                                    // block but with a model name places that prefab instead.
                                    if (!pme.m_BlockValue.Equals(BlockValue.Air))
                                    {
                                        BlockValue road = pme.m_BlockValue;
                                        PoiMapDecal decal = pme.GetRandomDecal(gameRandom);

                                        // Painted-line decals go only on the centre line (within
                                        // 0.5), on the right side and more than two radii from
                                        // both segment points; decal 10 is used when the segment
                                        // normal is mostly along X and decal 9 otherwise,
                                        // replacing the random decal.
                                        if (info.distance <= 0.5f && info.path.HasPaintedLines)
                                        {
                                            if (Math.Abs(info.pathPointA.Normal.x) > Math.Abs(info.pathPointA.Normal.y))
                                            {
                                                if (Vector2.Distance(new Vector2(blockWorldPosX + i, blockWorldPosZ + j), info.pathPointA.Point) > info.path.Radius * 2f &&
                                                    Vector2.Distance(new Vector2(blockWorldPosX + i, blockWorldPosZ + j), info.pathPointB.Point) > info.path.Radius * 2f &&
                                                    info.pointIsOnRight)
                                                {
                                                    decal = pme.GetDecal(10);
                                                }
                                            }
                                            else
                                            {
                                                if (Vector2.Distance(new Vector2(blockWorldPosX + i, blockWorldPosZ + j), info.pathPointA.Point) > info.path.Radius * 2f &&
                                                    Vector2.Distance(new Vector2(blockWorldPosX + i, blockWorldPosZ + j), info.pathPointB.Point) > info.path.Radius * 2f &&
                                                    info.pointIsOnRight)
                                                {
                                                    decal = pme.GetDecal(9);
                                                }
                                            }
                                        }

                                        if (decal != null)
                                        {
                                            // A decal is attached only on nearly flat ground,
                                            // normal Y above 0.98, and only when the block one
                                            // step in the decal's face direction is empty; the
                                            // road block then carries the face as its parent
                                            // offset and the texture index in its cost field.
                                            if (_chunk.GetTerrainNormal(i, j).y > 0.98f)
                                            {
                                                Vector3i other = new Vector3i(blockWorldPosX + i, pathY, blockWorldPosZ + j);
                                                other += new Vector3i(MathUtils.FaceToDirection(decal.face));
                                                if (_world.GetBlock(other).type == 0)
                                                {
                                                    road.ischild = true;
                                                    road.parentoffset = decal.face;
                                                    road.cost = (byte)decal.textureIndex;
                                                }
                                            }
                                        }

                                        int worldIndex = ChunkIndexing.toChunkXZ(i, j);
                                        // Non-terrain road materials get air density in their cell
                                        // so the cell is not also treated as solid ground.
                                        chunk1.SetBlockRaw(worldIndex, pathY, road);
                                        int densIndex = ChunkDensityLayer.CalcOffset(i, j);
                                        if (!Block.list[road.type].blockMaterial.IsTerrain())
                                        {
                                            chunk1.SetDensity(densIndex, pathY, MarchingCubes.DensityAir);
                                        }
                                        // Fill repeats the road block from pathY up to the
                                        // absolute height m_YPosFill inclusive; pathY 63 and fill
                                        // 65 write 63, 64 and 65, while a fill below pathY writes
                                        // nothing.
                                        if (pme.m_YPosFill > 0)
                                        {
                                            for (int fillY = pathY; fillY <= pme.m_YPosFill; fillY++)
                                            {
                                                chunk1.SetBlockRaw(worldIndex, fillY, road);
                                                if (!Block.list[road.type].blockMaterial.IsTerrain())
                                                {
                                                    chunk1.SetDensity(densIndex, fillY, MarchingCubes.DensityAir);
                                                }
                                            }
                                        }

                                        // An optional random block goes on top only when the cell
                                        // above is empty; outside the editor loot placeholders are
                                        // resolved first.
                                        PoiMapBlock pmb = pme.GetRandomBlockOnTop(gameRandom);
                                        if (pmb != null)
                                        {
                                            if (_world.GetBlock(new Vector3i(blockWorldPosX + i, pathY + 1, blockWorldPosZ + j)).type == 0)
                                            {
                                                if (!_world.isEditor)
                                                {
                                                    road = LootContainer.lootPlaceholderMap.Replace(pmb.blockValue, gameRandom);
                                                }
                                                else
                                                {
                                                    road = pmb.blockValue;
                                                }
                                                // An unchanged block is written raw; a replaced one
                                                // goes through SetBlock.
                                                if (road.Equals(pmb.blockValue))
                                                {
                                                    chunk1.SetBlockRaw(worldIndex, pathY + 1, road);
                                                }
                                                else
                                                {
                                                    chunk1.SetBlock(_world, i, pathY + 1, j, road);
                                                }
                                            }
                                        }
                                        // Paved columns take no further decoration in any later
                                        // step.
                                        chunk1.SetDecoAllowedAt(i, j, EnumDecoAllowed.NoBigNoSmall);
                                    }
                                    else if (pme.m_sModelName != null && pme.m_sModelName.Length > 0 && prefabDecorator != null)
                                    {
                                        Prefab modelPrefab = prefabDecorator.GetPrefab(pme.m_sModelName);
                                        if (modelPrefab != null)
                                        {
                                            // The model prefab is copied into the first chunk
                                            // cluster at road height.
                                            modelPrefab.CopyIntoLocal(_world.ChunkClusters[0], new Vector3i(blockWorldPosX + i, pathY, blockWorldPosZ + j), false);
                                        }
                                        chunk1.SetDecoAllowedAt(i, j, EnumDecoAllowed.NoBigNoSmall);
                                    }
                                }
                                else if (info.distance <= info.path.Radius * 2f)
                                {
                                    chunk1.SetDecoAllowedAt(i, j, EnumDecoAllowed.NoBigOnlySmall);
                                }
                            }
                        }
                    }
                }

                // Prefab decoration needs a decorator and a column whose flag is still Everything.
                if (prefabDecorator == null)
                {
                    continue;
                }
                EnumDecoAllowed decoAllowedAt = _chunk.GetDecoAllowedAt(i, j);
                if (decoAllowedAt != EnumDecoAllowed.Everything)
                {
                    continue;
                }

                BiomeDefinition bd = bdMC[i + j * modelCellSize];
                if (bd == null)
                {
                    continue;
                }

                // Index -1 keeps the parent biome.
                int subbiomeIdx = subbiomeIdxMC[i + j * 17];
                if (subbiomeIdx > -1)
                {
                    bd = bd.subbiomes[subbiomeIdx];
                }

                // One entry is chosen uniformly, then kept with chance m_Prob; with m_Prob 0.2 a
                // draw of 0.5 skips it.
                BiomePrefabDecoration decoPrefab = bd.m_DecoPrefabs.Count > 0 ? bd.m_DecoPrefabs[gameRandom.Next(bd.m_DecoPrefabs.Count)] : null;
                if (decoPrefab == null || decoPrefab.m_Prob < gameRandom.NextDouble())
                {
                    continue;
                }

                PrefabModelDecorator prefabModelDecorator = null;
                Prefab prefab = prefabDecorator.GetPrefab(decoPrefab.m_sPrefabName);
                if (prefab == null)
                {
                    UnityEngine.Debug.LogError("Prefab with name '" + decoPrefab.m_sPrefabName + "' not found!");
                }
                else
                {
                    prefabModelDecorator = new PrefabModelDecorator(prefab, 1);
                    int x = _chunk.GetBlockWorldPosX(i);
                    int z = _chunk.GetBlockWorldPosZ(j);
                    Vector3i size = prefabModelDecorator.GetSize();
                    // The footprint centre has to lie inside this chunk.
                    if (i + size.x / 2 >= Chunk.Width || j + size.z / 2 >= Chunk.Width)
                    {
                        continue;
                    }

                    bool canPlace = true;
                    // Every footprint column, possibly in a neighbour chunk, must still allow
                    // everything or small-only decoration; world coordinates go through
                    // World.toBlockXZ for the lookup.
                    for (int x2 = 0; canPlace && x2 < size.x; x2++)
                    {
                        for (int z2 = 0; canPlace && z2 < size.z; z2++)
                        {
                            Chunk chunk = _chunk;
                            int tx = i + x2;
                            int tz = j + z2;
                            if (tx < Chunk.Width && tz < Chunk.Width)
                            {
                                chunk = _chunk;
                            }
                            else if (tx >= Chunk.Width && tz < Chunk.Width)
                            {
                                chunk = cXp1Z;
                            }
                            else if (tx < Chunk.Width && tz >= Chunk.Width)
                            {
                                chunk = cXZp1;
                            }
                            else
                            {
                                chunk = cXp1Zp1;
                            }

                            EnumDecoAllowed decoAllowed = chunk.GetDecoAllowedAt(World.toBlockXZ(x + x2), World.toBlockXZ(z + z2));
                            if (decoAllowed != EnumDecoAllowed.Everything && decoAllowed != EnumDecoAllowed.NoBigOnlySmall)
                            {
                                canPlace = false;
                            }
                        }
                    }

                    if (!canPlace)
                    {
                        continue;
                    }

                    // Placement height is one above the terrain at the footprint centre, and the
                    // prefab-sized box one block higher must have an empty border.
                    int height = _chunk.GetTerrainHeight(i + size.x / 2, j + size.z / 2) + 1;
                    if (!BlockTools.IsCubeBorderEmpty(_world, new Vector3i(x, height + 1, z), prefabModelDecorator.GetSize()))
                    {
                        continue;
                    }

                    if (prefabModelDecorator.iPlaceCount > 0)
                    {
                        prefabModelDecorator.iPlaceCount--;
                        // Rotation is 0 to 3 quarter turns; PrepareRotate runs only when at least
                        // one turn follows.
                        int placeRotate = gameRandom.Next(0, 4);
                        if (placeRotate != 0)
                        {
                            prefabModelDecorator.PrepareRotate();
                        }
                        for (int i2 = 0; i2 < placeRotate; i2++)
                        {
                            prefabModelDecorator.RotateY();
                        }
                        prefabModelDecorator.CopyIntoWorldLocal(_world, _chunk, new Vector3i(x, height, z));
                        // Terrain is snapped to the prefab area after the copy.
                        prefabModelDecorator.prefab.SnapTerrainToArea(_world.ChunkCache, new Vector3i(x, height, z));
                    }
                }
            }
        }

        // The last pass writes through chunk1, reset to this chunk here.
        chunk1 = _chunk;
        for (int i3 = 0; i3 < Chunk.Width; i3++)
        {
            for (int j3 = 0; j3 < Chunk.Width; j3++)
            {
                // The candidate is the first block above the terrain; it must be below 255 and
                // empty, and the column flag must allow small or sloped decoration.
                int height2 = chunk1.GetTerrainHeight(i3, j3) + 1;
                if (height2 < 255)
                {
                    if (chunk1.GetBlock(i3, height2, j3).Equals(BlockValue.Air))
                    {
                        EnumDecoAllowed decoAllowed2 = chunk1.GetDecoAllowedAt(i3, j3);
                        if ((decoAllowed2 == EnumDecoAllowed.Everything || decoAllowed2 == EnumDecoAllowed.NoBigOnlySmall || decoAllowed2 == EnumDecoAllowed.OnlySloped))
                        {
                            BiomeDefinition bd = bdMC[i3 + j3 * 17];
                            if (bd != null)
                            {
                                int subbiomeIdx = subbiomeIdxMC[i3 + j3 * 17];
                                // Here the sub-biome index is also checked against the list length
                                // before use.
                                if (subbiomeIdx > -1 && subbiomeIdx < bd.subbiomes.Count)
                                {
                                    bd = bd.subbiomes[subbiomeIdx];
                                }
                                int xStart = chunk1.GetBlockWorldPosX(i3);
                                int zStart = chunk1.GetBlockWorldPosZ(j3);

                                for (int decoIdx = 0; decoIdx < bd.m_DecoBlocks.Count; decoIdx++)
                                {
                                    // Sloped-only columns accept only blocks flagged
                                    // isOnlySlopeDeco.
                                    if (decoAllowed2 == EnumDecoAllowed.OnlySloped && !Block.list[bd.m_DecoBlocks[decoIdx].m_BlockValue.type].isOnlySlopeDeco)
                                    {
                                        continue;
                                    }
                                    // Entries are rolled in list order; the first one that passes
                                    // its roll and its checks is placed and ends the column
                                    // through the break below.
                                    if (gameRandom.NextDouble() < bd.m_DecoBlocks[decoIdx].m_Prob)
                                    {
                                        int height3 = Block.list[bd.m_DecoBlocks[decoIdx].m_BlockValue.type].blockMaterialBasedHeightOffset;
                                        int heightCheck1 = Block.list[bd.m_DecoBlocks[decoIdx].m_BlockValue.type].blockSpaceBelowRequired;
                                        // heightCheck2 is the footprint half-width, the larger of
                                        // the material height offset and the space-below
                                        // requirement; 0 means a single-block decoration with no
                                        // footprint check.
                                        int heightCheck2 = MathUtils.FastMax(height3, heightCheck1);
                                        if (heightCheck2 > 0)
                                        {
                                            // The footprint is centred on (i3 + heightCheck2, j3 +
                                            // heightCheck2), so this column is its lowest corner,
                                            // and that centre must lie inside this chunk.
                                            if (i3 + heightCheck2 >= Chunk.Width || j3 + heightCheck2 >= Chunk.Width)
                                            {
                                                continue;
                                            }
                                            bool canPlace = true;
                                            // Checks every column of the square of side 2 ×
                                            // heightCheck2 + 1; heightCheck2 2 and heightCheck1 1
                                            // give 5 by 5 with an inner 3 by 3. Inner columns may
                                            // also be TooSteep, outer ones may not.
                                            for (int heightX = -heightCheck2; canPlace && heightX <= heightCheck2; heightX++)
                                            {
                                                for (int heightZ = -heightCheck2; canPlace && heightZ <= heightCheck2; heightZ++)
                                                {
                                                    int x2 = i3 + heightCheck2 + heightX;
                                                    int z2 = j3 + heightCheck2 + heightZ;

                                                    Chunk chunk = null;
                                                    if (x2 < Chunk.Width && z2 < Chunk.Width)
                                                    {
                                                        chunk = _chunk;
                                                    }
                                                    else if (x2 >= Chunk.Width && z2 < Chunk.Width)
                                                    {
                                                        chunk = cXp1Z;
                                                        // Neighbour-chunk coordinates are wrapped into that
                                                        // chunk.
                                                        x2 -= Chunk.Width;
                                                    }
                                                    else if (x2 < Chunk.Width && z2 >= Chunk.Width)
                                                    {
                                                        chunk = cXZp1;
                                                        z2 -= Chunk.Width;
                                                    }
                                                    else
                                                    {
                                                        chunk = cXp1Zp1;
                                                        x2 -= Chunk.Width;
                                                        z2 -= Chunk.Width;
                                                    }

                                                    EnumDecoAllowed decoAllowed3 = chunk.GetDecoAllowedAt(x2, z2);
                                                    if (heightX >= -heightCheck1 && heightX <= heightCheck1 && heightZ >= -heightCheck1 && heightZ <= heightCheck1)
                                                    {
                                                        if (decoAllowed3 != EnumDecoAllowed.Everything && decoAllowed3 != EnumDecoAllowed.OnlySloped && decoAllowed3 != EnumDecoAllowed.TooSteep && decoAllowed3 != EnumDecoAllowed.NoBigOnlySmall)
                                                        {
                                                            canPlace = false;
                                                            break;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (decoAllowed3 != EnumDecoAllowed.Everything && decoAllowed3 != EnumDecoAllowed.OnlySloped && decoAllowed3 != EnumDecoAllowed.NoBigOnlySmall)
                                                        {
                                                            canPlace = false;
                                                            break;
                                                        }
                                                    }

                                                    int wx = xStart + heightCheck2 + heightX;
                                                    int wz = zStart + heightCheck2 + heightZ;
                                                    float intensity;
                                                    // Each footprint column must resolve to the same
                                                    // sub-biome index as the starting column.
                                                    BiomeDefinition bdtemp = biomeProvider.GetBiomeAt(wx, wz, out intensity);
                                                    int subbiomeIdx2 = biomeProvider.GetSubBiomeIdxAt(bdtemp, wx, chunk.GetTerrainHeight(x2, z2), wz, intensity);
                                                    if (subbiomeIdx2 != subbiomeIdx)
                                                    {
                                                        canPlace = false;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (!canPlace)
                                            {
                                                continue;
                                            }
                                        }
                                        // Loot placeholders resolve here; an Air result stops all
                                        // remaining entries for this column.
                                        BlockValue blockValue = LootContainer.lootPlaceholderMap.Replace(bd.m_DecoBlocks[decoIdx].m_BlockValue, gameRandom);
                                        if (blockValue.Equals(BlockValue.Air))
                                        {
                                            break;
                                        }
                                        blockValue = Block.list[blockValue.type].OnBlockPlaced(blockValue, gameRandom);

                                        if (bd.m_DecoBlocks[decoIdx].randomRotateMax > 0)
                                        {
                                            // Rotation is rounded: NextDouble × max + 0.5,
                                            // truncated; max 3 and a draw of 0.9 give 3.2, so
                                            // rotation 3.
                                            blockValue.rotation = (byte)((gameRandom.NextDouble() * bd.m_DecoBlocks[decoIdx].randomRotateMax) + 0.5);
                                        }

                                        Vector3i vector;
                                        // A single block goes at the candidate column of this
                                        // chunk.
                                        if (heightCheck2 == 0)
                                        {
                                            vector = new Vector3i(i3, height2, j3);
                                        }
                                        else
                                        {
                                            Chunk chunk = null;

                                            int tmpi3 = i3 + heightCheck2;
                                            int tmpj3 = j3 + heightCheck2;
                                            if (tmpi3 < Chunk.Width && tmpj3 < Chunk.Width)
                                            {
                                                chunk = _chunk;
                                            }
                                            else if (tmpi3 >= Chunk.Width && tmpj3 < Chunk.Width)
                                            {
                                                chunk = cXp1Z;
                                            }
                                            else if (tmpi3 < Chunk.Width && tmpj3 >= Chunk.Width)
                                            {
                                                chunk = cXZp1;
                                            }
                                            else
                                            {
                                                chunk = cXp1Zp1;
                                            }

                                            // A large block goes at the footprint centre in
                                            // whichever chunk owns it, on that column's own
                                            // terrain height; chunk1 keeps that chunk for the
                                            // SetBlock and snap below.
                                            chunk1 = chunk;
                                            vector = World.toBlock(xStart + heightCheck2, height2, zStart + heightCheck2);
                                            height2 = chunk.GetTerrainHeight(vector.x, vector.z) + 1;
                                            vector.y = height2;
                                            heightCheck1 = Block.list[bd.m_DecoBlocks[decoIdx].m_BlockValue.type].blockSpaceBelowRequired;
                                            // Marks the footprint so later columns and prefabs
                                            // avoid it: the inner heightCheck1 square blocks all
                                            // decoration, the outer ring still allows small
                                            // decoration.
                                            for (int addHeightX = -heightCheck2; addHeightX <= heightCheck2; addHeightX++)
                                            {
                                                for (int addHeightZ = -heightCheck2; addHeightZ <= heightCheck2; addHeightZ++)
                                                {
                                                    chunk = null;

                                                    tmpi3 = i3 + heightCheck2 + addHeightX;
                                                    tmpj3 = j3 + heightCheck2 + addHeightZ;
                                                    if (tmpi3 < Chunk.Width && tmpj3 < Chunk.Width)
                                                    {
                                                        chunk = _chunk;
                                                    }
                                                    else if (tmpi3 >= Chunk.Width && tmpj3 < Chunk.Width)
                                                    {
                                                        chunk = cXp1Z;
                                                    }
                                                    else if (tmpi3 < Chunk.Width && tmpj3 >= Chunk.Width)
                                                    {
                                                        chunk = cXZp1;
                                                    }
                                                    else
                                                    {
                                                        chunk = cXp1Zp1;
                                                    }

                                                    if (addHeightX >= -heightCheck1 && addHeightX <= heightCheck1 && addHeightZ >= -heightCheck1 && addHeightZ <= heightCheck1)
                                                    {
                                                        chunk.SetDecoAllowedAt(World.toBlockXZ(xStart + heightCheck2 + addHeightX), World.toBlockXZ(zStart + heightCheck2 + addHeightZ), EnumDecoAllowed.NoBigNoSmall);
                                                    }
                                                    else
                                                    {
                                                        chunk.SetDecoAllowedAt(World.toBlockXZ(xStart + heightCheck2 + addHeightX), World.toBlockXZ(zStart + heightCheck2 + addHeightZ), EnumDecoAllowed.NoBigOnlySmall);
                                                    }
                                                }
                                            }
                                        }
                                        chunk1.SetBlock(_world, vector.x, vector.y, vector.z, blockValue);

                                        Block block = Block.list[blockValue.type];
                                        // Terrain is snapped under the block unless its material
                                        // snaps to it or the block opts out.
                                        if (!block.blockMaterial.IsBlockTerrainSnapToMe && !block.noTerrainSnap)
                                        {
                                            _world.ChunkCache.SnapTerrainToPositionLocal(chunk1.ToWorldPos(vector) - Vector3i.up);
                                        }
                                        // Ends the entry loop, so each column gets at most one
                                        // decoration block.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
