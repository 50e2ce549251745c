using Microsoft.Xna.Framework;
using GE.Tools;
using GE.Visualisation;

namespace GE.Gui
{
    /// <summary>
    /// Image widget: a texture from the content manager drawn at offset plus position.
    /// </summary>
    class WImage : Widget
    {
        private Texture m_texture;
        private Vector2 m_position;

        public WImage(string assetName, Vector2 position)
        {
            m_texture = new Texture();
            if (!m_texture.loadTexture(Visu.Instance.Content, assetName))
                Logger.Instance.error(this, "Texture not found: " + assetName);
            m_position = position;
        }

        public override void render(Vector2 offset)
        {
            base.render(offset);

            m_texture.display(Visu.Instance.SpriteBatch, offset + m_position);
        }
    }
}
