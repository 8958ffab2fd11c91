// Stand-in for the CoherentNoise library: a small working 2-D Voronoi cell generator and a translate wrapper; textures are blank.
using System;
using UnityEngine;

namespace CoherentNoise
{
    /// <summary>
    /// A noise function: a value for every point of space.
    /// </summary>
    public abstract class Generator
    {
        public abstract float GetValue(float x, float y, float z);

        public float GetValue(Vector3 v)
        {
            return GetValue(v.x, v.y, v.z);
        }
    }

    public static class NoiseEx
    {
        /// <summary>
        /// A generator that samples the source at the point shifted by (x, y, z).
        /// </summary>
        public static Generator Translate(this Generator source, float x, float y, float z)
        {
            return new TranslatedGenerator(source, x, y, z);
        }

        private sealed class TranslatedGenerator : Generator
        {
            private readonly Generator source;
            private readonly float dx;
            private readonly float dy;
            private readonly float dz;

            public TranslatedGenerator(Generator source, float dx, float dy, float dz)
            {
                this.source = source;
                this.dx = dx;
                this.dy = dy;
                this.dz = dz;
            }

            public override float GetValue(float x, float y, float z)
            {
                return source.GetValue(x + dx, y + dy, z + dz);
            }
        }
    }
}

namespace CoherentNoise.Generation.Voronoi
{
    /// <summary>
    /// 2-D Voronoi cells: each integer lattice square holds one control point, jittered by a hash
    /// of the square and the seed, and every point takes the value of the square whose control
    /// point is nearest. z is ignored.
    /// </summary>
    public class VoronoiCells2D : Generator
    {
        private readonly int seed;
        private readonly Func<int, int, float> cellValueSource;

        public VoronoiCells2D(int seed, Func<int, int, float> cellValueSource)
        {
            this.seed = seed;
            this.cellValueSource = cellValueSource;
            Frequency = 1;
            Period = 0;
        }

        public float Frequency { get; set; }

        /// <summary>
        /// When above 0, lattice coordinates wrap with this period, so the cells repeat.
        /// </summary>
        public int Period { get; set; }

        public override float GetValue(float x, float y, float z)
        {
            x *= Frequency;
            y *= Frequency;
            int ix = (int)Math.Floor(x);
            int iy = (int)Math.Floor(y);

            float bestDistance = float.MaxValue;
            int bestX = 0;
            int bestY = 0;
            for (int cy = iy - 1; cy <= iy + 1; cy++)
            {
                for (int cx = ix - 1; cx <= ix + 1; cx++)
                {
                    int wx = Wrap(cx);
                    int wy = Wrap(cy);
                    uint h = Hash(wx, wy, seed);
                    float px = cx + (h & 0xffff) / 65536f;
                    float py = cy + (h >> 16) / 65536f;
                    float distance = (px - x) * (px - x) + (py - y) * (py - y);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        bestX = wx;
                        bestY = wy;
                    }
                }
            }
            return cellValueSource(bestX, bestY);
        }

        private int Wrap(int i)
        {
            if (Period <= 0)
            {
                return i;
            }
            int m = i % Period;
            return m < 0 ? m + Period : m;
        }

        // Mixes the three integers so that neighbouring squares get unrelated points.
        private static uint Hash(int x, int y, int seed)
        {
            uint h = (uint)seed * 0x9E3779B1u;
            h = Mix(h ^ (uint)x * 0x85EBCA77u);
            h = Mix(h ^ (uint)y * 0xC2B2AE3Du);
            return h;
        }

        private static uint Mix(uint h)
        {
            h ^= h >> 16;
            h *= 0x7FEB352Du;
            h ^= h >> 15;
            h *= 0x846CA68Bu;
            h ^= h >> 16;
            return h;
        }
    }
}

namespace CoherentNoise.Texturing
{
    public static class TextureMaker
    {
        /// <summary>
        /// Display only: a blank texture of the asked size; the noise is not sampled.
        /// </summary>
        public static Texture RampTexture(int width, int height, Generator noise, Texture2D ramp)
        {
            return new Texture2D(width, height);
        }
    }
}
