/*
 * Holds a top color, a bottom color and an application icon as plain settable properties.
 */
using System.Windows.Forms;
using System.Drawing;

public class VisualAttributes
{
    public Color TopColor { get; set; }
    public Color BottomColor { get; set; }
    public Icon AppIcon { get; set; }
}
