// Stand-in for the ProceduralImage plug-in (UnityEngine.UI.ProceduralImage): an Image with rounded
// corners drawn by the plug-in. Here it is the engine stand-in's Image (color, sprite, fillAmount);
// nothing is drawn. The plug-in itself is not rebuilt.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image { }
}
