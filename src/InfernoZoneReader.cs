/*
 * Content pipeline reader that rebuilds an InfernoZoneData from a binary stream of 32-bit
 * integers, strings and one flag. Read takes the zone header and intro text, then each numbered
 * map through ReadMap, which in turn uses ReadStrings and ReadGrid. Every value is consumed in a
 * fixed order that must match the writer exactly, or all later fields shift.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Inferno
{
    public class InfernoZoneReader : ContentTypeReader<InfernoZoneData>
    {
        protected override InfernoZoneData Read(ContentReader input, InfernoZoneData existingInstance)
        {
            int numberOfMaps = input.ReadInt32();
            int zoneId = input.ReadInt32();

            InfernoZoneData result = new InfernoZoneData(numberOfMaps, zoneId);
            result.IntroText = ReadStrings(input);

            // Maps are stored 1-based, so a count of 3 fills slots 1, 2 and 3.
            for (int i = 1; i <= numberOfMaps; i++)
            {
                result.SetMap(i, ReadMap(input));
            }

            // A single boolean says whether one extra bonus map follows the numbered ones.
            if (input.ReadBoolean())
            {
                result.BonusMap = ReadMap(input);
            }

            return result;
        }

        private static String[] ReadStrings(ContentReader input)
        {
            // A leading count of 0 yields an empty array rather than null.
            String[] lines = new String[input.ReadInt32()];

            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = input.ReadString();
            }

            return lines;
        }

        private static InfernoMapData ReadMap(ContentReader input)
        {
            InfernoMapData map = new InfernoMapData();
            map.MapName = input.ReadString();
            map.Time = input.ReadInt32();
            map.MapId = input.ReadInt32();
            map.Descriptor = ReadStrings(input);
            map.StartX = input.ReadInt32();
            map.StartY = input.ReadInt32();
            map.StartDirection = (InfernoMapData.PlayerDirection)input.ReadInt32();
            map.Width = input.ReadInt32();
            map.Height = input.ReadInt32();
            map.Map = ReadGrid(input, map.Width, map.Height);
            // Both grids use the width and height read just before them.
            map.Objects = ReadGrid(input, map.Width, map.Height);
            return map;
        }

        // Row by row: y outer, x inner; indexed [x, y] as GameEngine does.
        private static int[,] ReadGrid(ContentReader input, int width, int height)
        {
            int[,] grid = new int[width, height];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    grid[x, y] = input.ReadInt32();
                }
            }

            return grid;
        }
    }
}
