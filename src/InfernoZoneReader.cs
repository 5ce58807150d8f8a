using Microsoft.Xna.Framework.Content;

namespace Inferno
{
    public class InfernoZoneReader : ContentTypeReader<InfernoZoneData>
    {
        protected override InfernoZoneData Read(ContentReader input, InfernoZoneData existingInstance)
        {
            int zoneWidth = input.ReadInt32();
            int zoneHeight = input.ReadInt32();

            InfernoZoneData result = new InfernoZoneData(zoneWidth, zoneHeight);
            return result;
        }
    }
}
