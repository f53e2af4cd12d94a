// Stand-in for 2D Toolkit: sprites, sliced sprites and text meshes hold what they show (nothing is drawn),
// and tk2dCamera.Instance is the scene's HUD camera.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = new Color(1, 1, 1, 1);
    public tk2dSpriteDefinition CurrentSprite = new tk2dSpriteDefinition();

    public void SetSprite(string spriteName)
    {
        CurrentSprite = new tk2dSpriteDefinition { name = spriteName };
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions;
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Vector3 scale = Vector3.one;
    public Color color = new Color(1, 1, 1, 1);
}

public class tk2dCamera : MonoBehaviour
{
    public static tk2dCamera Instance;

    void Awake()
    {
        Instance = this;
    }
}
