/*
 * Computes the terrain surface for each column from the biome's noise model, then flattens it
 * toward cell edges, lots and paths. GetTerrainHeightAt leaves the final height and offset in
 * fields that GetDensityAt, isTerrainAt and fillDensityInBlock read afterwards, so it has to run
 * for a column before those calls for that column. Heights are kept relative to baseHeight 64 and
 * multiplied by a modifier, so a modifier of 0 gives a flat surface at 64 plus the offset.
 */
using UnityEngine;
using System;

public class TerrainFromBiomeCellData : TerrainGeneratorWithBiomeResource
{
    private const float X = 0f;
    private const float Y = 0f;

    // Economic landscape enlargement: increment of 4 (to the fourth power)
    // To return to the original terrain scale: set both at 1
    private const int xIndex = 1;		// Far view, if both at 4
    private const int yIndex = 1;	// Far view, if both at 4

    // The multiplier of the two indexes is what is used in calculating the Perlin Noise value
    private const float thisScale = 0.00390625f / (xIndex * yIndex);

    private IBiomeProvider biomeProvider;

    /// <summary>
    /// Written by GetTerrainHeightAt together with terrainHeight and read by the density methods,
    /// so these carry the last column's result between calls.
    /// </summary>
    private float heightOffset;
    private float terrainHeight;
    private TGMAbstract tgmDefault;
    private World world;
    private int worldSeed;
    /// <summary>
    /// Every height here is relative to this level; the returned byte is terrainHeight × modifier +
    /// 64 + heightOffset.
    /// </summary>
    private float baseHeight = 64f;

    public TerrainFromBiomeCellData()
    {
    }

    public override void Init(World _world, IBiomeProvider _biomeProvider, int _seed)
    {
        base.Init(_world, _biomeProvider, _seed);
        tgmDefault = new DefaultTGM();
        worldSeed = _seed;
        biomeProvider = _biomeProvider;
        world = _world;
    }

