/*
 * Selects which font FontManager uses to draw text, with Default as zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace GE.Manager
{
    enum FontType
    {
        Default =0,
        MenuTitle,
        MenuButton
    }
}
