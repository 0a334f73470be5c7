// Stand-in for TextMesh Pro's TextMeshPro: a TMP_Text in the world.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
	}
}
