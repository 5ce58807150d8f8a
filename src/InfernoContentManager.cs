using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Inferno
{
    /// <summary>
    /// Loads textures from the PNG files under the content folder,
    /// and everything else (the zone data) as compiled content
    /// </summary>
    public class InfernoContentManager : ContentManager
    {
        private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public InfernoContentManager(IServiceProvider serviceProvider, string rootDirectory)
            : base(serviceProvider, rootDirectory)
        {
        }

        public override T Load<T>(string assetName)
        {
            if (typeof(T) != typeof(Texture2D))
                return base.Load<T>(assetName);

            Texture2D texture;
            if (!textures.TryGetValue(assetName, out texture))
            {
                IGraphicsDeviceService graphics = (IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(RootDirectory, assetName + ".png")))
                {
                    texture = Texture2D.FromStream(graphics.GraphicsDevice, stream, DefaultColorProcessors.PremultiplyAlpha);
                }
                textures[assetName] = texture;
            }
            return (T)(object)texture;
        }
    }
}
