// Stand-in for ComponentFactory's Krypton Toolkit, which no package registry serves: KryptonForm
// is a plain Windows Forms form here, without the toolkit's palettes and painting.
namespace ComponentFactory.Krypton.Toolkit
{
    public class KryptonForm : System.Windows.Forms.Form
    {
    }
}
