/*
 * Groups the maps of one zone: numbered maps held in an array, an optional bonus map, and intro
 * text. GetMap treats index 99 as the bonus map, which matches how LevelEnd numbers the bonus
 * level.
 */
using System;

namespace Inferno
{
    public class InfernoZoneData
    {
        private int numberOfMaps;
        private int zoneId;
        private String[] introText;
        private InfernoMapData[] maps;
        private InfernoMapData bonusMap;

        public InfernoZoneData(int numberOfMaps, int zoneId)
        {
            this.numberOfMaps = numberOfMaps;
            this.zoneId = zoneId;
            // One extra slot makes indexes 0 through numberOfMaps all valid. Changing NumberOfMaps
            // later does not resize this array.
            maps = new InfernoMapData[numberOfMaps + 1];
            bonusMap = null;
        }

        public int NumberOfMaps
        {
            get { return numberOfMaps; }
            set { numberOfMaps = value; }
        }

        public int ZoneId
        {
            get { return zoneId; }
            set { zoneId = value; }
        }

        public String[] IntroText
        {
            get { return introText; }
            set { introText = value; }
        }

        public InfernoMapData BonusMap
        {
            get { return bonusMap; }
            set { bonusMap = value; }
        }

        public InfernoMapData GetMap(int index)
        {
            if (index == 99)
            {
                return bonusMap;
            }

            return maps[index];
        }

        /// <summary>
        /// Unlike GetMap, index 99 is not special here, so the bonus map is set through BonusMap.
        /// </summary>
        public void SetMap(int index, InfernoMapData data)
        {
            maps[index] = data;
        }
    }
}