    public override byte GetTerrainHeightAt(int worldX, int worldZ, BiomeDefinition _bd, float _biomeIntens)
    {
        heightOffset = -0.5f;
        // Biomes without their own noise model fall back to the default one, which is reseeded
        // with the world seed before each sample.
        TGMAbstract tgmAbstract = _bd.m_Terrain != null ? _bd.m_Terrain : tgmDefault;
        tgmAbstract.SetSeed(worldSeed);
        terrainHeight = tgmAbstract.GetValue(worldX * thisScale, worldZ * thisScale, _biomeIntens);

        float modifier = 1f;

        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(worldX, worldZ);
        if (surrounding != null)
        {
            BiomeCell.PathInfo info = surrounding.GetPathInfoFromPoint(new Vector2(worldX, worldZ));
            bool intersection = false;
            bool inLot = false;
            float createEdgeDist = surrounding.GetDistanceFromClosestEdge(new Vector2(worldX, worldZ));
            // Edge fade rises linearly from 0 at the edge to 1 at 128 blocks in; 32 blocks from
            // the edge keeps a quarter of the noise height.
            modifier *= Mathf.Clamp((float)createEdgeDist / (float)128f, 0f, 1f);

            float dist = surrounding.GetDistanceFromLot(new Vector2(worldX, worldZ), out intersection, out inLot);

            if (intersection)
            {
                // The lot level is computed once, by the first column that touches the lot, from
                // the noise at the lot centre; it is floored at -1 and stored with baseHeight
                // added, so every later column of the lot reuses the same level.
                if (surrounding.LastLot.Height == 0)
                {
                    terrainHeight = tgmAbstract.GetValue((int)surrounding.LastLot.Area.center.x * thisScale, (int)surrounding.LastLot.Area.center.y * thisScale, _biomeIntens);
                    if (terrainHeight < -1f)
                    {
                        terrainHeight = -1f;
                    }

                    surrounding.LastLot.Height = terrainHeight + baseHeight;
                    surrounding.SetLotHeight(terrainHeight + baseHeight, surrounding.LastLot);
                }

                // Wilderness lots follow the lot centre's Y and other lots their stored Height;
                // subtracting baseHeight returns to relative units, and unflattened non-city lots
                // sit half a block lower.
                if (surrounding.LastLot.Township.Equals(BiomeCell.TownshipType.Wilderness))
                {
                    terrainHeight = surrounding.LastLot.Center.y - baseHeight - 0.5f;
                }
                else
                {
                    if (surrounding.LastLot.Type.Equals(BiomeCell.LotType.CityBlock))
                    {
                        terrainHeight = surrounding.LastLot.Height - baseHeight - 0.5f;
                    }
                    else
                    {
                        if (surrounding.LastLot.FlattenGround)
                        {
                            terrainHeight = surrounding.LastLot.Height - baseHeight - 0.5f;
                        }
                        else
                        {
                            terrainHeight = surrounding.LastLot.Height - baseHeight - 1;
                        }
                    }
                }
                // Modifier 1 and offset 0 cancel the edge fade so the lot level is used as is.
                modifier = 1;
                heightOffset = 0;
            }
            else
            {
                // The ring between HalfSqDist and twice HalfSqDist blends natural terrain down or
                // up to the lot level.
                if (dist <= surrounding.LastLot.HalfSqDist * 2f && dist > surrounding.LastLot.HalfSqDist)
                {
                    if (surrounding.LastLot.Height == 0)
                    {
                        float lotHeight = tgmAbstract.GetValue((int)surrounding.LastLot.Area.center.x * thisScale, (int)surrounding.LastLot.Area.center.y * thisScale, _biomeIntens);
                        if (lotHeight < -1f)
                        {
                            lotHeight = -1f;
                        }

                        surrounding.LastLot.Height = (float)lotHeight + baseHeight;
                        surrounding.SetLotHeight((float)lotHeight + baseHeight, surrounding.LastLot);
                    }

                    if (surrounding.LastLot.Height != 0)
                    {
                        // The blend weight t runs from 0 at the inner ring edge to 1 at the outer
                        // edge and is squared; HalfSqDist 100 and dist 150 give weight 0.25, so
                        // noise height 20 over lot level 4 becomes 4 + 16 × 0.25 = 8.
                        float slopeModifier = Mathf.Clamp((dist - surrounding.LastLot.HalfSqDist) / surrounding.LastLot.HalfSqDist, 0f, 1f);
                        modifier = slopeModifier;
                        modifier *= modifier;
                        float minHeight = surrounding.LastLot.Center.y - baseHeight - 0.5f;
                        float difference = terrainHeight - minHeight;
                        difference *= modifier;
                        terrainHeight = minHeight + difference;
                        // The modifier goes back to the edge fade after serving as blend weight.
                        modifier = Mathf.Clamp((float)createEdgeDist / (float)128f, 0f, 1f);
                    }

                    if (surrounding.LastLot.Township.Equals(BiomeCell.TownshipType.Wilderness))
                    {
                        heightOffset = 0;
                    }
                    else
                    {
                        heightOffset = -0.5f;
                    }
                }
            }

            // Paths are applied after lots, so a path crossing a lot or its ring overrides the
            // values set above.
            if (info.HasData)
            {
                float distance = info.distance;
                BiomeCell.Path path = info.path;

                if (path.Type.Equals(BiomeCell.PathType.River))
                {
                    if (info.distance <= path.Radius + 64f)
                    {
                        if (info.isOnPath)
                        {
                            // Carve depth is (1 - clamp(d/r, 0, 0.8)) × (6.5 + height);
                            // terrainHeight is then set to -1, so the result is its negative.
                            // Height 10 at the centre gives -16.5, and with offset 1 the byte is
                            // 48.
                            modifier = ((1f - Mathf.Clamp(distance / path.Radius, 0f, 0.8f)) * (6.5f + terrainHeight));

                            // When all the surrounding points are river as well, carve out more of the river
                            float intensity = 0f;
                            byte westBiome = biomeProvider.GetBiomeAt(worldX + 8, worldZ, out intensity).BiomeID;
                            byte eastBiome = biomeProvider.GetBiomeAt(worldX - 8, worldZ, out intensity).BiomeID;
                            byte northBiome = biomeProvider.GetBiomeAt(worldX, worldZ + 8, out intensity).BiomeID;
                            byte southBiome = biomeProvider.GetBiomeAt(worldX, worldZ - 8, out intensity).BiomeID;
                            byte northeastBiome = biomeProvider.GetBiomeAt(worldX + 8, worldZ + 8, out intensity).BiomeID;
                            byte northwestBiome = biomeProvider.GetBiomeAt(worldX - 8, worldZ + 8, out intensity).BiomeID;
                            byte southeastBiome = biomeProvider.GetBiomeAt(worldX + 8, worldZ - 8, out intensity).BiomeID;
                            byte southwestBiome = biomeProvider.GetBiomeAt(worldX - 8, worldZ - 8, out intensity).BiomeID;
                            // Counts down from 8 for each of the eight neighbours 8 blocks away
                            // whose biome ID is 6; below 1 means all eight are river.
                            int riverCount = 8;
                            if (westBiome == 6) { riverCount--; }
                            if (eastBiome == 6) { riverCount--; }
                            if (northBiome == 6) { riverCount--; }
                            if (southBiome == 6) { riverCount--; }
                            if (northeastBiome == 6) { riverCount--; }
                            if (northwestBiome == 6) { riverCount--; }
                            if (southeastBiome == 6) { riverCount--; }
                            if (southwestBiome == 6) { riverCount--; }
                            if (riverCount < 1)
                            {
                                // Capping the clamp at 0.2 keeps points inside a wide river at 80%
                                // or more of the full depth instead of 20%.
                                modifier = ((1f - Mathf.Clamp(distance / path.Radius, 0f, 0.2f)) * (6.5f + terrainHeight));
                            }

                            terrainHeight = -1f;
                            heightOffset = 1;
                        }
                        else if (info.distance <= path.Radius + 64f)
                        {
                            // Ramp back to noise height: ((d - r) / 64)² scales the modifier, so
                            // 32 blocks past the radius keeps 25% and 64 or more keeps all of it.
                            float roadMod = Mathf.Clamp((float)(distance - path.Radius) / 64f, 0f, 1f);
                            roadMod *= roadMod;
                            modifier *= roadMod;
                            heightOffset = -0.5f;
                        }
                    }
                }
                else if (path.Type.Equals(BiomeCell.PathType.Highway) || path.Type.Equals(BiomeCell.PathType.CountryRoad))
                {
                    if (info.distance <= path.Radius + 64f)
                    {
                        if (info.distance <= path.Radius)
                        {
                            // Road surface sits at relative height -0.5 with offset 0, giving
                            // 63.5, which the byte cast truncates to 63.
                            modifier = 1;
                            terrainHeight = -0.5f;
                            heightOffset = 0;
                        }
                        else if (info.distance <= path.Radius + 64f)
                        {
                            float roadMod = Mathf.Clamp((float)(distance - path.Radius) / 64f, 0f, 1f);
                            roadMod *= roadMod;
                            modifier *= roadMod;
                            heightOffset = -0.5f;
                        }
                    }
                }
            }
        }

        terrainHeight *= modifier;

        return (byte)(terrainHeight + (baseHeight + heightOffset));
    }

