/*
 * Answers biome, sub-biome, intensity and climate queries for world positions by looking up the
 * BiomeCell that covers each position in the shared BiomeGrid instance. GetBiomeAt maps the cell's
 * biome ID, or the fixed river entry 6 when the point lies on a river path, to a definition from
 * the grid's list. GetSubBiomeIdxAt tests one Perlin noise layer per sub-biome against that
 * sub-biome's probability. Humidity and temperature come from a per-cell float keyed by a hash of
 * the coordinates.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class BiomeGeneratorFromBiomeCellData : IBiomeProvider
{
    private Dictionary<byte, BiomeDefinition> biomeDefDict;
    private BiomeNoiseSettings noiseSettings;
    private PerlinNoise[] regionNoise;
    private BiomeGrid biomeGrid;

    protected float scale = 0.0005f;

    public BiomeGeneratorFromBiomeCellData(int seed, DynamicPrefabDecorator dynamicDecorator)
    {
        biomeGrid = new BiomeGrid(seed, dynamicDecorator);
        // Next(1, 10) excludes its upper bound, so 1 to 9 noise layers exist, and sub-biomes past
        // that count are never picked.
        int regionCount = new System.Random(seed).Next(1, 10);
        regionNoise = new PerlinNoise[regionCount];
        for(int i = 0; i < regionCount; i++)
        {
            regionNoise[i] = new PerlinNoise(i);
        }
    }

    public void Init(int _seed, string _worldName, WorldBiomes _biomes, string _params1, string _params2)
    {
    }

    public int GetSubBiomeIdxAt(BiomeDefinition bd, int _x, int _y, int _z, float _intensity)
    {
        if (bd == null)
        {
            return -1;
        }
        // The loop stops at the shorter of the sub-biome list and the noise array; the first
        // sub-biome whose test passes wins.
        for (int i = 0; bd.subbiomes.Count > 0 && i < bd.subbiomes.Count && i < regionNoise.Length; i++)
        {
            // Noise is sampled in the XZ plane at the sub-biome's frequency and shifted up by
            // 0.375; a noise value of -0.1 gives 0.275, which passes a sub-biome probability of
            // 0.3.
            float prob = (float)(regionNoise[i].Noise(_x * bd.subbiomes[i].freq, 0, _z * bd.subbiomes[i].freq) + 0.375);
            
            if (prob < bd.subbiomes[i].prob)
            {
                return i;
            }
        }

        return -1;
    }

    public BiomeDefinition GetBiomeAt(int _x, int _z, out float _intensity)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(_x, _z);
        // Intensity is the distance from the cell centre in units of 1.6 cell sizes and is not
        // clamped, so a point 0.8 cell sizes out gets 0.5.
        _intensity = surrounding.GetDistanceFromCenter(new Vector2(_x, _z)) / (BiomeGrid.CellSize * 1.6f);
        BiomeCell.PathInfo info = surrounding.GetPathInfoFromPoint(new Vector2(_x, _z));

        if (info.HasData && info.isOnPath && info.path.Type.Equals(BiomeCell.PathType.River))
        {
            // River points take entry 6 of the grid's list whatever the cell's own biome is.
            return BiomeGrid.Instance.BiomeDefinitions[6];
        }
        return BiomeGrid.Instance.BiomeDefinitions[surrounding.GetBiomeID()];
    }

    public BiomeIntensity GetBiomeIntensityAt(int _x, int _z)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(_x, _z);
        // Writes 128 into the cell's stored intensity before returning it, so later readers of
        // that cell see it too.
        surrounding.Intensity.Temperature = 128.0f;
        return surrounding.Intensity;
    }

    // Returns the humidity intensity value for a location
    public float GetHumidityAt(int x, int z)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(x, z);
        return surrounding.GetUniqueFloat($"Humidity x:{x} z:{z}".GetHashCode());
    }

    // Returns the temperature intensity value for a location
    public float GetTemperatureAt(int x, int z)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(x, z);
        return surrounding.GetUniqueFloat($"Temperature x:{x} z:{z}".GetHashCode());
    }

    public BiomeDefinition GetBiome(int x, int z)
    {
        return null;
    }

    public byte GetBiomeId(int x, int z)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(x, z);
        // Stores the resolved definition on the cell before returning its ID.
        surrounding.Definition = BiomeGrid.Instance.BiomeDefinitions[surrounding.GetBiomeID()];
        return surrounding.Definition.BiomeID;
    }

    protected float GetNoiseValue(int x, int z)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(x, z);
        return surrounding.GetUniqueFloat();
    }

    public bool IsEdgePoint(int x, int z, float val)
    {
        BiomeCell surrounding = BiomeGrid.Instance.GetBiomeCellByWorldPos(x, z);

        return surrounding.GetPathInfoFromPoint(new Vector2(x, z)).isOnPath;
    }

    private Color UIntToColor(uint value)
    {
        return new Color((byte)(value & 0xff), (byte)((value >> 8) & 0xff), (byte)((value >> 0x10) & 0xff), (byte)((value >> 0x18) & 0xff));
    }
}