    public override sbyte GetDensityAt(int _xWorld, int _yWorld, int _zWorld, BiomeDefinition _bd, float _biomeIntensity)
    {
        // Density is positive above the stored surface and negative below it, scaled by 127 and
        // clamped; surface 63.5 and y 63 give -0.5 × 127, truncated to -63.
        float density = _yWorld - (terrainHeight + (baseHeight + heightOffset));
        sbyte dens = (sbyte)MathUtils.FastClamp(density * 127f, -128f, 127f);

        return dens;
    }

    public override Vector3 GetTerrainNormalAt(int _xWorld, int _zWorld, BiomeDefinition _bd, float _biomeIntensity)
    {
        // Uses the base noise model only, so normals do not reflect lot, path or edge flattening.
        TGMAbstract tgmAbstract = _bd.m_Terrain != null ? _bd.m_Terrain : tgmDefault;
        return tgmAbstract.GetNormal(_xWorld * thisScale, _zWorld * thisScale, _biomeIntensity);
    }

    protected override bool isTerrainAt(int _xzOffs, int _y)
    {
        // Reads the surface left by the last GetTerrainHeightAt call; the column offset is not
        // used.
        return _y < terrainHeight + (baseHeight + heightOffset);
    }

    protected override void fillDensityInBlock(Chunk _chunk, int _xzOffs, int y, BlockValue _blockValue)
    {
        float density = y - (terrainHeight + (baseHeight + heightOffset));
        if (density >= 0)
        {
            if (y - 1 < terrainHeight + (baseHeight + heightOffset) && 1 < terrainHeight && -1 > terrainHeight)
            {
                float depth = terrainHeight + (baseHeight + heightOffset) - y;
                float fraction = depth / terrainHeight;
                if (fraction > 1)
                {
                    fraction = 1;
                }
                density = -1f * fraction;
                sbyte dens = (sbyte)MathUtils.FastClamp(density * 127f, -128f, 127f);
                if (y < 255)
                {
                    sbyte dens2 = _chunk.GetDensity(_xzOffs, y + 1);
                    _chunk.SetDensity(_xzOffs, y + 1, (sbyte)((dens2 + dens) / 2));
                }
            }
        }
        else
        {
            if (1 < terrainHeight && -1 > terrainHeight)
            {
                float depth = terrainHeight + (baseHeight + heightOffset) - y;
                float fraction = depth / terrainHeight;

                if (fraction > 1)
                {
                    fraction = 1;
                }

                density = -1f * fraction;
            }
        }

        sbyte clamped = (sbyte)MathUtils.FastClamp(density * 127f, -128f, 127f);
        // A small negative density that truncates to 0 would lose its sign, so it becomes -1;
        // -0.004 × 127 ≈ -0.5 truncates to 0 and is stored as -1.
        if (density < 0 && clamped == 0)
        {
            clamped = -1;
        }
        _chunk.SetDensity(_xzOffs, y, clamped);
    }
}
